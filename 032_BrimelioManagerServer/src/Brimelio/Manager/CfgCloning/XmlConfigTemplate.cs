/*
 * Manages XML config templates, which are database objects of the reserved template type, each
 * with a set of registry values. It can create templates, clone one from a source object, apply
 * one's values to another object, rename, copy and delete them, and move them to and from archive
 * files on a configured share. Objects are found through DAOXmlConfigObject by UID, name or client
 * ID. Their config entries live in DAOXmlRegistry, keyed by the object's numeric Id, so an object
 * row must exist before values are copied, deleted or loaded against that Id. GenerateFrom,
 * ApplyTo and Copy follow one rule: they always pass the system-info key to DuplicateValues as
 * excluded, and they add the network config key when the source marks a static IP as true. Export
 * writes a hash manifest, the value files and a JSON object definition to a working folder, packs
 * them as tar and then gzip, and moves the result to the share; Import and ImportFromDir read that
 * layout back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Security.Principal;

using Newtonsoft.Json;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.CfgCloning
{
    /// <summary>
    /// Static helpers with no state of their own; every method works through the DAO classes,
    /// NxcCfgTemplate paths and the ShareSettings singleton.
    /// </summary>
    public class XmlConfigTemplate
    {
        /// <summary>
        /// Manifest written at the export root and required by both import paths; each entry pairs
        /// a config path with its MD5 hash.
        /// </summary>
        private const string XMLCONFIG_MANIFEST = "xmlconfig.manifest";
        /// <summary>
        /// JSON serialization of the XmlConfigObject, written at the export root; both import paths
        /// check for it before reading anything else.
        /// </summary>
        public const string XMLCONFIGOBJECT_JSON = "XmlConfigObject.json";

        /// <summary>
        /// Inserts the template and, if keys are given, stores each one under the new object's Id.
        /// It returns the UID read back for that Id, or null when the insert gives no positive Id.
        /// Created and modified stamps get the same values: the SID only when the identity is a
        /// WindowsIdentity, and the name for any non-null identity.
        /// </summary>
        public static string CreateTemplate(IIdentity user, XmlConfigObject template, params XmlConfigRegKey[] regKeys)
        {
            if (template == null)
            {
                // A null template throws instead of returning null, because null already signals a
                // failed insert to callers.
                throw new ArgumentNullException("template", "Template XmlConfigObject cannot be null.");
            }

            // The chained assignment gives created and modified the same SID; a null or
            // non-Windows identity leaves both null.
            template.UserModifiedSid = template.UserCreatedSid = (user as WindowsIdentity)?.User?.Value;
            template.UserModified = template.UserCreated = user != null ? user.Name : null;

            // Set reserved template type
            template.Type = XmlConfigObjectType.RESERVED_TEMPLATE;
            // The type is overwritten before the insert, so the object is stored as a template
            // whatever type the caller set.
            var newTmplId = DAOXmlConfigObject.Insert(template);

            if (newTmplId > 0)
            {
                if (regKeys != null && regKeys.Length > 0)
                {
                    foreach (var k in regKeys)
                    {
                        // Each caller-supplied key object is changed in place to point at the new
                        // object's Id before it is stored.
                        k.KeyId = newTmplId;
                        DAOXmlRegistry.SetValue(k);
                    }
                }

                return DAOXmlConfigObject.GetUid(newTmplId);
            }

            return null;
        }

        /// <summary>
        /// Builds or rebuilds a template named tmplName from the registry values of the object
        /// found by ruidOrClientId. It returns true only after the registry duplication succeeds.
        /// Every other path logs an error and returns false, and exceptions are caught and logged
        /// the same way. The source must have a positive Id and at least one registry value before
        /// anything in the database is changed.
        /// </summary>
        public static bool GenerateFrom(string ruidOrClientId, string tmplName, bool cloneNetSettings, string tmplDesc = "", string userSidString = "", string username = "")
        {
            // The system-info key is always excluded; the network config key is added below only
            // when the source's static IP flag is true.
            var regExclusionList = new List<string>() { "user/system/systeminfo/config.xml" };

            if (ruidOrClientId.IsEmpty())
            {
                ServerLog.LogError("Empty or invalid source ID specified.");
                return false;
            }

            if (tmplName.IsEmpty())
            {
                ServerLog.LogError("Empty or invalid destination template name.");
                return false;
            }

            try
            {
                var srcTmpl = DAOXmlConfigObject.Get(ruidOrClientId);

                if (srcTmpl != null)
                {
                    ServerLog.LogDebug($"Source: {srcTmpl}");

                    if (srcTmpl.Id > 0)
                    {
                        if (DAOXmlRegistry.HasValues(srcTmpl.Id))
                        {
                            // Delete existing destination template...
                            if (NxcCfgTemplate.Exists(tmplName))
                            {
                                // An existing template under the destination name is deleted
                                // through NxcCfgTemplate before the database lookup by that name
                                // below.
                                NxcCfgTemplate.Delete(tmplName);
                            }

                            // If an object with the destination name is found, it is reused: its
                            // metadata is overwritten from the source and its registry values are
                            // cleared. Otherwise a new object is inserted. Either way, the copy
                            // below targets an object that has no values yet.
                            var tmpl = DAOXmlConfigObject.Get(tmplName);

                            if (tmpl != null)
                            {
                                tmpl.Platform = srcTmpl.Platform;
                                tmpl.Type = XmlConfigObjectType.RESERVED_TEMPLATE;
                                tmpl.Name = tmplName;
                                tmpl.Description = tmplDesc;
                                tmpl.Model = srcTmpl.Model;
                                tmpl.FirmwareVersion = srcTmpl.FirmwareVersion;
                                tmpl.XmlConfigVersion = srcTmpl.XmlConfigVersion;
                                // Empty SID or user name strings are stored as null here, not as
                                // empty strings.
                                tmpl.UserCreatedSid = userSidString.IsEmpty() ? null : userSidString;
                                tmpl.UserCreated = username.IsEmpty() ? null : username;

                                DAOXmlConfigObject.Update(tmpl);

                                if (tmpl.Id > 0)
                                {
                                    // Clearing the reused object's values first keeps keys from
                                    // the earlier template from sitting next to the copied ones.
                                    DAOXmlRegistry.DeleteValues(tmpl.Id);
                                }

                                ServerLog.LogMessage($"Successfully updated XmlConfigObject: {tmpl}");
                            }
                            else
                            {
                                tmpl = new XmlConfigObject()
                                {
                                    Platform = srcTmpl.Platform,
                                    Type = XmlConfigObjectType.RESERVED_TEMPLATE,
                                    Name = tmplName,
                                    Description = tmplDesc,
                                    Model = srcTmpl.Model,
                                    FirmwareVersion = srcTmpl.FirmwareVersion,
                                    XmlConfigVersion = srcTmpl.XmlConfigVersion,
                                    UserCreatedSid = userSidString.IsEmpty() ? null : userSidString,
                                    UserCreated = username.IsEmpty() ? null : username
                                };

                                // The Insert result becomes the Id; a zero or negative value leads
                                // to the failure log at the end of this branch.
                                tmpl.Id = DAOXmlConfigObject.Insert(tmpl);   // Get the template instance RUID

                                ServerLog.LogMessage($"Successfully created new XmlConfigObject: {tmpl}");
                            }

                            if (tmpl.Id > 0)
                            {
                                // Exclude network config data if static IP is set in source...
                                var netXml = DAOXmlRegistry.GetXmlRegValueString(srcTmpl.Id, "user/hardware/networkconfig/config.xml");

                                // XElement.Parse throws on malformed XML. That exception reaches
                                // the outer catch, so the method returns false before any values
                                // are copied.
                                if (!netXml.IsEmpty())
                                {
                                    // Takes the first _string element whose value attribute equals
                                    // tcpip_use_static_ip; the element's text content holds the
                                    // flag.
                                    var staticSetting = XElement.Parse(netXml).Descendants("_string")
                                            .FirstOrDefault(x => x.Attribute("value").Value.Equals("tcpip_use_static_ip"));

                                    if (staticSetting != null && !staticSetting.Value.IsEmpty())
                                    {
                                        ServerLog.LogDebug($"Source has static IP defined, excluding network config from template ({tmpl.Id})'{tmpl.Name}'.");

                                        bool isStatic;
                                        
                                        // Only text that parses as boolean true adds the
                                        // exclusion. For example, "True" keeps the network config
                                        // out of the template, while "false" or "1" (which
                                        // TryParse rejects) lets it be copied.
                                        if (Boolean.TryParse(staticSetting.Value, out isStatic) && isStatic)
                                        {
                                            regExclusionList.Add("user/hardware/networkconfig/config.xml");
                                        }
                                    }
                                }

                                // Duplicate from old instance to new template instance...
                                if (DAOXmlRegistry.DuplicateValues(srcTmpl.Id, tmpl.Id, regExclusionList.ToArray()))
                                {
                                    ServerLog.LogDebug($"Successfully duplicated XML config data from ({srcTmpl.Id})'{srcTmpl.Name}' to ({tmpl.Id})'{tmpl.Name}'.");
                                }
                                else
                                {
                                    ServerLog.LogError($"Failed to duplicate XML config data from ({srcTmpl.Id})'{srcTmpl.Name}' to ({tmpl.Id})'{tmpl.Name}'.");                                    
                                    // The template object created or updated above is not removed
                                    // before returning false.
                                    return false;
                                }

                                ServerLog.LogMessage($"Successfully generated XML config template ({tmpl.Id})'{tmpl.Name}' from ({srcTmpl.Id})'{srcTmpl.Name}'.");

                                return true;
                            }
                            else
                            {
                                // No return here; control falls through to the shared false at the
                                // end.
                                ServerLog.LogError($"Failed to insert or update template ({tmpl}).");
                            }
                        }
                        else
                        {
                            ServerLog.LogError($"Source object ({srcTmpl.Id})'{srcTmpl.Name}' does not contain XML Config registry items.");
                        }
                    }
                    else
                    {
                        ServerLog.LogError($"Unable to find root ID for source object ({srcTmpl}).");
                    }
                }
                else
                {
                    ServerLog.LogError("Unable to find source object '" + ruidOrClientId + "'.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the database, XML parsing or logging calls all end here, and the
                // caller sees false.
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// True only for an object with a positive Id whose type is the reserved template type, so
        /// an ordinary object found by the same UID or name returns false.
        /// </summary>
        public static bool Exists(string tmplUidOrName)
        {
            var tmpl = DAOXmlConfigObject.Get(tmplUidOrName);
            return ((tmpl != null) && (tmpl.Id > 0) && (tmpl.Type == XmlConfigObjectType.RESERVED_TEMPLATE));
        }

        /// <summary>
        /// Unlike Exists, the type is not checked: any object with a positive Id and at least one
        /// registry value counts.
        /// </summary>
        public static bool HasOverrideSettings(string tmplUidOrName)
        {
            var tmpl = DAOXmlConfigObject.Get(tmplUidOrName);
            return ((tmpl != null) && (tmpl.Id > 0) && DAOXmlRegistry.HasValues(tmpl.Id));
        }

        /// <summary>
        /// Copies a template's registry values onto an existing target object and then stamps the
        /// target as modified by the given user. The target is never created here; if it is
        /// missing, the method logs an error and returns false. Exclusions follow the same
        /// system-info and static IP rules as GenerateFrom. Exceptions are logged and turn into
        /// false.
        /// </summary>
        public static bool ApplyTo(string tmplUidOrName, string dstUidOrClientId, string userSidString = "", string username = "")
        {
            // The network config key is added to this list only when the template's static IP flag
            // parses as true.
            var regExclusionList = new List<string>() { "user/system/systeminfo/config.xml" };

            if (tmplUidOrName.IsEmpty())
            {
                ServerLog.LogError("Empty or invalid template UID specified.");
                return false;
            }

            if (dstUidOrClientId.IsEmpty())
            {
                ServerLog.LogError("Empty or invalid destination ID specified.");
                return false;
            }

            try
            {
                var srcTmpl = DAOXmlConfigObject.Get(tmplUidOrName);

                if (srcTmpl != null && srcTmpl.Id > 0)
                {
                    ServerLog.LogDebug($"Source: {srcTmpl}");

                    if (srcTmpl.Id > 0)
                    {
                        if (DAOXmlRegistry.HasValues(srcTmpl.Id))
                        {
                            // Get target...
                            var dstTmpl = DAOXmlConfigObject.Get(dstUidOrClientId);

                            // The target must resolve to a positive Id. Its platform must then
                            // match the source exactly, or both platforms must be NXC5000 or later
                            // in enum order. For example, a source at NXC5000 paired with a target
                            // at any later enum value is accepted.
                            if (dstTmpl != null && dstTmpl.Id > 0)
                            {
                                // Test templat compatibility
                                if (srcTmpl.Platform == dstTmpl.Platform || (srcTmpl.Platform >= XmlConfigPlatform.NXC5000 && dstTmpl.Platform >= XmlConfigPlatform.NXC5000))
                                {
                                    // Exclude network config data if static IP is set in source...
                                    var netXml = DAOXmlRegistry.GetXmlRegValueString(srcTmpl.Id, "user/hardware/networkconfig/config.xml");

                                    if (!netXml.IsEmpty())
                                    {
                                        // Reads the flag from the first _string element whose
                                        // value attribute is tcpip_use_static_ip; a parse failure
                                        // goes to the outer catch.
                                        var staticSetting = XElement.Parse(netXml).Descendants("_string")
                                                .FirstOrDefault(x => x.Attribute("value").Value.Equals("tcpip_use_static_ip"));

                                        if (staticSetting != null && !staticSetting.Value.IsEmpty())
                                        {
                                            bool isStatic;

                                            if (Boolean.TryParse(staticSetting.Value, out isStatic) && isStatic)
                                            {
                                                regExclusionList.Add("user/hardware/networkconfig/config.xml");
                                            }
                                        }
                                    }

                                    // Duplicate from old instance to new template instance...
                                    if (!DAOXmlRegistry.DuplicateValues(srcTmpl.Id, dstTmpl.Id, regExclusionList.ToArray()))
                                    {
                                        // Returning here skips SetModified, so the target's
                                        // modified stamp changes only after a successful
                                        // duplication.
                                        ServerLog.LogError($"Failed to apply XML Config template ({srcTmpl.Id})'{srcTmpl.Name}' to ({dstTmpl.Id})'{dstTmpl.Name}'.");
                                        return false;
                                    }

                                    // The SID and name strings are passed as given, including
                                    // empty strings; GenerateFrom turns empty strings into null
                                    // instead.
                                    DAOXmlConfigObject.SetModified(dstTmpl.Id, userSidString, username);

                                    ServerLog.LogMessage($"Successfully applied XML Config template ({srcTmpl.Id})'{srcTmpl.Name}' to ({dstTmpl.Id})'{dstTmpl.Name}'.");

                                    return true;
                                }
                                else
                                {
                                    ServerLog.LogError($"Template ({srcTmpl.Id})'{srcTmpl.Name}' is not compatible with target ({dstTmpl.Id})'{dstTmpl.Name}'.");
                                }
                            }
                            else
                            {
                                // Reached when the target lookup returns null or an object without
                                // a positive Id.
                                ServerLog.LogError("Unable to find taget object '" + dstUidOrClientId + "'.");
                            }
                        }
                        else
                        {
                            ServerLog.LogError($"Source object ({srcTmpl.Id})'{srcTmpl.Name}' does not contain XML Config registry items.");
                        }
                    }
                    else
                    {
                        ServerLog.LogError($"Unable to find root ID for source object ({srcTmpl}).");
                    }
                }
                else
                {
                    ServerLog.LogError("Unable to find source object '" + tmplUidOrName + "'.");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Renames a specified template if it exists
        /// </summary>
        /// <param name="tmplUidOrName"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public static bool Rename(string tmplUidOrName, string newName, string description = null)
        {
            try
            {
                if (tmplUidOrName.IsEmpty())
                {
                    ServerLog.LogError("Invalid template UID or name specified.");
                    return false;
                }

                if (newName.IsEmpty())
                {
                    ServerLog.LogError("New name cannot be null or empty.");
                    return false;
                }

                // Validation failures return false without touching the database. The outcome
                // otherwise comes from RenameTemplate, and any exception it throws is logged and
                // turned into false.
                return DAOXmlConfigObject.RenameTemplate(tmplUidOrName, newName, description);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Duplicates a template to a new destination by Uid.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="newTemplateName"></param>
        /// <returns></returns>
        public static bool Copy(IIdentity user, string uid, string newTemplateName, string newDescription = null)
        {
            // Only the system-info key is excluded at first; the network config key is added below
            // when the source's static IP flag is true.
            var regExclusionList = new List<string>() { "user/system/systeminfo/config.xml" };

            if (uid.IsEmpty())
            {
                ServerLog.LogError("Invalid source template UID.");
                return false;
            }

            if (newTemplateName.IsEmpty())
            {
                ServerLog.LogError("Invalid destination template name.");
                return false;
            }

            // A name clash throws ApplicationException instead of returning false, so callers must
            // catch it separately from the other failures.
            if (DAOXmlConfigObject.NameExists(newTemplateName))
            {
                throw new ApplicationException($"A Template with the name '{newTemplateName}' already exists.");
            }

            var srcTmplInstance = DAOXmlConfigObject.Get(uid);

            // Copy the XmlConfigObject, but change the new ID
            if (srcTmplInstance != null)
            {
                // The loaded source object itself is renamed, restamped and inserted as the new
                // row; the source row in the database is not updated.
                srcTmplInstance.Name = newTemplateName;

                if (newDescription != null)
                {
                    srcTmplInstance.Description = newDescription;
                }

                // Both created and modified stamps come from the caller; the SID is set only for a
                // WindowsIdentity, and the name for any non-null identity.
                srcTmplInstance.UserCreatedSid = (user as WindowsIdentity)?.User?.Value;

                srcTmplInstance.UserCreated = user != null ? user.Name : null;
                srcTmplInstance.UserModifiedSid = (user as WindowsIdentity)?.User?.Value;
                srcTmplInstance.UserModified = user != null ? user.Name : null;
                srcTmplInstance.Type = XmlConfigObjectType.RESERVED_TEMPLATE;

                // The source Id is saved before the insert because the registry values must still
                // be read from the source, and the insert's new Id is kept separately.
                var oldTmplId = srcTmplInstance.Id;

                if (oldTmplId > 0 && DAOXmlRegistry.HasValues(oldTmplId))
                {
                    var newTmplId = DAOXmlConfigObject.Insert(srcTmplInstance);

                    if (newTmplId > 0)
                    {
                        // The same static IP test as in GenerateFrom, run against the source's
                        // network config XML.
                        var ipSetting = DAOXmlRegistry.GetXmlRegValueString(oldTmplId, "user/hardware/networkconfig/config.xml");

                        if (!ipSetting.IsEmpty())
                        {
                            var staticSetting = XElement.Parse(ipSetting).Descendants("_string")
                                .FirstOrDefault(x => x.Attribute("value").Value.Equals("tcpip_use_static_ip"));

                            if (staticSetting != null && !staticSetting.Value.IsEmpty())
                            {
                                bool isStatic;

                                if (Boolean.TryParse(staticSetting.Value, out isStatic) && isStatic)
                                {
                                    regExclusionList.Add("user/hardware/networkconfig/config.xml");
                                }
                            }
                        }

                        // The duplication result is the method's result. A false here leaves the
                        // newly inserted object in place and logs nothing further.
                        return DAOXmlRegistry.DuplicateValues(oldTmplId, newTmplId, regExclusionList.ToArray());
                    }

                    ServerLog.LogError("Failed to insert new XML Config template object.");
                }
                else
                {
                    // Reached when the source has no positive Id or has no registry values; no
                    // object is inserted in this case.
                    ServerLog.LogError("Unable to find source template root ID or registry data for UID, '{0}'.", uid);
                }
            }
            else
            {
                ServerLog.LogError("Unable to find source template for UID, '{0}'.", uid);
            }

            return false;
        }

        /// <summary>
        /// Throws on empty input. Otherwise it resolves the numeric Id, deletes the registry values
        /// first and then the object row by the same UID or name. It returns false without changing
        /// anything when no positive Id is found. The type is not checked, so a matching
        /// non-template object is deleted the same way.
        /// </summary>
        public static bool Delete(string tmplUidOrName)
        {
            if (tmplUidOrName.IsEmpty())
            {
                throw new ArgumentException("Specfied UID or name is null or empty.", "tmplUidOrName");
            }

            var tmplId = DAOXmlConfigObject.FindConfigObjectId(tmplUidOrName);

            if (tmplId > 0)
            {
                DAOXmlRegistry.DeleteValues(tmplId);
                DAOXmlConfigObject.Delete(tmplUidOrName);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Recreates exportDir from scratch, then writes the manifest plus one file per valid
        /// value, in folders that mirror each key path. It returns false without touching the disk
        /// when the directory string or the list is empty. Exceptions are logged with the UID and
        /// directory, and the method returns false.
        /// </summary>
        private static bool ExportXmlConfigRegistry(string uid, string exportDir, List<XmlConfigRegKey> configList)
        {
            try
            {
                if (!exportDir.IsEmpty() && configList != null && configList.Count > 0)
                {
                    var exportFolder = new DirectoryInfo(exportDir);

                    if (exportFolder.Exists)
                    {
                        // A recursive delete, so files left from an earlier export to the same
                        // path cannot end up in the archive.
                        Directory.Delete(exportFolder.FullName, true);
                    }

                    // Refresh updates the cached DirectoryInfo state after the deletion and before
                    // Create.
                    exportFolder.Refresh();

                    exportFolder.Create();

                    using (var sw = File.CreateText(Path.Combine(exportFolder.FullName, XMLCONFIG_MANIFEST)))
                    {
                        sw.NewLine = "\n"; // Ensure Unix line endings to match Md5 hash data on device

                        foreach (var config in configList)
                        {
                            // Invalid entries are left out of both the manifest and the file tree,
                            // so the two stay in step.
                            if (config.IsDbObjectValid)
                            {
                                // Each entry wraps the full path and the hash in angle brackets,
                                // separated by five spaces, as "<FullPath>     <Md5Hash>"; the
                                // import paths pass the whole text to XmlConfigMd5.ParseMap.
                                sw.WriteLine(String.Format("<{0}>     <{1}>", config.FullPath, config.Md5Hash));

                                ServerLog.LogDebug("Exporting: {0}", config);

                                // Write the file paths
                                var exportSubPath = Path.Combine(exportFolder.FullName, config.KeyPath.Replace('\\', '/'));

                                // Backslashes in KeyPath become forward slashes before combining.
                                // CreateDirectory also makes any missing parent folders.
                                if (!Directory.Exists(exportSubPath))
                                {
                                    Directory.CreateDirectory(exportSubPath);
                                }

                                // The file is named by ValueName and holds the raw value text;
                                // CreateText replaces an existing file of that name.
                                using (var configSw = File.CreateText(Path.Combine(exportSubPath, config.ValueName)))
                                {
                                    configSw.Write(config.Value);
                                }
                            }
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "(ObjUid: {0}, Export Dir: {1})", uid, exportDir);
            }

            return false;
        }

        /// <summary>
        /// Serializes the whole object into the JSON file with default Json.NET settings. It
        /// creates the folder if it is missing but never clears it, so it must run after
        /// ExportXmlConfigRegistry, which wipes the folder. Empty arguments log an error and return
        /// false; exceptions are logged and return false.
        /// </summary>
        private static bool ExportXmlConfigObjectDetails(string exportDir, XmlConfigObject template)
        {
            try
            {
                if (exportDir.IsEmpty())
                {
                    ServerLog.LogError("Invalid or unspecified export directory.");
                    return false;
                }

                if (template == null)
                {
                    ServerLog.LogError("Invalid or unspecified XmlConfigObject.");
                    return false;
                }

                var exportFolder = new DirectoryInfo(exportDir);

                if (!exportFolder.Exists)
                {
                    exportFolder.Create();
                }

                exportFolder.Refresh();

                using (var sw = File.CreateText(Path.Combine(exportFolder.FullName, XMLCONFIGOBJECT_JSON)))
                {
                    var jsonText = JsonConvert.SerializeObject(template, typeof(XmlConfigObject), new JsonSerializerSettings());

                    sw.Write(jsonText);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "(ObjUid: {0}, Export Dir: {1})", template?.UID, exportDir);
            }

            return false;
        }

        /// <summary>
        /// Exports a template to a gzipped tar on the share. The steps are: check that the object
        /// exists, write its values and manifest, write the JSON definition, tar the working
        /// folder, gzip the tar, remove the intermediate files, then move the gzip to the share
        /// root. Each failure logs and returns false, and exceptions are caught and logged as
        /// warnings. Only the file name of exportPath, minus its last extension, is used, to name
        /// the archive.
        /// </summary>
        public static bool Export(WindowsIdentity user, string tmplUidOrName, string exportPath)
        {
            bool b = true;

            // Read before validation; it is the destination root for the move and appears in the
            // access error.
            var share = ShareSettings.Instance.SharePath;

            if (tmplUidOrName.IsEmpty())
            {
                ServerLog.LogError("Invalid template UID or name.");
                return false;
            }

            // An existence check followed by a full load; either one failing gives the same log
            // message. The object's type is not checked.
            if (!DAOXmlConfigObject.Exists(tmplUidOrName))
            {
                ServerLog.LogError("Failed to locate template. '{0}' does not exist in the database.", tmplUidOrName);
                return false;
            }

            try
            {
                // Get Tmpl ID by UID
                var tmplObj = DAOXmlConfigObject.Get(tmplUidOrName);

                if (tmplObj == null)
                {
                    ServerLog.LogError("Failed to locate template. '{0}' does not exist in the database.", tmplUidOrName);
                    return false;
                }

                // The working folder comes from NxcCfgTemplate.GetTemplatePath for the object's
                // UID; ExportXmlConfigRegistry wipes and recreates it.
                var tmplPath = NxcCfgTemplate.GetTemplatePath(tmplObj.UID, true);
                var tmplConfigList = DAOXmlRegistry.GetAllValues(tmplObj.Id);

                if (tmplConfigList != null && tmplConfigList.Count > 0)
                {
                    // The values are written before the JSON definition because this step deletes
                    // the folder first.
                    if (!ExportXmlConfigRegistry(tmplObj.UID, tmplPath, tmplConfigList))
                    {
                        ServerLog.LogWarning("Failed to export XML Config values for template '{0}'.", tmplUidOrName);
                        return false;
                    }
                }
                else
                {
                    ServerLog.LogWarning("Failed to export template '{0}'. No XML Config values exist.", tmplUidOrName);
                    return false;
                }

                // Write object def to json
                if (!ExportXmlConfigObjectDetails(tmplPath, tmplObj))
                {
                    ServerLog.LogWarning("Failed to export object definition for template '{0}'.", tmplUidOrName);
                    return false;
                }

                // Top-level files and folders become the tar entries: the manifest, the JSON file
                // and each top-level key folder.
                var entriesToAdd = Directory.GetFileSystemEntries(tmplPath);

                if (entriesToAdd == null || entriesToAdd.Length < 1)
                {
                    ServerLog.LogWarning("Failed to export template '{0}'.", tmplUidOrName);
                    return false;
                }

                // Example: exportPath "C:\out\site.tar.gz" gives "site.tar", which already ends in
                // .tar, so the tar is "site.tar" under the repository root and the gzip is
                // "site.tar.gz". An exportPath of "site.bak" gives the same two names.
                string tmplName = Path.GetFileNameWithoutExtension(exportPath);

                var archive = new SevenZip(Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, tmplName) + (tmplName.EndsWith(".tar", StringComparison.OrdinalIgnoreCase) ? "" : ".tar"));

                // Archives with the same names are deleted before building, so each run starts
                // from a new file.
                if (archive.File.Exists)
                {
                    archive.File.Delete();
                }

                archive.AddOrUpdate(SevenZip.ArchiveType.TAR, entriesToAdd);

                // The gzip name is the tar's full path with ".gz" appended.
                var zip = new SevenZip(archive.File.FullName + ".gz");

                if (zip.File.Exists)
                {
                    zip.File.Delete();
                }

                // gzip the tar
                zip.AddOrUpdate(SevenZip.ArchiveType.GZIP, new string[] { archive.File.Name });

                // The intermediate tar is removed once the gzip is built, leaving only the .gz in
                // the repository root.
                if (archive.File.Exists)
                {
                    archive.File.Delete();
                }

                // Cleanup happens before the share check, so a share failure after this point
                // leaves the .gz in the repository root.
                Directory.Delete(tmplPath, true);

                // copy exported backup to share folder
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", share);

                    return false;
                }

                // Credentials come from ShareSettings. Impersonation starts only for a UNC path
                // that is not local; otherwise the move runs under the current identity.
                using (var wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(share) && !NetPath.IsLocal(share))
                    {
                        try
                        {
                            wi.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex);
                            return false;
                        }
                    }
                    // Overwrite is true, so a file with the same name already on the share is
                    // replaced.
                    Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(zip.File.FullName, Path.Combine(share, Path.GetFileName(zip.File.Name)), true);
                    ServerLog.LogMessage("Successfully exported template configuration \"{0}\" to file \"{1}\"", tmplUidOrName, exportPath);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the packing, cleanup or move steps ends here; only its message
                // is logged.
                ServerLog.LogWarning("Failed to export template '{0}'. ({1})", tmplUidOrName, ex.Message);

                return false;
            }

            // b starts true and never changes, so reaching this point means the move finished.
            return b;
        }

        /// <summary>
        /// Imports from a folder that is already unpacked and has the export layout. It requires
        /// the JSON definition, a non-empty manifest that ParseMap accepts, and at least one
        /// subfolder. It then replaces any object with the same name, inserts the new one and loads
        /// the values through ImportXmlConfigDir. Early failures log an error and return false;
        /// exceptions are logged as warnings and return false.
        /// </summary>
        public static bool ImportFromDir(IIdentity user, string importDir)
        {
            bool exportOk = true;

            try
            {
                if (importDir.IsEmpty())
                {
                    ServerLog.LogError("Invalid import directory specified.");
                    return false;
                }

                var importFolder = new DirectoryInfo(importDir);

                // Refresh makes Exists reflect the current disk state.
                importFolder.Refresh();

                if (!importFolder.Exists)
                {
                    ServerLog.LogError("Specified import directory does not exist.");
                    return false;
                }

                // Check for JSON def file
                var jsonFilePath = Path.Combine(importFolder.FullName, XMLCONFIGOBJECT_JSON);

                if (!File.Exists(jsonFilePath))
                {
                    ServerLog.LogError("No XML Config object Json definition file found. It may not exist in the exported template.");
                    return false;
                }

                // Check for manifest with md5 hashes
                var configManifestFilePath = Path.Combine(importFolder.FullName, XMLCONFIG_MANIFEST);

                if (!File.Exists(configManifestFilePath))
                {
                    ServerLog.LogError("No XML Config manifest file found. It may not exist in the exported template.");
                    return false;
                }

                var fileInText = File.ReadAllText(configManifestFilePath);

                if (fileInText.IsEmpty())
                {
                    ServerLog.LogError("No data read from XML Config manifest file.");
                    return false;
                }

                // The whole manifest text is passed as a single-element array; a null result
                // counts as a parse failure.
                var outMd5Map = XmlConfigMd5.ParseMap(new string[] { fileInText });

                if (outMd5Map == null)
                {
                    ServerLog.LogError("Unable to parse XML Config manifest data.");
                    return false;
                }

                // Get XML config data
                var importFiles = importFolder.GetDirectories();

                // Only directories count as registry data; the manifest and JSON files at the root
                // are not included.
                if (importFiles == null || importFiles.Length < 1)
                {
                    ServerLog.LogError("No XML Config registry data found. It may not exist in the exported template.");
                    return false;
                }

                // Load XmlConfigObject from json
                var deserObject = JsonConvert.DeserializeObject(File.ReadAllText(jsonFilePath), typeof(XmlConfigObject));

                // A JSON body of "null" deserializes to null, which fails this pattern test and
                // gives the parse error.
                if (!(deserObject is XmlConfigObject tmplObj))
                {
                    ServerLog.LogError("Failed to parse XML Config Object data.");
                    return false;
                }

                // Delete existing template object + keys
                var existObj = DAOXmlConfigObject.Get(tmplObj.Name);

                // An object with the imported name is removed, values first and then the row by
                // Id, whatever its type.
                if (existObj != null)
                {
                    DAOXmlRegistry.DeleteValues(existObj.Id);
                    DAOXmlConfigObject.Delete(existObj.Id);
                }

                //  insert to config persist
                var nextID = DAOXmlConfigObject.Insert(tmplObj);

                if (nextID > 0)
                {
                    // The creator is stamped from the importing user's identity after the insert,
                    // using the new Id.
                    DAOXmlConfigObject.SetCreated(nextID, (user as WindowsIdentity)?.User?.Value, user != null ? user.Name : null);

                    // Remove any existing values becasue we might be overwriting
                    DAOXmlRegistry.DeleteValues(nextID);

                    // Only the first entry GetDirectories returns is passed on. The method returns
                    // true after this call unless the call throws.
                    Server.TC.ObderenAgentManager.ImportXmlConfigDir(nextID, outMd5Map, importDir, importFiles.First());
                }
                else
                {
                    ServerLog.LogError("Failed to insert XML Config template object from \"{0}\".", importDir);
                    return false;
                }

                ServerLog.LogMessage("Successfully imported XML Config template from \"{0}\".", importDir);
            }
            catch (Exception ex)
            {
                ServerLog.LogWarning("Failed to import XML Config Object template from '{0}'. ({1})", importDir, ex.Message);

                return false;
            }

            // exportOk starts true and is not changed, so reaching here means the import went
            // through.
            return exportOk;
        }

        /// <summary>
        /// Copies the named archive from the share into a new random folder under
        /// TEMPLATE_REPOSITORY_ROOT and unpacks it. It then runs the same checks and database steps
        /// as ImportFromDir, applying the optional new name and description before the same-name
        /// replacement. The finally block removes the temporary folder on every exit, including
        /// early returns and exceptions, and ignores deletion errors.
        /// </summary>
        public static bool Import(IIdentity user, string importFileName, string newTemplateName = null, string newTemplateDescription = null)
        {
            bool b = true;

            // It stays empty until a folder name is chosen, so failures before that point skip the
            // cleanup in finally.
            string tempRandDir = "";

            var share = ShareSettings.Instance.SharePath;

            try
            {
                // copy file from share to temp folder
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", share);
                    return false;
                }

                // The impersonation scope covers the share read and all the extraction and
                // database work after it.
                using (var wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(share) && !NetPath.IsLocal(share))
                    {
                        try
                        {
                            wi.NetImpersonate();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(ex);
                            return false;
                        }
                    }

                    if (!Directory.Exists(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT))
                    {
                        Directory.CreateDirectory(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT);
                    }

                    // GetRandomFileName gives each import its own folder under the repository
                    // root.
                    tempRandDir = Path.Combine(NxcCfgTemplate.TEMPLATE_REPOSITORY_ROOT, Path.GetRandomFileName());
                    // Only the Name part of this path is used to find the file on the share.
                    var importFileInfo = new FileInfo(Path.Combine(tempRandDir, importFileName));

                    // Only the last extension is checked. "site.tar.gz" passes as .gz and
                    // "site.zip" as .zip, while "site.7z" is rejected before anything is copied.
                    if (!importFileInfo.Extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) && !importFileInfo.Extension.Equals(".tar", StringComparison.OrdinalIgnoreCase) && !importFileInfo.Extension.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        ServerLog.LogError("Can not import template from \"{0}\". Only \"tar\", \"tar.gz\" or \"zip\" files are supported.", importFileName);
                        return false;
                    }

                    try
                    {
                        // Clears the folder in case the random name already exists; a failure here
                        // is ignored.
                        IOHelper.DeleteDirectory(tempRandDir);
                    }
                    catch
                    {
                    }

                    Directory.CreateDirectory(tempRandDir);
                    // Overwrite is true, so the copied file replaces any existing file of that
                    // name in the temporary folder.
                    File.Copy(Path.Combine(share, importFileInfo.Name), importFileInfo.FullName, true);

                    // Gzip and zip files are extracted first; a plain .tar upload is left for the
                    // search below.
                    if (importFileInfo.Extension.Equals(".gz", StringComparison.OrdinalIgnoreCase) || importFileInfo.Extension.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        SevenZip archive = new SevenZip(importFileInfo);
                        archive.Extract(null);
                    }

                    // Find and extract the exported template - allow extra nested directory structures to ensure compatibility with previously
                    // exported and uncompressed template directories.
                    var arciveofTmplResource = Directory.EnumerateFiles(tempRandDir, "*.tar", SearchOption.AllDirectories).FirstOrDefault();

                    // The first *.tar found at any depth is used, so for a .tar upload this is the
                    // uploaded file itself.
                    if (arciveofTmplResource == null)
                    {
                        ServerLog.LogError("No template configuration archive found.");
                        return false;
                    }

                    var unTarTmpl = new SevenZip(arciveofTmplResource);

                    // The tar is deleted only when extraction reports success, and a failed delete
                    // is just a warning. If extraction fails, the checks below decide whether the
                    // import can go on.
                    if (unTarTmpl.Extract(null))
                    {
                        try
                        {
                            unTarTmpl.File.Delete();
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogWarning("Failed to delete temporary file '{0}'. ({1})", unTarTmpl.File.FullName, ex);
                        }
                    }

                    // search to locate template def and config values

                    // Check for JSON def file
                    if (!File.Exists(Path.Combine(tempRandDir, XMLCONFIGOBJECT_JSON)))
                    {
                        ServerLog.LogError("No XML Config object Json definition file found. It may not exist in the exported template.");
                        return false;
                    }

                    // The JSON file and manifest must sit at the root of the temporary folder
                    // after extraction; content left inside an extra folder fails these checks.
                    var importFolder = new DirectoryInfo(tempRandDir);

                    importFolder.Refresh();

                    if (!importFolder.Exists)
                    {
                        ServerLog.LogError("Specified import directory does not exist.");
                        return false;
                    }

                    // Check for JSON def file
                    var jsonFilePath = Path.Combine(importFolder.FullName, XMLCONFIGOBJECT_JSON);

                    if (!File.Exists(jsonFilePath))
                    {
                        ServerLog.LogError("No XML Config object Json definition file found. It may not exist in the exported template.");
                        return false;
                    }

                    // Check for manifest with md5 hashes
                    var configManifestFilePath = Path.Combine(importFolder.FullName, XMLCONFIG_MANIFEST);

                    if (!File.Exists(configManifestFilePath))
                    {
                        ServerLog.LogError("No XML Config manifest file found. It may not exist in the exported template.");
                        return false;
                    }

                    var fileInText = File.ReadAllText(configManifestFilePath);

                    if (fileInText.IsEmpty())
                    {
                        ServerLog.LogError("No data read from XML Config manifest file.");
                        return false;
                    }

                    // The manifest is parsed the same way as in ImportFromDir: the whole text as a
                    // single-element array, with null treated as failure.
                    var outMd5Map = XmlConfigMd5.ParseMap(new string[] { fileInText });

                    if (outMd5Map == null)
                    {
                        ServerLog.LogError("Unable to parse XML Config manifest data.");
                        return false;
                    }

                    // Get XML config data
                    var importFiles = importFolder.GetDirectories();

                    if (importFiles == null || importFiles.Length < 1)
                    {
                        ServerLog.LogError("No XML Config registry data found. It may not exist in the exported template.");
                        return false;
                    }

                    // Load XmlConfigObject from json
                    var deserObject = JsonConvert.DeserializeObject(File.ReadAllText(jsonFilePath), typeof(XmlConfigObject));

                    if (!(deserObject is XmlConfigObject tmplObj))
                    {
                        ServerLog.LogError("Failed to parse XML Config Object data.");
                        return false;
                    }

                    // An empty new name keeps the name from the archive. A null description keeps
                    // the archived one, while an empty string replaces it.
                    if (!newTemplateName.IsEmpty())
                    {
                        tmplObj.Name = newTemplateName;
                    }

                    if (newTemplateDescription != null)
                    {
                        tmplObj.Description = newTemplateDescription;
                    }

                    // Delete existing template object + keys
                    var existObj = DAOXmlConfigObject.Get(tmplObj.Name);

                    // The replacement uses the possibly renamed value, so importing under a new
                    // name leaves an existing template with the archived name untouched.
                    if (existObj != null)
                    {
                        DAOXmlRegistry.DeleteValues(existObj.Id);
                        DAOXmlConfigObject.Delete(existObj.Id);
                    }

                    //  insert to config persist
                    var nextID = DAOXmlConfigObject.Insert(tmplObj);

                    if (nextID > 0)
                    {
                        // The creator is stamped from the importing user after the insert; the SID
                        // is set only for a WindowsIdentity.
                        DAOXmlConfigObject.SetCreated(nextID, (user as WindowsIdentity)?.User?.Value, user != null ? user.Name : null);

                        // Remove any existing values becasue we might be overwriting
                        DAOXmlRegistry.DeleteValues(nextID);

                        // Load config data
                        Server.TC.ObderenAgentManager.ImportXmlConfigDir(nextID, outMd5Map, tempRandDir, importFiles.First());
                    }
                    else
                    {
                        // The row has not been created here, but any same-named object found above
                        // has already been deleted.
                        ServerLog.LogError("Failed to insert XML Config template object from \"{0}\".", importFileName);
                        return false;
                    }

                    ServerLog.LogMessage("Successfully imported XML Config template \"{0}\".", importFileName);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the share copy, extraction, parsing or database calls all end
                // here as a warning with the message only.
                ServerLog.LogWarning("Failed to import template '{0}'. ({1})", importFileName, ex.Message);

                return false;
            }
            finally
            {
                // Runs after every return inside the try, so the temporary folder never outlives
                // the call unless the recursive delete fails.
                if (!tempRandDir.IsEmpty() && Directory.Exists(tempRandDir))
                {
                    try
                    {
                        Directory.Delete(tempRandDir, true);
                    }
                    catch
                    {
                    }
                }
            }

            // b starts true and is not changed, so reaching here means the import completed.
            return b;
        }
    }
}
