/*
 * Pushes server-side configuration to a thin client agent using one of two protocols, and can also
 * download the client's HTML GUI archive. SetConfig(String) looks up the client and picks the XML
 * Config path or the INI path from SupportsXmlConfig. The INI path exports registry keys to flat
 * files in a staging folder, then packs, uploads, freezes and optionally reboots. The XML Config
 * path fetches the client's manifest, rewrites the image URL values in the desktop and Imprivata
 * configs, can queue override keys for removal, then exports, packs, uploads and commits. Both
 * push paths hold the per-client lock in MgrThinClient while they work and release it in a finally
 * block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.NxcApi;


namespace Brimelio.Manager.Server.TC {
    partial class ObderenAgentManager {

        /// <summary>
        /// Downloads the client's HTML GUI archive via HTTP.
        /// </summary>
        public static Boolean GetXmlConfigGui(String id, Boolean overwrite=false) {
            // result is never changed, so this method returns true whenever it reaches the end; a
            // failed download shows up only as an exception.
            Boolean result = true;
            String hostname = String.Empty;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null) {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            if (!tc.SupportsXmlConfig) {
                ServerLog.LogError("({0}, {1}, {2}) Client does not support XML Config architecture.", tc.Name, tc.Id, tc.LastIP);
                return false;
            }
            // Find hostname for connection
            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            // An active agent connection's host string is preferred; the last known IP is used
            // only when no connection is registered.
            if (conn != null) {
                hostname = conn.HostString;
            }
            else {
                hostname = tc.LastIP;
            }
            if (!tc.Alive) {
                // An offline client gets a discovery refresh and is read again from the registry,
                // so Alive reflects the refresh before the second check.
                MgrDiscovery.Instance.RefreshClient(tc.Id, true);
                tc = MgrThinClient.Instance.Get(tc.Id);
                if (!tc.Alive) {
                    ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, hostname);
                    return false;
                }
            }
            try {
                // hostname is replaced by what OndemandPort returns for "lhttp", and the download
                // uses that value.
                hostname =OndemandPort(tc, hostname, "lhttp");

                String tmpPath = String.Empty;
                // The temporary path returned through the out parameter is not used here;
                // overwrite is passed through unchanged.
                _GetHtmlGuiTar(hostname, tc.HtmlGuiVersion, out tmpPath, overwrite);
            }
            catch (Exception ex) {
                // The exception is logged and then rethrown, so callers see the failure instead of
                // a false result.
                ServerLog.LogException(ex, true);
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Incorporates server files into client configuration and processes remote upload.
        /// </summary>
        /// <param name="id">ThinClient ID</param>
        /// <param name="reboot">Reboot after push</param>
        /// <param name="removeOverrides">XmlConfig protocol only. If true, all client overrides except for wallpaper and address book values will be automatically removed (default = false)</param>
        public static Boolean SetConfig(String id, Boolean reboot=true, Boolean removeOverrides=false) {
            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null) {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            // On the XML Config path the reboot argument is not forwarded; false is passed in its
            // place.
            if (tc.SupportsXmlConfig)
                return SetXmlConfig(tc, false, removeOverrides);
            return SetConfig(tc, reboot);
        }
        
        /// <summary>
        /// Incorporates server files into client configuration and processes remote upload.
        /// </summary>
        /// <param name="tc">ThinClient</param>
        /// <param name="reboot">Reboot after push</param>
        public static Boolean SetConfig(ThinClient tc, Boolean reboot=true)
        {
            Boolean result = true;
            // Stays -1 unless the sessions.conf key is opened inside the wallpaper fallback
            // condition further down.
            Int32 key_AdfltSessn = -1;
            String cfgName = String.Empty;
            CMDesktopProperties prop = null;
            String wpName = String.Empty;
            String hostname = String.Empty;
            // Set to true only when an active connection reports a relay; the upload calls receive
            // this flag.
            Boolean usingWsRelay = false;

            if (tc == null) {
                ServerLog.LogError("Client entry is null.", System.Array.Empty<object>());
                return false;
            }
            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            if (conn != null) {
                hostname = conn.HostString;
                usingWsRelay = conn.UsingWsRelay;
            }
            else {
                hostname = tc.LastIP;
            }
            // A lock held by another task is signalled with an exception carrying ClientId rather
            // than a false return, so callers can tell it apart from an offline or unconfigured
            // client.
            if (MgrThinClient.Instance.IsLocked(tc.Id)) {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, hostname);
                throw new IdLockedException("ID has been locked by another task.") {
                    ClientId = tc.Id
                };
            }
            if (!tc.Alive) {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, hostname);
                return false;
            }

            // A non-positive id means the client is not assigned to any configuration group.
            int cfgId = DAOConfigGroup.FindThinClient(tc.Id);
            if (cfgId <= 0) {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, hostname);
                return false;
            }

            // A non-positive handle means the group has no registry root, which is treated the
            // same as a missing configuration.
            int key_Db = MgrRegistry.OpenOrCreateRoot(cfgId, false);
            if (key_Db <= 0) {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, hostname);
                return false;
            }
            try {
                // The computer name is changed before the push and without a reboot, and only when
                // the configured name is non-empty and differs ignoring case. This runs before the
                // lock is taken.
                cfgName = GetCfgComputerName(tc);
                if (!cfgName.IsEmpty() && !cfgName.EqualsIgnoreCase(tc.Name)) {
                    SetComputerName(tc, cfgName, reboot:(false));
                }

                // Everything from here on runs under the client lock; the finally block unlocks it
                // even if an export or upload throws.
                MgrThinClient.Instance.LockId(tc.Id);
                // Staging folder for this client's exported files; the true argument is passed to
                // GetConfigPath unchanged.
                String path = GetConfigPath(tc.Id, true);

                // Later uploads, freezing and wallpaper transfer all use the host value returned
                // here.
                hostname = OndemandPort(tc, hostname, "lhttp");

                // Applies only to 9.x configs
                if (tc.Version.Major == 9 || tc.Version.Major == 12) {
                    // Desktop properties are loaded only for majors 9 and 12; for other versions
                    // prop stays null and is passed as null to ExportSessions.
                    prop = new CMDesktopProperties(cfgId);
                    ServerLog.LogDebug("Wallpaper : {0}", prop.WallPaper);
                }

                // Iterate all top-level registry keys and export child data keys to flat INI files
                foreach (var name in MgrRegistry.EnumerateSubKeys(key_Db)) {
                    if (name.EqualsIgnoreCase("sessions.conf")) {
                        // For majors 10, 11 and 16 sessions.conf is written into the tmp
                        // subfolder, which matches the _PutConfigFiles_v10 upload chosen below for
                        // those same versions.
                        if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16)) {
                            // export to 'tmp' subfolder, for both sessions.conf and desktop.conf
                            var tmpDir = new DirectoryInfo(path.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR));
                            if (!tmpDir.Exists) tmpDir.Create();
                            CMRegIni.ExportSessions(cfgId, prop, tmpDir.FullName.AppendPath(name));
                        }
                        else {
                            CMRegIni.ExportSessions(cfgId, prop, path.AppendPath(name));
                        }
                    }
                    else if (name.EqualsIgnoreCase(REGISTRY_INI)) {
                        CMRegIni.ExportIni(cfgId, name, path.AppendPath(name), true);
                    }
                    else if (!name.EqualsIgnoreCase(CONFIG_MANIFEST) && !EXCLUDE_KEYS.Contains(name, StringComparer.OrdinalIgnoreCase)) {
                        CMRegIni.ExportIni(cfgId, name, path.AppendPath(name), false);
                    }
                }

                // Applies only to 9.x configs
                if (tc.Version.Major == 9 || tc.Version.Major == 12) {
                    // Export config manifest and wallpaper image file
                    ExportConfigManifest(cfgId, path);
                    // prop is non-null here because it was built under the same version condition.
                    // If it does not ask for an upload, the WALLPAPER value from sessions.conf is
                    // used instead, reduced to its file name; for example a value of
                    // C:\images\blue.jpg gives blue.jpg. An empty name means no wallpaper is sent.
                    if (prop.ShouldUpload()) {
                        SetWallpaper(hostname, path, prop.WallPaper);
                    }
                    else if (0 < (key_AdfltSessn = MgrRegistry.OpenOrCreateKey(key_Db, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\WM", false))) {
                        wpName = Path.GetFileName(MgrRegistry.GetValue(key_AdfltSessn, "WALLPAPER").String);
                        if (!wpName.IsEmpty()) {
                            SetWallpaper(hostname, path, wpName);
                        }
                    }
                }
                else {
                    // Update/Reset post-install wizard state
                    UpdateWizardDone(path);
                }

                // Remove `tmp` description file
                FileInfo tmpFile = new FileInfo(path.AppendPath("tmp\\config\\xmlconfig\\Description"));
                // The Description file is deleted before packing so that it is not included in the
                // archive.
                if (tmpFile.Exists) tmpFile.Delete();

                // Pack config files
                PackConfigFiles(path, false);

                // Majors 10, 11 and 16 use the v10 upload; all other versions use the original
                // one.
                if (TcVersionHelper.IsMajor(tc.Version, 10, 11, 16))
                    result = _PutConfigFiles_v10(hostname, path, usingWsRelay);
                else
                    result = _PutConfigFiles(hostname, path, usingWsRelay);

                // The unlock here runs before freezing and rebooting, so those steps run without
                // the lock; the finally block unlocks the client a second time.
                MgrThinClient.Instance.UnlockId(tc.Id);

                // Freezing, rebooting and archive cleanup happen only after a successful upload;
                // on failure files.tar.gz stays in the staging folder.
                if (result) {
                    // Freeze config
                    _Freeze(hostname);
                    // Warm Boot
                    if (reboot) SystemShutdown(tc.Id, reboot:true);

                    // Remove packed archive
                    var packedFile = path.AppendPath("files.tar.gz");
                    if (File.Exists(packedFile)) File.Delete(packedFile);
                }
            }
            finally {
                MgrThinClient.Instance.UnlockId(tc.Id);
            }

            return result;
        }

        /// <summary>
        /// Incorporates server files into XML Config and processes remote upload.
        /// </summary>
        /// <param name="tc">ThinClient</param>
        /// <param name="reboot">Reboot after push</param>
        /// <param name="removeClientOverrides">If true, all client overrides except for wallpaper and address book values will be automatically removed (default = false)</param>
        public static Boolean SetXmlConfig(ThinClient tc, Boolean reboot=false, Boolean removeClientOverrides=false) {
            Boolean result = true;
            String hostname = String.Empty;
            Boolean usingWsRelay = false;
            String xmlDir = String.Empty;

            if (tc == null) {
                ServerLog.LogError("Client entry is null.", System.Array.Empty<object>());
                return false;
            }
            if (!tc.SupportsXmlConfig) {
                // hostname is still empty at this point, so this log line shows an empty host.
                ServerLog.LogError("({0}, {1}, {2}) Client does not support XML Config architecture.", tc.Name, tc.Id, hostname);
                return false;
            }
            // Find active/last IP
            ConnectionInfo conn = AgentConnections.GetInfo(tc.Id);
            if (conn != null) {
                hostname = conn.HostString;
                usingWsRelay = conn.UsingWsRelay;
            }
            else {
                hostname = tc.LastIP;
            }
            if (MgrThinClient.Instance.IsLocked(tc.Id)) {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, hostname);
                throw new IdLockedException("ID has been locked by another task.") {
                    ClientId = tc.Id
                };
            }
            if (!tc.Alive) {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, hostname);
                return false;
            }
            // Without a stored XML Config object for the client there is nothing to push.
            if (!DAOXmlConfigObject.Exists(tc.Id)) {
                ServerLog.LogWarning("({0}, {1}, {2}) Could not find client configuration.", tc.Name, tc.Id, hostname);
                return false;
            }

            // This runs before the lock is taken, so an exception here leaves the client unlocked.
            hostname = OndemandPort(tc, hostname, "lhttp");

            try {
                MgrThinClient.Instance.LockId(tc.Id);

                // ---------------------------------------------------------------------------------------------------------------------------
                // Hard-coded URL adjustments
                // ---------------------------------------------------------------------------------------------------------------------------
                xmlDir = GetConfigPath(tc.Id, true);
                // The client's manifest is read into the staging folder; a null result ends the
                // push, and the finally block still releases the lock.
                Dictionary<String, String> manifest = _GetXmlConfigManifest(hostname, xmlDir, usingWsRelay);
                if (manifest == null) {
                    ServerLog.LogError("({0}, {1}, {2}) Failed to get XML Config manifest.", tc.Name, tc.Id, hostname);
                    return false;
                }

                bool baseTypesLoaded = false;
                // baseTypesLoaded is set by this query and is passed to _CommitXmlConfig after a
                // successful upload.
                List<XmlConfigRegKey> keys = DAOXmlRegistry.GetClientConfigValues(tc.Id, out baseTypesLoaded, manifest);

                // Wallpaper images
                var desktopKey = keys != null ? keys.FirstOrDefault(v => v.FullPath.Equals("user/system/desktop/config.xml")) : null;
                if (desktopKey != null) {
                    var wpImageUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/wallpapers/";
                    var ssImageUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/screensavers/";
                    XElement desktop = XElement.Parse(desktopKey.Value);
                    var v = desktop.Element("values");
                    if (v != null) {
                        var values = v.Elements("value");
                        // values is a lazy query over the values element, so each later query sees
                        // the tree as it is after this removal.
                        values?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WP_URL")).Remove();
                        var meta = values?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                        var img = meta?.FirstOrDefault();
                        if (img != null) {
                            img.Element("selectedValue").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(wpImageUrl));
                            img.Element("desc").Value = "Base URL to download images from Manager";
                            // Only the first IMAGES_URL entry is kept; any duplicates after it are
                            // removed.
                            meta?.Skip(1).Remove();
                        }
                        else {
                            // A new IMAGES_URL entry is inserted right after the WALLPAPER entry
                            // when there is one, otherwise appended at the end.
                            img = new XElement("value",
                                        new XElement(V10_COMPNAME_VALUE, "IMAGES_URL"),
                                        new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(wpImageUrl))),
                                        new XElement("desc", "Base URL to download images from Manager"),
                                        new XElement("type", "string"));
                            var after = values?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WALLPAPER"));
                            if (after != null)
                                after.AddAfterSelf(img);
                            else
                                v.Add(img);
                        }
                        // SCREENSAVER image URL
                        if (values?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("SS_TYPE"))?.Element("selectedValue")?.Value.Equals("glslideshow", StringComparison.OrdinalIgnoreCase) == true) {
                            var ssImgUrl = values?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("SS_IMAGES_URL"));
                            if (ssImgUrl != null)
                                ssImgUrl.Element("selectedValue").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(ssImageUrl));
                            else
                                v.Add(new XElement("value",
                                            new XElement("name", "SS_IMAGES_URL"),
                                            new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(ssImageUrl))),
                                            new XElement("desc", "Base URL to download screensaver images from Manager"),
                                            new XElement("type", "string")
                                            ));
                        }
                        // The XML is rewritten with a declaration and compact empty elements. The
                        // regex drops spaces before /> and turns an empty pair such as
                        // <desc></desc> into <desc/>. Trailing whitespace is trimmed and one
                        // newline is appended, and the MD5 is recomputed from the new text.
                        desktopKey.Value = Regex.Replace("<?xml version=\"1.0\"?>\n" + desktop.ToString(), @"[ \t]+/>|></[^>]+>", "/>").TrimEnd() + "\n";
                        desktopKey.UpdateMd5();
                    }
                }

                // Imprivata wallpaper image
                var impKey = keys != null ? keys.FirstOrDefault(v => v.FullPath.Equals("user/software/imprivata/config.xml")) : null;
                if (impKey != null) {
                    var wpImageUrl = GetImageStoreBaseUrl(tc.UsingWsRelay) + "/wallpapers/";
                    XElement imprivata = XElement.Parse(impKey.Value);
                    var v = imprivata.Element("values");
                    if (v != null) {
                        var values = v.Elements("value");
                        values?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("WP_URL")).Remove();
                        var meta = values?.Where(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("IMAGES_URL"));
                        var img = meta?.FirstOrDefault();
                        if (img != null) {
                            img.Element("selectedValue").Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(wpImageUrl));
                            img.Element("desc").Value = "Base URL to download images from Manager";
                            meta?.Skip(1).Remove();
                        }
                        else {
                            img = new XElement("value",
                                        new XElement(V10_COMPNAME_VALUE, "IMAGES_URL"),
                                        new XElement("selectedValue", Convert.ToBase64String(Encoding.UTF8.GetBytes(wpImageUrl))),
                                        new XElement("desc", "Base URL to download images from Manager"),
                                        new XElement("type", "string"));
                            var after = values?.FirstOrDefault(val => val.Element(V10_COMPNAME_VALUE).Value.Equals("Background"));
                            if (after != null)
                                after.AddAfterSelf(img);
                            else
                                v.Add(img);
                        }
                        impKey.Value = Regex.Replace("<?xml version=\"1.0\"?>\n" + imprivata.ToString(), @"[ \t]+/>|></[^>]+>", "/>").TrimEnd() + "\n";
                        impKey.UpdateMd5();
                    }
                }

                // Remove client overrides
                if (removeClientOverrides) {
                    // Every manifest path containing /override, ignoring case, is collected; null
                    // manifest keys give a null list, which the next check treats as empty.
                    List<String> found = manifest?.Keys?.Where(k => k.Contains("/override", StringComparison.OrdinalIgnoreCase))?.ToList();
                    if (!found.IsNullOrEmpty()) {
                        if (keys == null) keys = new List<XmlConfigRegKey>();
                        foreach (var name in found) {
                            // A key is added only if no existing key has the same path ignoring
                            // case, so a configured key is never duplicated.
                            if (!keys.Any(c => c.FullPath.Equals(name, StringComparison.OrdinalIgnoreCase)))
                                keys.Add(new XmlConfigRegKey(name, "config.xml"));
                        }
                    }
                }

                // With no keys at all, nothing is exported or uploaded and result stays true.
                if (!keys.IsNullOrEmpty()) {
                    // ExportXmlConfigRegistry may change xmlDir through its out parameter; the
                    // packing and upload below use the returned folder.
                    if (result = ExportXmlConfigRegistry(tc.Id, xmlDir, out xmlDir, keys)) {
                        DirectoryInfo di = new DirectoryInfo(xmlDir);
                        if (di.Exists) {
                            // An empty export directory means nothing is to be pushed. Only
                            // OBDEREN-platform clients get their connection settings cleaned in that
                            // case.
                            if (di.GetFileSystemInfos()?.Length == 0) {
                                // Remove comm setting in XmlConfigConnection db table
                                if (tc.PlatformName.EqualsIgnoreCase(LinuxPlatform.Obderen.ToString()))
                                    _CleanXmlConfigConns(hostname);
                            }
                            else {
                                // Pack, upload and commit run as a chain in which each step needs
                                // the previous one to succeed. The staging folder is deleted only
                                // after a commit, so an upload failure returns false and leaves
                                // the files in place.
                                if (result = PackXmlConfigFiles(xmlDir, false)) {
                                    if (result = _PutXmlConfigFiles(hostname, xmlDir, usingWsRelay))
                                    {
                                        _CommitXmlConfig(hostname, baseTypesLoaded);
                                        TryDeleteDirectory(xmlDir);
                                    }
                                }
                                else {
                                    ServerLog.LogError("({0}, {1}, {2}) Failed to pack XML Config registry files.", tc.Name, tc.Id, hostname);
                                }
                            }
                        }
                        else {
                            // A missing export folder counts as no changes, and result stays true.
                            ServerLog.LogDebug(Level.Detail, "({0}, {1}, {2}) No configuration changes found.", tc.Name, tc.Id, hostname);
                        }
                    }
                    else {
                        ServerLog.LogError("({0}, {1}, {2}) Failed to export XML Config registry files.", tc.Name, tc.Id, hostname);
                    }
                }
            }
            finally {
                // Runs on every path after the lock was taken, including the early return when the
                // manifest cannot be read.
                MgrThinClient.Instance.UnlockId(tc.Id);
            }
            
            return result;
        }

    }

}
