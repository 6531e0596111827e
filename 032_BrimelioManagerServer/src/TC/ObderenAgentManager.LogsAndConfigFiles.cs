/*
 * Moves logs, messages and configuration between the manager and its thin-client agents, and
 * between config archives on disk and the XML config registry. The agent calls resolve a host
 * first, from the live connection or else the client's last IP, and refuse clients locked by
 * another task. They then call an agent CGI method only if the agent reports support for it. On
 * the config side, archives under a config root are unpacked into a tmp or root folder. Link files
 * are stripped from the unpacked tree, and its files are imported into registry keys, where a
 * manifest of relative paths decides which files count. Export runs the other way, rebuilding an
 * "export" folder under the same root from stored registry values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.IO;
using System.Threading;
using System.Drawing.Imaging;

using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;

using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.NxcApi;


namespace Brimelio.Manager.Server.TC {
    partial class ObderenAgentManager {

        #region xC LOGGING REQUEST

        /// <summary>
        /// Returns false, without touching the share, when the agent lacks get_logs_zip or the
        /// share is unreachable. The zip is written as share/log_packages/filename, and the folder
        /// is created on first use. Any exception is logged and also gives false.
        /// </summary>
        public static bool DownloadLogs(string host, string filename, bool usingWsRelay = false) {
            bool result = false;

            var sharePath       = ShareSettings.Instance.SharePath;
            string outputPath, outputFile;

            try {
                if (!SupportsMethod(host.ToString(), MethodName.get_logs_zip)) {
                    ServerLog.LogDebug($"({host}) DownloadLogs: method not supported");
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible) {
                    ServerLog.LogError("({0}) Unable to access share path '{1}'.", host, sharePath);
                    return false;
                }

                // Impersonation is only switched on for a UNC share on another machine; local and
                // non-UNC paths keep the current identity. The using block keeps it in force
                // across the directory creation and the download.
                using (WinImpersonation wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password)) {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath)) {
                        try {
                            wi.NetImpersonate();
                        }
                        catch (Exception ex) {
                            // A failed impersonation ends the call with false, because writing to
                            // the remote share would fail under the service identity anyway.
                            ServerLog.LogException(ex, true);
                            return false;
                        }
                    }

                    outputPath = sharePath.AppendPath("log_packages");
                    if (!Directory.Exists(outputPath)) {
                        Directory.CreateDirectory(outputPath);
                    }
                    outputFile = outputPath.AppendPath(filename);
                    ServerLog.LogDebug($"({host}) DownloadLogs: {outputFile}");
                    // The result is whatever the CGI download reports; an existing file with the
                    // same name sits in the path it writes to.
                    result = HttpAgent.CgiDownloadFile(host, MethodName.get_logs_zip.Cgi(), outputFile);
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, $"({host}) DownloadLogs: exception");
            }

            return result;
        }
    
        public static bool DownloadLogs(ThinClient tc, string filename) {
            string host;
            bool _usingWsRelay = false;
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);
            if (connInfo != null) {
                host = connInfo.HostString;
                _usingWsRelay = connInfo.UsingWsRelay;
            }
            else { 
                host = tc.LastIP;
            }

            // The lock check comes after host resolution so the warning can name the host, and it
            // throws instead of returning false so callers can tell a busy client from a failed
            // download.
            if (MgrThinClient.Instance.IsLocked(tc.Id)) {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, host);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            host = OndemandPort(tc, host, "lhttp");
            return DownloadLogs(host, filename, _usingWsRelay);
        }
        #endregion

        #region xC DISPLAY REMOTE MESSAGE REQUEST

        /// <summary>
        /// Sends a message box request to the agent. True means the CGI call succeeded and its
        /// reply contains no "error" text.
        /// </summary>
        public static bool DisplayRemoteMessage(string host, string type, string title, string content, bool usingWsRelay) {
            bool result = false;

            try {
                if (!SupportsMethod(host.ToString(), MethodName.show_msg)) {
                    ServerLog.LogDebug("({0}) DisplayRemoteMessage: method not supported", host);
                    return false;
                }

                string msgResponse;
                // Each field is UTF-8 encoded, Base64 encoded and then URL encoded so any text
                // survives the query string. For example, type "info" becomes "aW5mbw==" and then
                // "aW5mbw%3D%3D".
                string msgObject = $"type={WebUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(type)))}";
                msgObject += $"&title={WebUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(title)))}";
                msgObject += $"&msg={WebUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(content)))}";
                if (HttpAgent.GetCgiResponse(false, host, MethodName.show_msg.Cgi(), out msgResponse, msgObject)) {
                    // Any reply containing the substring "error" anywhere is treated as a
                    // rejection.
                    if (msgResponse.Contains("error")) {
                        ServerLog.LogError("DisplayRemoteMessage: error '{0}' from {1}", msgResponse, host);
                    }
                    else {
                        result = true;
                    }
                }
                else {
                    ServerLog.LogError("_SendConfigInfo: http call failed");
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, $"({host}) DisplayRemoteMessage: exception");
            }

            return result;
        }

        /// <summary>
        /// Mirrors the DownloadLogs wrapper: it takes the host from the connection or LastIP,
        /// throws IdLockedException for a locked client, and applies the "lhttp" on-demand port
        /// before sending.
        /// </summary>
        public static bool DisplayRemoteMessage(ThinClient tc, string type, string title, string content) {
            string host;
            bool _usingWsRelay = false;
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);
            if (connInfo != null) {
                host = connInfo.HostString;
                _usingWsRelay = connInfo.UsingWsRelay;
            }
            else {
                host = tc.LastIP;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id)) {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, host);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            host = OndemandPort(tc, host, "lhttp");
            return DisplayRemoteMessage(host, type, title, content, _usingWsRelay);
        }
        #endregion

        #region ENUMERATE AND IMPORT GUI SETS

        /// <summary>
        /// Lists the GUI sets as the names of the immediate subfolders of HttpsRoot. It returns
        /// null when that folder is missing or reading it throws, and an empty list when it has no
        /// subfolders.
        /// </summary>
        public static List<string> EnumerateHtmlGui() {
            try {
                DirectoryInfo dir = new DirectoryInfo(MgrSettings.Instance.HttpsRoot);
                if (dir.Exists) {
                    var dirList = dir.GetDirectories().Where(d => d != null).Select(d => d.Name).ToList();
                    if (dirList != null) return dirList;
                }
            }
            catch(Exception ex) {
                ServerLog.LogException(ex, true);
            }
            return null;
        }

        /// <summary>
        /// Only names that parse as a System.Version are looked up. "2.1.0" is checked as a folder
        /// under HttpsRoot, while "latest" or an empty string returns false without touching the
        /// disk.
        /// </summary>
        public static bool HtmlGuiVersionExists(string guiVersion) {
            try {
                Version hgver;
                if (!guiVersion.IsEmpty() && Version.TryParse(guiVersion, out hgver)) {
                    return Directory.Exists(Path.Combine(MgrSettings.Instance.HttpsRoot, guiVersion));
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Hashes either a single file or a whole folder tree into one lowercase hex MD5 string of
        /// 32 characters. It returns null for an empty path or a path that is neither a folder nor
        /// a file.
        /// </summary>
        static string GetMd5Hash(string path) {
            MD5 md5 = null;
            if (!path.IsEmpty()) {
                if (Directory.Exists(path)) {
                    // Files are sorted so the same tree hashes the same way on every run
                    // regardless of the order the file system returns them.
                    var fileList = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToList();

                    md5 = MD5.Create();
                    for (int j = 0; j < fileList.Count; j++) {
                        var filepath = fileList[j];
                        // The relative name is fed in, lowercased, before each file's content, so
                        // renaming or moving a file changes the hash even if the bytes stay the
                        // same. For root "C:\gui", the file "C:\gui\Js\App.js" contributes
                        // "js\app.js".
                        var filename = filepath.Substring(path.Length + 1);
                        var pathBytes = Encoding.UTF8.GetBytes(filename.ToLower());
                        md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                        var contentBytes = File.ReadAllBytes(filepath);
                        // The last file's content closes the hash with TransformFinalBlock; every
                        // earlier block uses TransformBlock, so the digest only becomes readable
                        // after the loop ends.
                        if (j == fileList.Count - 1) {
                            md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                        }
                        else {
                            md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
                        }
                    }
                }
                else if (File.Exists(path)) {
                    md5 = MD5.Create();
                    var contentBytes = File.ReadAllBytes(path);
                    md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                }
            }

            if (md5 == null) {
                return null;
            }
            // Hash bytes become hex pairs with BitConverter, and the dashes are removed, so
            // "AB-CD" turns into "abcd".
            return BitConverter.ToString(md5.Hash).Replace("-", string.Empty).ToLower();
        }
        #endregion

        #region GET SET INET ADDRESS
        /// <summary>
        /// Asks the agent for its inet address. It returns the parsed value of the "value" group of
        /// TzProduct.rxInetAddr, or null if the call fails, nothing matches, the text is not an IP
        /// address, or anything throws.
        /// </summary>
        public static IPAddress _GetInetAddr(string host) {
            try {
                string rsp;
                IPAddress inetAddr;
                if (HttpAgent.GetCgiResponse(host, MethodName.get_inet_addr.Cgi(), out rsp, false)) {
                    ServerLog.LogDebug("({0}) {1}", host, rsp);
                    var match = TzProduct.rxInetAddr.Match(rsp);
                    if (match != null && match.Success && IPAddress.TryParse(match.Groups["value"].Value, out inetAddr)) {
                        return inetAddr;
                    }
                }
            }
            catch { }
            return null;
        }
        #endregion

        /// 
        /// FILE SYSTEM OPERATIONS
        /// 
        #region RECURSIVE FILE OPERATIONS

        public static void DeleteDirectory(string targetDir) {
            // Deletes depth first. Each file has its attributes reset to Normal before deletion,
            // since File.Delete refuses read-only files, and then each subfolder is cleared the
            // same way. Errors propagate to the caller.
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files) {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs) {
                DeleteDirectory(dir);
            }

            // By now the folder should be empty; the recursive flag still removes anything left
            // behind.
            Directory.Delete(targetDir, true);
        }

        /// <summary>
        /// Returns true when the folder is gone or was never there, and false if any deletion step
        /// throws. The exception itself is discarded.
        /// </summary>
        public static bool TryDeleteDirectory(string targetPath) {
            try {
                if (Directory.Exists(targetPath)){
                    DeleteDirectory(targetPath);
                }
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Removes cfgRoot/tmp, retrying for up to 30 attempts with a one-second pause between
        /// them. Files still held open by another process can then be released before extraction
        /// reuses the folder.
        /// </summary>
        public static bool DeleteTmpFilesDir(string cfgRoot) {
            string tmpPath = cfgRoot.AppendPath("tmp");
            for (int i = 0; i < 30; i++) {
                try {
                    if (Directory.Exists(tmpPath)) {
                        DeleteDirectory(tmpPath);
                    }
                    return true;
                }
                catch (IOException ex) {
                    // IO and access errors are retried; only the 30th failure, after about 29
                    // seconds of waiting, is rethrown to the caller.
                    if (i == 29) throw ex;
                }
                catch (UnauthorizedAccessException acex) {
                    if (i == 29) throw acex;
                }
                catch (Exception ex) {
                    // Any other exception is not retried: it is logged and the method returns
                    // false at once.
                    ServerLog.LogException(ex, true);
                    break;
                }
                Thread.Sleep(1000);
            }
            return false;
        }

        /// <summary>
        /// Lists entries matching the given paths or filters, reading files.tar.gz if present and
        /// otherwise files.tar. It returns an empty list, never null, when neither archive exists
        /// or reading fails.
        /// </summary>
        public static List<string> ListConfigFiles(string cfgRoot, params string[] pathesOrFilters) {
            try {
                using (TarGzArchive thisArch = new TarGzArchive(cfgRoot.AppendPath("files.tar.gz"))) {
                    if (thisArch.Exists) {
                        return thisArch.List(pathesOrFilters);
                    }
                    else {
                        using (TarGzArchive alsoArch = new TarGzArchive(cfgRoot.AppendPath("files.tar"))) {
                            if (alsoArch.Exists) {
                                return alsoArch.List(pathesOrFilters);
                            }
                            else {
                                ServerLog.LogWarning("Config files '{0}' and '{1} do not exist.", thisArch.FullName, alsoArch.FullName);
                            }
                        }
                    }
                }
            }
            catch(Exception ex) {
                ServerLog.LogException(ex, true, "(Config Path: {0})", cfgRoot);
            }
            return new List<string>();
        }

        /// <summary>
        /// Unpacks files.tar.gz, if present, and then files.tar into cfgRoot. True means the second
        /// extraction succeeded.
        /// </summary>
        public static bool ExtractConfigFiles(string cfgRoot) {
            bool success = false;
            SevenZip thisZip = new SevenZip(cfgRoot.AppendPath("files.tar"));
            SevenZip thatZip = new SevenZip(cfgRoot.AppendPath("files.tar.gz"));
            DirectoryInfo tmpDir = new DirectoryInfo(cfgRoot.AppendPath("tmp"));

            try {
                if (thatZip.File.Exists) {
                    thatZip.Extract();
                }

                // The refresh lets the existence check see a files.tar that the previous
                // extraction may have just produced; a cached FileInfo would still report the
                // earlier state.
                thisZip.File.Refresh();
                if (!thisZip.File.Exists) {
                    ServerLog.LogWarning("(Config Path: {0}) File '{1}' does not exist.", cfgRoot, thisZip.File.FullName);
                    return false;
                }

                // The old tmp tree is cleared first so files from an earlier extraction cannot mix
                // with the new ones. If clearing gives up, nothing is extracted.
                if (!DeleteTmpFilesDir(cfgRoot)) {
                    return false;
                }

                success = thisZip.Extract();
                tmpDir.Refresh();
                if (tmpDir.Exists) {
                    // Every reparse point, such as a symbolic link, is deleted from the extracted
                    // tree so later imports only read real files inside the tree.
                    foreach (var fi in tmpDir.GetFiles("*", SearchOption.AllDirectories).Where(f => f.Attributes.HasFlag(FileAttributes.ReparsePoint)).ToList()) {
                        fi.Delete();
                    }
                }

                // The .tar.gz is deleted only after a successful extraction, so a failed run can
                // be retried from the compressed copy.
                if (success && thatZip.File.Exists) {
                    thatZip.File.Delete();
                }
            }
            catch(Exception ex) {
                ServerLog.LogException(ex, true, "(Config Path: {0})", cfgRoot);
            }
            return success;
        }

        /// <summary>
        /// Appends a text listing of a non-empty folder tree. Each folder's "[full path]" header
        /// comes first, then the full listings of its subfolders, and then its own files as
        /// indented quoted names. A parent's files therefore follow all of its descendants. Empty
        /// folders, a null folder or a null builder add nothing.
        /// </summary>
        public static void BuildDirListing(DirectoryInfo dir, ref StringBuilder dirBuilder) {
            if (dir != null && !dir.IsEmpty() && dirBuilder != null) {
                dirBuilder.Append($"[{dir.FullName}]\r\n");
                if (dir.HasDirectories()) {
                    foreach(DirectoryInfo d in dir.GetDirectories()) {
                        BuildDirListing(d, ref dirBuilder);
                    }
                }

                if (dir.HasFiles()) {
                    foreach (var fi in dir.GetFiles()) {
                        dirBuilder.AppendFormat("  \"{0}\"\r\n", fi.Name);
                    }
                }
            }        
        }

        /// <summary>
        /// Unpacks the XML config archive into a folder named by its root entry under cfgRoot. It
        /// returns that folder, or null when the archive is missing, has no root entry, the old
        /// folder cannot be removed, the folder is absent after extraction, or anything throws.
        /// </summary>
        public static DirectoryInfo ExtractXmlConfigFiles(string cfgRoot) {
            SevenZip thatZip = new SevenZip(cfgRoot.AppendPath(XMLCONFIG_TAR));
            try {
                thatZip.File.Refresh();
                if (!thatZip.File.Exists) {
                    ServerLog.LogWarning("(Config Path: {0}) File '{1}' does not exist.", cfgRoot, thatZip.File.FullName);
                    return null;
                }

                string rootFolder = thatZip.List().FirstOrDefault(d => !d.Contains("\\")); // I'm assuming file name values can't have backslashes, and they're always at the deepest dir level in the archive
                if (rootFolder.IsEmpty()) {
                    ServerLog.LogError("(Config Path: {0}) File '{1}' does not contain config root directory.", cfgRoot, thatZip.File.FullName);
                    return null;
                }

                DirectoryInfo tmpDir = new DirectoryInfo(cfgRoot.AppendPath(rootFolder));

                ServerLog.LogDebug(Level.verbose, "Extracting \"{0}\" to \"{1}\"...", thatZip.File.FullName, tmpDir.FullName);
                // Any earlier copy of the root folder is removed first so files dropped from the
                // new archive do not survive.
                if (!TryDeleteDirectory(tmpDir.FullName)) {
                    return null;
                }

                thatZip.Extract();

                tmpDir.Refresh();
                if (tmpDir.Exists) {
                    // As in ExtractConfigFiles, reparse points are stripped before the folder is
                    // returned for import.
                    foreach (var fi in tmpDir.GetFiles("*", SearchOption.AllDirectories).Where(f => f.Attributes.HasFlag(FileAttributes.ReparsePoint)).ToList()) {
                        fi.Delete();
                    }

                    return tmpDir;
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, "(Config Path: {0})", cfgRoot);
            }
            return null;
        }

        /// <summary>
        /// Returns the whole text of the file, or null when the FileInfo is null, the file is gone
        /// after a refresh, or reading throws.
        /// </summary>
        public static string ReadXmlConfig(FileInfo file) {
            string result = null;
            try {
                if (file != null) {
                    file.Refresh();
                    if (!file.Exists) {
                        ServerLog.LogError("XML Config file, \"{0}\" does not exist.", file.FullName);
                        return null;
                    }
                }
                else {
                    ServerLog.LogError("Invalid XML Config file info.");
                    return null;
                }

                using (StreamReader innerFile = new StreamReader(file.OpenRead())) {
                    result = innerFile.ReadToEnd();
                }

                return result;
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true);
            }
            return null;
        }

        #endregion

        #region XML CONFIG REGISTRY HELPER METHODS

        /// <summary>
        /// Walks the folder tree depth first and stores each file whose relative path is a manifest
        /// key. The key is the full path with cfgRoot removed and backslashes turned into forward
        /// slashes. Files outside the manifest, or with empty content, are skipped, and nothing
        /// runs for a rootId of zero or less.
        /// </summary>
        public static void ImportXmlConfigDir(int rootId, Dictionary<string, string> manifest, string cfgRoot, DirectoryInfo dir) {
            if (rootId > 0 && dir != null) {
                dir.Refresh();
                if (dir.Exists) {
                    foreach (var subfile in dir.GetFiles()) {
                        string key = NetPath.RemovePathRoot(subfile.FullName, cfgRoot).Replace('\\', '/');
                        if (manifest.ContainsKey(key)) {
                            var val = ReadXmlConfig(subfile);
                            if (!val.IsEmpty()) {
                                // The manifest value for the key is stored with the file. Export
                                // later compares these manifest values against each key's Md5Hash.
                                DAOXmlRegistry.SetValue(rootId, subfile.Name, key, val, manifest[key]);
                            }
                        }
                    }

                    foreach (var subdir in dir.GetDirectories()) {
                        ImportXmlConfigDir(rootId, manifest, cfgRoot, subdir);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all stored XML config values of a client with the files listed in the manifest.
        /// It fails on an empty manifest or an unusable extraction.
        /// </summary>
        public static bool ImportXmlConfigRegistry(string tcid, Dictionary<string, string> manifest, string cfgRoot) {
            try {
                if (manifest == null || manifest.Count < 1) {
                    ServerLog.LogError("Specified manifest is invalid or empty.");
                    return false;
                }

                DirectoryInfo tmpDir = ExtractXmlConfigFiles(cfgRoot);
                if (tmpDir == null || !tmpDir.Exists || tmpDir.IsEmpty()) {
                    ServerLog.LogError("Invalid or empty configuration archive, \"{0}\".", cfgRoot.AppendPath(XMLCONFIG_TAR));
                    return false;
                }

                int objId = DAOXmlConfigObject.FindConfigObjectId(tcid);
                // Existing values are deleted before the import so files absent from the new
                // archive do not linger. When no config object is found, nothing is changed but
                // the method still returns true.
                if (objId > 0) {
                    DAOXmlRegistry.DeleteValues(objId);
                    ImportXmlConfigDir(objId, manifest, cfgRoot, tmpDir);
                }

                return true;
            }
            catch(Exception ex) {
                ServerLog.LogException(ex, true, "(ObjId: {0}, Config Path: {1})", tcid, cfgRoot);
            }
            return false;
        }

        #endregion

        #region LEGACY CONFIG IMPORT METHODS

        /// <summary>
        /// Imports the legacy config files named in the manifest under a registry key named after
        /// the manifest file. Extraction runs only when the tmp files folder is not already there.
        /// It returns false if the manifest file is missing or anything throws.
        /// </summary>
        public static bool ImportConfigManifest(int uid, string cfgRoot) {
            FileInfo manifest = null;
            FileInfo regfile = null;
            var manifestUID = -1;   // record number that the manifest is imported as

            try {
                if (!Directory.Exists(cfgRoot.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR))) {
                    if (!ExtractConfigFiles(cfgRoot)) {
                        ServerLog.LogError("(Config Path: {0}) Failed to extract configuration files.", cfgRoot);
                        return false;
                    }
                }

                manifest = new FileInfo(cfgRoot.AppendPath(NxcRemoting.TMP_CONFIG_DIR, CONFIG_MANIFEST));
                if (manifest.Exists) {
                    using (StreamReader reader = manifest.OpenText()) {
                        manifestUID = MgrRegistry.CreateKey(MgrRegistry.OpenOrCreateRoot(uid, true), manifest.Name);
                        // The key's default value is cleared first because the loop below rebuilds
                        // it, one line per imported path.
                        MgrRegistry.DeleteValue(manifestUID, MgrRegistry.DEFAULT_VALUE_NAME);

                        while (!reader.EndOfStream) {
                            string thisPath = reader.ReadLine();
                            if (!thisPath.IsEmpty() && !thisPath.StartsWith("#")) {
                                // Manifest lines hold agent paths. For example,
                                // "/tmp/config/files/network//eth0" becomes registry path
                                // "network/eth0" and local relative file "network\eth0". Blank
                                // lines and lines starting with "#" are ignored, and paths whose
                                // file is absent are skipped.
                                string regPath = thisPath.Replace("/tmp/config/files/", string.Empty).Replace("//", "/");
                                thisPath = regPath.Replace("/", "\\");
                                regfile = new FileInfo(cfgRoot.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR, thisPath));
                                if (regfile.Exists) {
                                    MgrRegistry.AppendStringValueLine(manifestUID, string.Empty, regPath);
                                    CMRegIni.ImportSubKeyIni(manifestUID, thisPath, regfile.FullName);
                                }
                            }
                        }

                        // The network folder is swept separately. A file is imported only when
                        // OpenOrCreateKey, called without creation, returns zero or less for its
                        // path, so paths that call resolves to a key are left as they are.
                        DirectoryInfo dir = new DirectoryInfo(cfgRoot.AppendPath(NxcRemoting.TMP_CONFIG_FILES_DIR, "network"));
                        foreach (FileInfo file in dir.GetFiles()) {
                            string thisPath = "network".AppendPath(file.Name);
                            if (0 >= MgrRegistry.OpenOrCreateKey(manifestUID, thisPath, false)) {
                                CMRegIni.ImportSubKeyIni(manifestUID, thisPath, file.FullName);
                            }
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, "(UID: {0}, Config Path: {1})", uid, cfgRoot);
            }
            return false;
        }

        /// <summary>
        /// Writes a client's stored XML config values into a fresh cfgRoot/export folder and sets
        /// exportDir to it. The method returns true even when nothing was written; in that case
        /// exportDir stays empty. An object id of zero passes the check; only negative ids fail.
        /// </summary>
        public static bool ExportXmlConfigRegistry(string tcid, string cfgRoot, out string exportDir, Dictionary<string, string> manifest = null) {
            exportDir = string.Empty;
            List<XmlConfigRegKey> valList = null;
            bool keepFilesForCustomConnection = false;
            try {
                int objId = DAOXmlConfigObject.FindConfigObjectId(tcid);
                if (objId < 0) {
                    ServerLog.LogError("No XML Config object found.");
                    return false;
                }

                // When the manifest has connection keys, values whose hash already appears among
                // the manifest's values are dropped, since the agent already holds that content.
                if (manifest != null && manifest.Keys.Any(k => k.Contains("/connections/"))) {
                    valList = DAOXmlRegistry.GetAllValues(objId, null);
                    if (valList != null && valList.Count > 0) {
                        // If a manifest connection path has no stored value, the export is marked
                        // so the folder is still produced. Connection values and anything under
                        // "/connectionmanager/" are then kept even when their hash matches.
                        if (manifest.Keys.Any(k => k.Contains("/connections/") && !valList.Any(rk => rk.FullPath.Equals(k)))) {
                            keepFilesForCustomConnection = true;
                            valList.RemoveAll(rk => manifest.ContainsValue(rk.Md5Hash) && !rk.IsConn && !rk.FullPath.Contains("/connectionmanager/"));
                        }
                        else {
                            valList.RemoveAll(rk => manifest.ContainsValue(rk.Md5Hash));
                        }
                    }
                } else {
                    // Without connection keys, filtering by the manifest is left entirely to
                    // GetAllValues.
                    valList = DAOXmlRegistry.GetAllValues(objId, manifest);
                }

                if (valList != null) {
                    if (valList.Count > 0 || keepFilesForCustomConnection) {
                        // The export folder is deleted and recreated so each export holds only
                        // this run's files.
                        DirectoryInfo newDir = new DirectoryInfo(Path.Combine(cfgRoot, "export"));
                        if (newDir.Exists) {
                            newDir.Delete(true);
                        }
                        newDir.Refresh();
                        newDir.Create();

                        foreach (var item in valList) {
                            if (item.IsDbObjectValid) {
                                ServerLog.LogDebug("Exporting: {0}", item);

                                // Each value becomes the file export/KeyPath/ValueName containing
                                // the stored text, and entries whose IsDbObjectValid is false are
                                // skipped.
                                var thisPath = Path.Combine(newDir.FullName, item.KeyPath.Replace('\\', '/'));
                                if (!Directory.Exists(thisPath)) {
                                    Directory.CreateDirectory(thisPath);
                                }
                                FileInfo xmlFi = new FileInfo(Path.Combine(thisPath, item.ValueName));
                                using (StreamWriter writer = xmlFi.CreateText()) {
                                    writer.Write(item.Value);
                                }
                            }
                        }
                        exportDir = newDir.FullName;
                    }
                    return true;
                }
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, "(ObjId: {0}, Config Path: {1})", tcid, cfgRoot);
            }
            return false;
        }

        /// <summary>
        /// Exports a given list rather than reading the registry. It returns false with an empty
        /// exportDir for a null or empty list, and true once the folder has been rebuilt.
        /// </summary>
        public static bool ExportXmlConfigRegistry(string tcid, string cfgRoot, out string exportDir, List<XmlConfigRegKey> configList) {
            exportDir = string.Empty;

            try {
                if (configList != null && configList.Count > 0) {
                    DirectoryInfo newDir = new DirectoryInfo(Path.Combine(cfgRoot, "export"));
                    if (newDir.Exists) {
                        newDir.Delete(true);
                    }
                    newDir.Refresh();
                    newDir.Create();

                    foreach (var item in configList) {
                        // An override with an empty value is written as an empty file, so the
                        // agent receives the file as empty rather than missing. This branch does
                        // not check IsDbObjectValid.
                        if (item.IsOverride && item.Value.IsEmpty()) {
                            ServerLog.LogDebug("Exporting: {0}", item);

                            var thisPath = Path.Combine(newDir.FullName, item.KeyPath.Replace('\\', '/'));
                            if (!Directory.Exists(thisPath)) {
                                Directory.CreateDirectory(thisPath);
                            }

                            File.WriteAllText(Path.Combine(thisPath, item.ValueName), string.Empty);
                        } else if (item.IsDbObjectValid) {
                            ServerLog.LogDebug("Exporting: {0}", item);

                            var thisPath = Path.Combine(newDir.FullName, item.KeyPath.Replace('\\', '/'));
                            if (!Directory.Exists(thisPath)) {
                                Directory.CreateDirectory(thisPath);
                            }
                            FileInfo xmlFi = new FileInfo(Path.Combine(thisPath, item.ValueName));
                            using (StreamWriter writer = xmlFi.CreateText()) {
                                writer.Write(item.Value);
                            }
                        }
                    }
                    exportDir = newDir.FullName;
                    return true;
                }                
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true, "(ObjId: {0}, Config Path: {1})", tcid, cfgRoot);
            }
            return false;
        }
        #endregion
    }
}
