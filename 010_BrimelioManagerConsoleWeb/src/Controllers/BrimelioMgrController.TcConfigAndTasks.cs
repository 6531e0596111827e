/*
 * Controller actions for a web console. They read and edit thin-client and template configuration,
 * which is stored as XML registry keys, and they create and delete scheduled tasks. Each action
 * opens a RemotingPcClient for the current session and makes its calls through it. It replies with
 * JSON whose Status is "OK", or "ERROR" with the exception message, because every action catches
 * and logs its own exceptions. TCConfig_GetApplets stores an index-to-key dictionary under the
 * session entry "TCConfigXMLConfigList", and TCConfig_EditConfigVars later looks keys up by that
 * index, so GetApplets must run first in the same session. TCConfig_NewConnConfigVars and
 * TCConfig_EditConfigVars fill the same set of session entries describing the selected key and
 * configuration object, which later requests read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Web.XML;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Console.Web.Controllers {
   public partial class BrimelioMgrController : Controller {

      /// <summary>
      /// Selects the registry key at keyPath of the thin client or template uid as a connection to
      /// edit. It marks the key's XML as a connection, parses it and records the selection in
      /// session. A blank uid or keyPath, or a missing session, throws before any remote call and
      /// comes back as an ERROR reply.
      /// </summary>
      public ActionResult TCConfig_NewConnConfigVars(string uid, string keyPath) {

         try {

            if (string.IsNullOrWhiteSpace(uid))
               throw new Exception("Invalid UID parameter  specified when setting the thin client config variables");
            if (string.IsNullOrWhiteSpace(keyPath))
               throw new Exception("Invalid keyPath parameter specified when setting the thin client config variables");
            if (Session == null)
               throw new Exception("Session is null, please log back into the Web Console again.");

            Log.LogDebug("Setting configuration GUI Variables: User: {0} / IP: {1} / Session ID: {2}  \r\n TcId: {3} \r\n Model: {4} \r\n GuiVersion: {5} \r\n GuiName: {6}",
               Session["Username"], Session["IPAddress"], Session.SessionID, uid);

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               XmlConfigRegKey xRegKey = wc.XMLConfig_GetRegKey(uid, keyPath);
               // This is a plain text replace, so only the exact tag text "<isConn>false</isConn>"
               // is changed. The change is made on the fetched object that is stored in session
               // below; this method makes no save call. A null Value throws here and is reported
               // as ERROR.
               xRegKey.Value = xRegKey.Value.Replace("<isConn>false</isConn>", "<isConn>true</isConn>");
               XMLConfig xml = new XMLConfig(xRegKey.Value);

               // These entries are the shared selection state that TCConfig_EditConfigVars also
               // writes, so whichever of the two runs last decides what later requests see.
               Session["TCConfigXMLRegKey"] = xRegKey;
               Session["TcConfigSelectedTcId"] = uid;
               Session["TCConfigXMLRegKeyId"] = xRegKey.KeyId;
               Session["TcConfigSelectedXMLVersion"] = xml.XmlVersion;
               Session["TcConfigSelectedGuiName"] = xml.ConfigName;
               Session["TCConfigIsConn"] = xml.IsConn;

               // The configuration object supplies the platform and type flags. It is fetched
               // separately from the key because the key's XML does not carry them.
               XmlConfigObject tcXmlConfigObject = wc.XMLConfig_GetConfigObject(uid);

               if (tcXmlConfigObject != null) {
                  // TcConfigSelectedVersion is only set on this branch, so when no object is found
                  // it keeps whatever an earlier request stored.
                  Session["TcConfigSelectedVersion"] = tcXmlConfigObject.XmlConfigVersion;
                  Session["TCConfigIsPkos"] = tcXmlConfigObject.Platform == XmlConfigPlatform.PKOS || tcXmlConfigObject.Platform == XmlConfigPlatform.PKOS;
                  // This is a case-insensitive substring test, so any platform string containing
                  // those three letters anywhere sets the flag.
                  Session["TCConfigIsNos"] = tcXmlConfigObject.PlatformString.Contains("NOS", StringComparison.OrdinalIgnoreCase);
                  Session["TCConfigIsTemplate"] = tcXmlConfigObject.Type == XmlConfigObjectType.Template;
               } else {
                  // Without a configuration object the flags are reset to false rather than left
                  // at values from a previous selection.
                  Session["TCConfigIsPkos"] = false;
                  Session["TCConfigIsNos"] = false;
                  Session["TCConfigIsTemplate"] = false;
               }
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            // The exception is logged and only its message reaches the browser, so callers must
            // check Status rather than rely on an HTTP error.
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Copies the configuration of uid into a new template named templateName. The copy takes a
      /// clone of uid's configuration object with the new name and description, plus every registry
      /// key of uid. templateDesc defaults to an empty string, so the new template has an empty
      /// description unless one is given.
      /// </summary>
      public ActionResult TCConfig_CopyTemplate(string uid, string templateName, string templateDesc = "") {

         try {

            if (string.IsNullOrWhiteSpace(uid))
               throw new Exception("Thin Client ID not found");
            if (string.IsNullOrWhiteSpace(templateName))
               throw new Exception("Template name not found");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               XmlConfigObject xConfigObject = wc.XMLConfig_GetConfigObject(uid);
               if (xConfigObject == null)
                  throw new Exception("Failed to get the existing template information");

               // The clone is what gets renamed and sent, so the object fetched for uid is not
               // modified.
               XmlConfigObject xNewConfigObject = (XmlConfigObject)xConfigObject.Clone();
               xNewConfigObject.Name = templateName;
               xNewConfigObject.Description = templateDesc;
               // ToArray materializes the key list for the create call; if the remote call returns
               // null, ToArray throws and the reply is ERROR.
               XmlConfigRegKey[] regKeys = wc.XMLConfig_GetRegKeys(uid).ToArray();
               wc.XMLConfig_CreateTemplate(xNewConfigObject, regKeys);
               return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));
            }

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Deletes one registry key at regKeyPath under the thin client or template tcOrUid; both
      /// arguments must be non-blank.
      /// </summary>
      public ActionResult TCConfig_DeleteConnection(string tcOrUid, string regKeyPath) {

         try {

            if (string.IsNullOrWhiteSpace(tcOrUid) || string.IsNullOrWhiteSpace(regKeyPath))
               throw new Exception("Invalid key Id and/or registry key path");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               Log.LogDebug("Deleting connection for User: {0} / IP: {1} / KeyId: {2}", Session["Username"], Session["IPAddress"], tcOrUid);
               wc.XMLConfig_DeleteRegKey(tcOrUid, regKeyPath);
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Deletes each listed template by its Id, in list order. An empty list returns OK with
      /// nothing deleted. If one delete throws, the earlier deletions stay done and the remaining
      /// ones are skipped.
      /// </summary>
      public ActionResult TCConfig_DeleteTemplate(List<TemplateList> templateList) {

         try {

            if (templateList == null)
               throw new Exception("Template list is null");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               foreach (TemplateList template in templateList) {
                  wc.XMLConfig_DeleteConfig(template.Id);
               }
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Returns every registry key of uid as a map from full path to raw value. If two keys share
      /// a FullPath, the indexer assignment keeps the later one.
      /// </summary>
      public ActionResult TCConfig_GetKeys(string uid) {

         try {

            if (string.IsNullOrWhiteSpace(uid))
               throw new Exception("Thin Client ID not found");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               var xKeyList = wc.XMLConfig_GetRegKeys(uid);
               Dictionary<string, string> xmlDictionary = new Dictionary<string, string>();
               foreach (var key in xKeyList) {
                  xmlDictionary[key.FullPath] = key.Value;
               }
               return (Json(new { Status = "OK", XmlDictionary = xmlDictionary, JsonRequestBehavior.AllowGet }));
            }

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }

      }
      /// <summary>
      /// Replaces the value of an existing key with new XML sent by the browser. xml is Base64 of
      /// UTF-8 text; for example "PGE+" decodes to the bytes 3C 61 3E, that is "&lt;a&gt;". The
      /// text is parsed into an XMLConfig and re-encoded before saving. A null or malformed xml
      /// throws in Convert.FromBase64String and is reported as ERROR.
      /// </summary>
      public ActionResult TCConfig_UpdateKey(string uid, string keyPath, string xml) {

         try {

            if (string.IsNullOrWhiteSpace(uid))
               throw new Exception("Thin Client ID not found");
            if (string.IsNullOrWhiteSpace(keyPath))
               throw new Exception("Key path not found");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               XmlConfigRegKey xRegKey = wc.XMLConfig_GetRegKey(uid, keyPath);
               XMLConfig conf = new XMLConfig(Encoding.UTF8.GetString(Convert.FromBase64String(xml)));
               xRegKey.Value = conf.EncodeContent();
               // This runs after the new Value is set, so it sees the replaced content rather than
               // the value read from the server.
               xRegKey.UpdateMd5();
               // The save reports failure as false rather than by throwing, so it is turned into
               // an exception to reach the ERROR reply.
               bool saved = wc.XMLConfig_SaveRegKey(uid, xRegKey);
               if (!saved)
                  throw new Exception("TCConfig_UpdateKey : failed to save the reg key");
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Selects a configuration applet chosen from the list that TCConfig_GetApplets returned,
      /// using its Id as regKeyId. The defaults "" and -1 fail the check below, so both arguments
      /// must be supplied. The key comes from the session dictionary, not from a new remote read.
      /// </summary>
      public ActionResult TCConfig_EditConfigVars(string tcIdOrUid = "", int regKeyId = -1) {

         try {

            if (string.IsNullOrWhiteSpace(tcIdOrUid) || regKeyId < 0)
               throw new Exception("Invalid parameters specified when setting the thin client config variables");
            if (Session == null)
               throw new Exception("Session is null, please log back into the Web Console again.");

            Log.LogDebug("Setting configuration GUI Variables: User: {0} / IP: {1} / Session ID: {2}  \r\n TcId: {3} \r\n Model: {4} \r\n GuiVersion: {5} \r\n GuiName: {6}",
               Session["Username"], Session["IPAddress"], Session.SessionID, tcIdOrUid);

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               // If GetApplets has not run, this cast yields null and the loop throws. If
               // GetApplets failed partway, the entry is the empty string it writes first and the
               // cast throws. Either case becomes an ERROR reply.
               Dictionary<int, XmlConfigRegKey> xConfigList = (Dictionary<int, XmlConfigRegKey>)Session["TCConfigXMLConfigList"];
               foreach (KeyValuePair<int, XmlConfigRegKey> item in xConfigList) {
                  // Dictionary keys are unique, so at most one entry matches. If none matches, the
                  // key-level session entries keep their previous values and the call still
                  // returns OK.
                  if (item.Key == regKeyId) {
                     XMLConfig xml = new XMLConfig(item.Value.Value);
                     Session["TCConfigXMLRegKey"] = item.Value;
                     Session["TcConfigSelectedTcId"] = tcIdOrUid;
                     Session["TCConfigXMLRegKeyId"] = regKeyId;
                     Session["TcConfigSelectedXMLVersion"] = xml.XmlVersion;
                     Session["TcConfigSelectedGuiName"] = xml.ConfigName;
                     Session["TCConfigIsConn"] = xml.IsConn;
                     break;
                  }
               }

               // The configuration object is fetched from the server on every call, so the
               // platform and template flags reflect its current state even though the key came
               // from session.
               XmlConfigObject tcXmlConfigObject = wc.XMLConfig_GetConfigObject(tcIdOrUid);

               if (tcXmlConfigObject != null) {
                  Session["TcConfigSelectedVersion"] = tcXmlConfigObject.XmlConfigVersion;
                  Session["TCConfigIsPkos"] = tcXmlConfigObject.Platform == XmlConfigPlatform.PKOS || tcXmlConfigObject.Platform == XmlConfigPlatform.PKOS;
                  Session["TCConfigIsNos"] = tcXmlConfigObject.PlatformString.Contains("NOS", StringComparison.OrdinalIgnoreCase);
                  Session["TCConfigIsTemplate"] = tcXmlConfigObject.Type == XmlConfigObjectType.Template;
               } else {
                  Session["TCConfigIsPkos"] = false;
                  Session["TCConfigIsNos"] = false;
                  Session["TCConfigIsTemplate"] = false;
               }
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Creates a template from a thin client's current registry keys. The template's platform is
      /// derived from the client's model, and all keys of tcId are copied. With pullConfig set, the
      /// configuration is first pulled from the device so that the copy reflects it. If
      /// ThinClient_Get returns null, reading tc.Model throws and the reply is ERROR.
      /// </summary>
      public ActionResult TCConfig_GenerateTemplate(string tcId, string templateName, bool pullConfig, string desc = "") {
         try {

            if (string.IsNullOrWhiteSpace(tcId)) {
               throw new Exception("Thin Client ID not found");
            }
            if (string.IsNullOrWhiteSpace(templateName)) {
               throw new Exception("Template name not found");
            }

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               if (pullConfig)
                  wc.RPC_CallAndWait(tcId, ThinClientOperationType.PULL_CFG);

               ThinClient tc = wc.ThinClient_Get(tcId);
               XmlConfigObject xConfigObject = new XmlConfigObject();
               xConfigObject.Type = XmlConfigObjectType.Template;
               xConfigObject.Name = templateName;
               xConfigObject.Platform = ThinClient.GetXmlConfigPlatform(tc.Model);
               xConfigObject.Description = desc;
               var regKeys = wc.XMLConfig_GetRegKeys(tcId).ToArray();
               wc.XMLConfig_CreateTemplate(xConfigObject, regKeys);

            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Creates an empty template, with no registry keys, for the platform derived from model. It
      /// first deletes any existing templates with the same name and returns the new template's
      /// uid. model is not checked for blank here.
      /// </summary>
      public ActionResult TCConfig_GenerateNewTemplate(string model, string templateName, string desc = "") {

         try {
            if (string.IsNullOrWhiteSpace(templateName))
               throw new Exception("Template name not found");

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               //An existing template with the same name is replaced
               foreach (var t in wc.XMLConfig_EnumerateTemplateNames()) {
                  // string.Compare with ignoreCase true treats "Office" and "OFFICE" as equal, so
                  // both would be removed before "office" is created. Every matching template is
                  // deleted, not just the first.
                  if (string.Compare(t.Value, templateName, true) == 0) {
                     bool delSuccess = wc.XMLConfig_DeleteConfig(t.Key);
                     // A failed delete is only logged; creation still goes ahead, which can leave
                     // two templates with the same name.
                     if (!delSuccess) {
                        Log.LogDebug("Failed to remove the existing template:\n\rName:{0} | Id:{1}", t.Value, t.Key);
                     }
                  }
               }

               XmlConfigObject xConfigObject = new XmlConfigObject();
               xConfigObject.Type = XmlConfigObjectType.Template;
               xConfigObject.Name = templateName;
               xConfigObject.Platform = ThinClient.GetXmlConfigPlatform(model);
               xConfigObject.Description = desc;

               string newUid = wc.XMLConfig_CreateTemplate(xConfigObject, new XmlConfigRegKey[] { });
               // A blank uid from the create call is treated as failure, because the caller needs
               // the uid to open the new template.
               if (string.IsNullOrWhiteSpace(newUid)) {
                  throw new Exception("Failed to generate the new template");
               }
               return (Json(new { Status = "OK", TemplateName = templateName, TemplateUid = newUid, JsonRequestBehavior.AllowGet }));
            }

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Lists the editable configuration applets of a thin client or template for the GUI, sorted
      /// by display name. It also stores a map from each header's Id to its registry key in session
      /// for TCConfig_EditConfigVars. tcIdOrUid is not checked for blank here.
      /// </summary>
      public ActionResult TCConfig_GetApplets(string tcIdOrUid = "", bool pullConfig = false) {

         try {

            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               if (pullConfig)
                  wc.RPC_CallAndWait(tcIdOrUid, ThinClientOperationType.PULL_CFG);

               // once pull command is complete, TC stops applets windows session, gui/config.xml and conf could sync
               Thread.Sleep(250);
               // The session list is cleared first, so an early return or exception below leaves
               // the empty string there instead of a list from a previous client.
               Session["TCConfigXMLConfigList"] = "";
               Log.LogDebug("Getting configuration GUI for User: {0} / IP: {1} / TcId: {2}", Session["Username"], Session["IPAddress"], tcIdOrUid);

               XmlConfigObject xConfigObject = new XmlConfigObject();
               List<XmlConfigRegKey> xRegKeyList = new List<XmlConfigRegKey>();
               List<XmlConfigHeader> xConfigList = new List<XmlConfigHeader>();
               Dictionary<int, XmlConfigRegKey> xConfigSessionList = new Dictionary<int, XmlConfigRegKey>();

               int index = 0;

               // This replaces the object created above. If it is null, each key's platform test
               // throws inside the per-key catch, and the XmlConfigVersion read in the reply
               // throws, so the reply is ERROR.
               xConfigObject = wc.XMLConfig_GetConfigObject(tcIdOrUid);
               Log.LogWarning(String.Format("XmlConfigObject: {0}", xConfigObject));

               xRegKeyList = wc.XMLConfig_GetRegKeys(tcIdOrUid);
               // A null key list is an error, while an empty list is only logged and gives an OK
               // reply with no applets.
               if (xRegKeyList == null) {
                  return (Json(new { Status = "ERROR", Message = "No configuration applets found. Please retrieve the configuration again." }));
               }

               if (xRegKeyList.Count < 1) {
                  Log.LogMessage("No configuration applets found for " + tcIdOrUid + " thin client or template");
               }

               foreach (XmlConfigRegKey xRegKey in xRegKeyList) {
                  // A key is listed only if it has a value, parses as XML, has both a config name
                  // and a display name, supports the object's platform, and does not lie under an
                  // "/override/" path. A key that fails to parse is logged and skipped without
                  // stopping the others.
                  if (!string.IsNullOrWhiteSpace(xRegKey.Value)) {

                     try {
                        XMLConfig config = new XMLConfig(xRegKey.Value);

                        if (!string.IsNullOrEmpty(config.ConfigName) && !string.IsNullOrEmpty(config.Name)) {
                           if (config.SupportedPlatform.Contains<XmlConfigPlatform>(xConfigObject.Platform)) {
                              if (!xRegKey.FullPath.Contains("/override/", StringComparison.OrdinalIgnoreCase)) {
                                 xConfigList.Add(
                                    new XmlConfigHeader() {
                                       GuiName = config.ConfigName,
                                       DisplayName = config.Name,
                                       Description = config.Description,
                                       Version = config.XmlVersion,
                                       IsConn = config.IsConn,
                                       IsClientApp = config.IsClientApp,
                                       ConnectionOnly = config.ConnectionOnly,
                                       IsTemplate = xConfigObject.Type == XmlConfigObjectType.Template,
                                       ConnName = config.DecodedConnName,
                                       CategoryName = config.TypeName,
                                       FullPath = xRegKey.FullPath,
                                       RegKeyPath = config.Path,
                                       Uid = tcIdOrUid,
                                       Id = index,
                                       KeyId = xRegKey.KeyId
                                    }
                                 );
                                 // index counts only accepted keys, so it matches the header's Id.
                                 // For example, if keys A, B and C are read and B is rejected, A
                                 // gets 0 and C gets 1. The Id stays tied to its key after
                                 // sorting.
                                 xConfigSessionList.Add(index, xRegKey);
                                 index++;
                              }
                           }
                        }
                     } catch (Exception ex) {
                        Log.LogException(ex, Log.DebugLogging);
                     }
                  }
               }

               // DisplayName comes from config.Name, which the check above requires to be
               // non-empty, so the comparison never sees null. List.Sort is not stable, so applets
               // with equal names may come back in any order.
               xConfigList.Sort(new Comparison<XmlConfigHeader>((XmlConfigHeader a, XmlConfigHeader b) => a.DisplayName.CompareTo(b.DisplayName)));

               // The map is stored only after every key is processed, so TCConfig_EditConfigVars
               // sees the complete set.
               Session["TCConfigXMLConfigList"] = xConfigSessionList;
               return (Json(new { Status = "OK", XmlConfigObjectList = xConfigList, XmlConfigVersion= xConfigObject.XmlConfigVersion, JsonRequestBehavior.AllowGet }));
            }

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Stores a GUI selection given directly by the caller in session, together with the text of
      /// the application's own config.xml. tcId, model, guiVersion and guiName must be non-blank;
      /// xmlVersion may be empty.
      /// </summary>
      public ActionResult TCConfig_SetGuiConfigVars(string tcId = "", string model = "", string guiVersion = "", string xmlVersion = "", string guiName = "") {

         try {

            if (Session == null)
               throw new Exception("Session is null, please log back into the Web Console again.");

            if (string.IsNullOrWhiteSpace(tcId) || string.IsNullOrWhiteSpace(model) || string.IsNullOrWhiteSpace(guiVersion) || string.IsNullOrWhiteSpace(guiName))
               throw new Exception("Invalid parameters specified when setting the thin client config variables");

            Log.LogDebug("Setting configuration GUI Variables: User: {0} / IP: {1} / Session ID: {2}  \r\n TcId: {3} \r\n Model: {4} \r\n GuiVersion: {5} \r\n GuiName: {6}",
               Session["Username"], Session["IPAddress"], Session.SessionID, tcId, model, guiVersion, guiName);

            Session["TcConfigSelectedTcId"] = tcId;
            Session["TcConfigSelectedModel"] = model;
            Session["TcConfigSelectedVersion"] = guiVersion;
            Session["TcConfigSelectedXMLVersion"] = xmlVersion;
            Session["TcConfigSelectedGuiName"] = guiName;

            // The file is read on every call; if it is missing, the read throws and the reply is
            // ERROR after the other session entries have already been set.
            Session["TcConfigXMLString"] = System.IO.File.ReadAllText(Server.MapPath("~/HtmlGui/Config/config.xml"));

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Forwards a request for the HTML GUI of tcId to the remote service. tcId is passed on
      /// without a check here.
      /// </summary>
      public ActionResult TCConfig_RetrieveHtmlGui(string tcId) {

         try {

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               wc.XmlConfig_RetrieveHtmlGui(tcId);
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Renames an existing template and replaces its description in place, leaving its registry
      /// keys unchanged. templateDesc defaults to an empty string, so omitting it clears the stored
      /// description.
      /// </summary>
      public ActionResult TCConfig_UpdateTemplate(string uid, string templateName, string templateDesc = "") {

         try {

            if (string.IsNullOrWhiteSpace(uid)) {
               throw new Exception("Thin Client ID not found");
            }
            if (string.IsNullOrWhiteSpace(templateName)) {
               throw new Exception("Template name not found");
            }

            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               XmlConfigObject xConfigObject = wc.XMLConfig_GetConfigObject(uid);
               if (xConfigObject == null) {
                  throw new Exception("Failed to get the existing template information");
               }
               // The edited clone is sent back through the update call, so it keeps the identity
               // of the fetched object.
               XmlConfigObject newConfigObject = (XmlConfigObject)xConfigObject.Clone();
               newConfigObject.Name = templateName;
               newConfigObject.Description = templateDesc;
               wc.XMLConfig_UpdateConfigObject(newConfigObject);
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }


      /// <summary>
      /// Inserts one scheduled task per id in clientId, each targeting that single thin client. The
      /// group id and display name of each task come from the client record. A null clientId throws
      /// and is reported as ERROR. If an insert fails partway, the tasks already inserted remain.
      /// </summary>
      public ActionResult CreateTask(string taskNameString, string startDateTimeString, string fwNameString, bool factoryReset, string updateName, string winsysImageName, List<int> daysOfWeek, List<string> clientId, int taskActionInt = 0, int taskFrequencyInt = 0, int intervalInt = 0, bool fwUpdateUsePeer = false, string fwUpdateHostId = "", string msgType = "", string msgTitle = "", string msgContent = "") {
         try {
            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               foreach (string tc in clientId) {

                  ScheduledTask st = new ScheduledTask();

                  List<DayOfWeek> dayList = new List<DayOfWeek>();
                  // Convert.ToDateTime parses with the current culture and returns
                  // DateTime.MinValue for null. An unparsable string throws on the first pass,
                  // before any task is inserted.
                  DateTime convertedDateTime = Convert.ToDateTime(startDateTimeString);
                  // If no thin client is found, the reads of GroupId and Name below throw and the
                  // reply is ERROR.
                  ThinClient selectedTc = wc.ThinClient_Get(tc);

                  if (daysOfWeek != null) {
                     foreach (int day in daysOfWeek) {
                        // Each int is cast to the .NET DayOfWeek, where 0 is Sunday and 6 is
                        // Saturday; the cast does not reject values outside that range.
                        dayList.Add((DayOfWeek)day);
                     }
                  }

                  // The action and frequency casts accept any integer; the default 0 selects each
                  // enum's zero value.
                  st.Action = (TaskAction)taskActionInt;
                  st.ClientId = tc;
                  st.DaysOfWeek = dayList;
                  st.Interval = intervalInt;
                  st.Firmware = !string.IsNullOrEmpty(fwNameString) ? fwNameString : ""; //This should be blank if there's no firmware being pushed
                  st.FwUpdateUsePeer = fwUpdateUsePeer;
                  st.FwUpdateHostId = fwUpdateHostId;
                  st.DoFactory = factoryReset;
                  st.Frequency = (TaskFrequency)taskFrequencyInt;
                  st.GroupId = selectedTc.GroupId;
                  st.Name = !string.IsNullOrEmpty(taskNameString) ? taskNameString : ""; //Never store a null name
                  st.StartDateTime = convertedDateTime;
                  st.TargetName = selectedTc.Name;
                  st.IsGroup = false;
                  // Null and empty optional texts are stored as empty strings. winsysImageName is
                  // stored as given and may be null.
                  st.UpdateName = !string.IsNullOrEmpty(updateName) ? updateName : ""; ;
                  st.MessageType = !string.IsNullOrEmpty(msgType) ? msgType : ""; ;
                  st.MessageTitle = !string.IsNullOrEmpty(msgTitle) ? msgTitle : ""; ;
                  st.MessageContent = !string.IsNullOrEmpty(msgContent) ? msgContent : ""; ;
                  st.ImageName = winsysImageName;

                  wc.Task_Insert(st);
               }
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));

         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Inserts a single scheduled task that targets a whole group, identified by groupId and
      /// shown as groupName. ClientId is empty and IsGroup is true, which marks it as a group task.
      /// Unlike CreateTask, it looks up no thin client, so groupId and groupName are taken as
      /// given.
      /// </summary>
      public ActionResult CreateGroupTask(string taskNameString, string startDateTimeString, string fwNameString, bool factoryReset, string updateName, string winsysImageName, List<int> daysOfWeek, int groupId, string groupName, int taskActionInt = 0, int taskFrequencyInt = 0, int intervalInt = 0, bool fwUpdateUsePeer = false, string fwUpdateHostId = "", string msgType = "", string msgTitle = "", string msgContent = "") {
         try {
            using (RemotingPcClient wc = GetRemotingClient(Session)) {

               ScheduledTask st = new ScheduledTask();

               List<DayOfWeek> dayList = new List<DayOfWeek>();
               DateTime convertedDateTime = Convert.ToDateTime(startDateTimeString);

               if (daysOfWeek != null) {
                  foreach (int day in daysOfWeek) {
                     dayList.Add((DayOfWeek)day);
                  }
               }

               st.Action = (TaskAction)taskActionInt;
               st.ClientId = "";
               st.DaysOfWeek = dayList;
               st.Interval = intervalInt;
               st.Firmware = !string.IsNullOrEmpty(fwNameString) ? fwNameString : ""; //This should be blank if there's no firmware being pushed
               st.FwUpdateUsePeer = fwUpdateUsePeer;
               st.FwUpdateHostId = fwUpdateHostId;
               st.DoFactory = factoryReset;
               st.Frequency = (TaskFrequency)taskFrequencyInt;
               st.GroupId = groupId;
               st.Name = !string.IsNullOrEmpty(taskNameString) ? taskNameString : ""; //Never store a null name
               st.StartDateTime = convertedDateTime;
               st.TargetName = groupName;
               st.IsGroup = true;
               st.UpdateName = !string.IsNullOrEmpty(updateName) ? updateName : ""; ;
               st.MessageType = !string.IsNullOrEmpty(msgType) ? msgType : ""; ;
               st.MessageTitle = !string.IsNullOrEmpty(msgTitle) ? msgTitle : ""; ;
               st.MessageContent = !string.IsNullOrEmpty(msgContent) ? msgContent : ""; ;
               st.ImageName = winsysImageName;

               wc.Task_Insert(st);
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));
         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
      /// <summary>
      /// Deletes scheduled tasks by their ids, sent as strings. For example, "12" deletes task 12.
      /// A non-numeric id throws after the earlier ids are already deleted, and a null entry
      /// converts to 0. A null list throws and is reported as ERROR.
      /// </summary>
      public ActionResult DeleteTask(List<string> taskId) {
         try {
            using (RemotingPcClient wc = GetRemotingClient(Session)) {
               foreach (string taskid in taskId) {
                  wc.Task_Delete(Convert.ToInt32(taskid));
               }
            }

            return (Json(new { Status = "OK", JsonRequestBehavior.AllowGet }));
         } catch (Exception ex) {
            Log.LogException(ex, Log.DebugLogging);
            return (Json(new { Status = "ERROR", Message = ex.Message }));
         }
      }
   }
}
