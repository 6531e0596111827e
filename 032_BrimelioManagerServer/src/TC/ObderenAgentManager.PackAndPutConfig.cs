/*
 * Prepares a client's configuration folder, packs it into archives and sends it to a device over
 * HTTP, and also drives and monitors the device's firmware upgrade CGI. Wallpapers move between
 * the configuration's config-files directory and a wallpaper repository on the share, under the
 * share account's impersonation when the share is a remote UNC path. Registry manifest entries are
 * exported into that directory as INI files, after which PackConfigFiles folds the cfgRoot tmp
 * tree into files.tar and gzips it to files.tar.gz. The _PutConfigFiles variants then upload that
 * archive along with sessions.conf or the registry INI, so file-writing steps must run before
 * packing and packing before putting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    internal partial class ObderenAgentManager
    {
        /// <summary>
        /// Copies the wallpapers from the configuration path to the share system wallpaper repository.
        /// </summary>
        /// <param name="cfgRoot">The configuration root path.</param>
        /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
        public static bool GetWallpaper(string cfgRoot)
        {
            // success stays false unless the try block runs to its end, so early returns and
            // caught exceptions both yield false.
            bool success = false;
            string sharePath = ShareSettings.Instance.SharePath;
            string shareWpRepo = string.Empty;
            // Built before the try block, so an exception while building this path is not caught
            // by this method.
            DirectoryInfo dirTmpConfigFiles = new DirectoryInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_FILES_DIR));

            try
            {
                // The share is checked before impersonating, so an unreachable share fails fast
                // with a logged error and no directory is touched.
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path '{0}'.", sharePath);
                    return false;
                }

                // All share I/O happens inside this using block; NetImpersonate is only called for
                // a UNC path that is not local, so a local share path is accessed without that
                // network logon.
                using (WinImpersonation shareImpersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
                    {
                        // A failing network logon returns false at once, before the repository
                        // folder is created or any file is read.
                        try { shareImpersonator.NetImpersonate(); }
                        catch (Exception e)
                        {
                            ServerLog.LogException(e, true);
                            return false;
                        }
                    }

                    // The repository folder is created on demand, so the first call against an
                    // empty share still succeeds.
                    shareWpRepo = PathExtensions.AppendPath(sharePath, WALLPAPERS_REPOSITORY);
                    if (!Directory.Exists(shareWpRepo))
                    {
                        Directory.CreateDirectory(shareWpRepo);
                    }

                    // When the config files have not been extracted yet, ExtractConfigFiles
                    // produces them; if that fails nothing is copied and the result is false.
                    if (!dirTmpConfigFiles.Exists)
                    {
                        if (!ExtractConfigFiles(cfgRoot))
                        {
                            ServerLog.LogError("(Config Path: {0}) Failed to extract configuration files.", cfgRoot);
                            return false;
                        }
                    }

                    // GetFiles with only a pattern searches the top level of the directory, so
                    // wallpapers in subfolders are not collected.
                    foreach (FileInfo file in dirTmpConfigFiles.GetFiles(WP_EXT))
                    {
                        // Ignore wallpaper config from UI (wallpaper1.jpg, wallpaper2.jpg, wallpaper3.jpg)
                        // These should always be replaceable when generating a config or if a custom wallpaper is used
                        if (!RxDefaultWp.IsMatch(file.Name))
                        {
                            string repoWpFile = PathExtensions.AppendPath(shareWpRepo, file.Name);
                            // Existing repository files are never replaced, so the first wallpaper
                            // copied under a given name stays; the overwrite flag only matters if
                            // the file appears between this check and the copy.
                            if (!File.Exists(repoWpFile))
                            {
                                try
                                {
                                    File.Copy(file.FullName, repoWpFile, true);
                                }
                                catch (IOException e)
                                {
                                    // Only IOException is handled per file: the loop continues and
                                    // the method can still return true; any other exception
                                    // reaches the outer catch and gives false.
                                    ServerLog.LogException(e, true, "Error copying wallpaper file '{0}' to the repository '{1}'.", file.FullName, shareWpRepo);
                                }
                            }
                            else
                            {
                                ServerLog.LogDebug(Level.Normal, "Wallpaper '{0}' already exists and will not be copied to the repository '{1}'.", file.Name, shareWpRepo);
                            }
                        }
                    }
                }

                // Reached only after every matching wallpaper in the directory has been examined.
                success = true;
            }
            catch (Exception e) { ServerLog.LogException(e, true, "(Config Path: {0})", cfgRoot); }
            return success;
        }

        /// <summary>
        /// Exports the configuration manifest.
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <param name="cfgRoot">The configuration path.</param>
        /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
        public static bool ExportConfigManifest(int uid, string cfgRoot)
        {
            // Handle values start at -1; a value above zero after each open call is what the
            // checks below treat as success.
            int rhMgr = -1;
            int rkUsers = -1;
            int rkCfgManifest = -1;
            FileInfo fiCfgManifest = null;
            FileInfo fiCfgFile = null;
            IEnumerable<string> cfgFiles = null;
            try
            {
                // Exports config manifest
                if (0 < (rhMgr = MgrRegistry.OpenOrCreateRoot(uid, false)))
                {
                    // If either the uid root or the manifest key cannot be opened, nothing is
                    // written and the method falls through to false.
                    if (0 < (rkCfgManifest = MgrRegistry.OpenOrCreateKey(rhMgr, CONFIG_MANIFEST, false)))
                    {
                        // The manifest itself goes under TMP_CONFIG_DIR, while the files it lists
                        // are exported under TMP_CONFIG_FILES_DIR.
                        fiCfgManifest = new FileInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_DIR, CONFIG_MANIFEST));

                        // The key's empty-named value holds the manifest text, one relative path
                        // per line.
                        RegistryValue manifest = MgrRegistry.GetValue(rkCfgManifest, string.Empty);
                        // An empty manifest skips the file export, but network users below are
                        // still exported and the result is still true.
                        if (!manifest.String.IsEmpty())
                        {
                            if (!fiCfgManifest.Directory.Exists)
                            {
                                Directory.CreateDirectory(fiCfgManifest.DirectoryName);
                            }
                            // The file is overwritten, written as ASCII with leading whitespace
                            // trimmed; characters outside ASCII are replaced by '?'.
                            using (StreamWriter manifestWriter = new StreamWriter(fiCfgManifest.FullName, false, Encoding.ASCII))
                            { manifestWriter.Write(manifest.String.TrimStart()); }

                            cfgFiles = manifest.String
                                .Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select(p => p.Replace('/', '\\'));

                            foreach (string cfgFile in cfgFiles)
                            {
                                // Each manifest entry becomes an INI file at the same relative
                                // path under the config-files directory, with parent folders
                                // created first.
                                fiCfgFile = new FileInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_FILES_DIR, cfgFile));
                                if (!fiCfgFile.Directory.Exists)
                                {
                                    Directory.CreateDirectory(fiCfgFile.DirectoryName);
                                }

                                // The entry serves both as the subkey name under the manifest key
                                // and as the relative output path.
                                CMRegIni.ExportSubKeyIni(rkCfgManifest, cfgFile, fiCfgFile.FullName, false);
                            }
                        }

                        // Subkeys of the manifest's "network" key are exported as well, except
                        // those the manifest already lists, so no user file is exported twice.
                        if (0 < (rkUsers = MgrRegistry.OpenOrCreateKey(rkCfgManifest, @"network", false)))
                        {
                            foreach (string username in MgrRegistry.EnumerateSubKeys(rkUsers))
                            {
                                string subpath = PathExtensions.AppendPath(@"network", username);
                                // The check compares, ignoring case, the manifest entries with the
                                // path AppendPath builds from "network" and the subkey name; with
                                // no manifest text every subkey is exported.
                                if (cfgFiles == null || !cfgFiles.Any(e => e.EqualsIgnoreCase(subpath)))
                                {
                                    fiCfgFile = new FileInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_FILES_DIR, subpath));
                                    CMRegIni.ExportSubKeyIni(rkUsers, username, fiCfgFile.FullName, false);
                                }
                            }
                        }
                        // True once the manifest key opened, whether or not any file was written.
                        return true;
                    }
                }
            }
            catch (Exception e) { ServerLog.LogException(e, true, "(UID: {0}, Config Path: {1})", uid, cfgRoot); }
            // False when the root or manifest key could not be opened, or after an exception that
            // was logged with the uid and path.
            return false;
        }

        /// <summary>
        /// Sets a wallpaper on client. Copies the wallpaper file from the share system wallpaper repository to the configuration path. 
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="cfgRoot">The configuration path.</param>
        /// <param name="wpFilename">The wallpaper filename.</param>
        /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
        public static bool SetWallpaper(string host, string cfgRoot, string wpFilename)
        {
            // success becomes true only when the try block completes; every early return below
            // yields false.
            bool success = false;
            string sharePath = ShareSettings.Instance.SharePath;
            string shareWpRepo = string.Empty;
            DirectoryInfo dirTmpConfigFiles = new DirectoryInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_FILES_DIR));
            FileInfo repoWpFile = null;

            try
            {
                // cfgRoot itself must already exist; only the config-files directory below it is
                // created on demand.
                if (!Directory.Exists(cfgRoot))
                {
                    ServerLog.LogError("({0}) Client configuration directory '{1}' does not exist.", host, cfgRoot);
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("Unable to access share path '{0}'.", sharePath);
                    return false;
                }

                // Share access follows the same impersonation rule as GetWallpaper: network logon
                // only for a remote UNC share path.
                using (WinImpersonation shareImpersonator = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
                    {
                        try { shareImpersonator.NetImpersonate(); }
                        catch (Exception e)
                        {
                            ServerLog.LogException(e, true);
                            return false;
                        }
                    }

                    shareWpRepo = PathExtensions.AppendPath(sharePath, WALLPAPERS_REPOSITORY);
                    if (!Directory.Exists(shareWpRepo))
                    {
                        Directory.CreateDirectory(shareWpRepo);
                    }
                    // wpFilename is resolved inside the repository; a missing repository file ends
                    // with false and nothing is copied.
                    repoWpFile = new FileInfo(PathExtensions.AppendPath(shareWpRepo, wpFilename));
                    if (!repoWpFile.Exists)
                    {
                        ServerLog.LogError("({0}) Wallpaper file '{1}' does not exist.", host, repoWpFile.FullName);
                        return false;
                    }
                    // create tmp dir
                    if (!dirTmpConfigFiles.Exists)
                    {
                        // Created here so the copies below have a target directory on a fresh
                        // configuration.
                        dirTmpConfigFiles.Create();
                    }

                    // The target is named after the repository file's Name, which has any
                    // directory part of wpFilename removed.
                    string wpConf = PathExtensions.AppendPath(dirTmpConfigFiles.FullName, repoWpFile.Name);
                    // Copies when the target is absent or AlwaysSendWallpaper is set; otherwise
                    // the method returns false even though the wallpaper is already in place.
                    if (!File.Exists(wpConf) || MgrSettings.Instance.AlwaysSendWallpaper)
                    {
                        try
                        {
                            // Overwrite is on so a forced resend replaces the existing copy.
                            File.Copy(repoWpFile.FullName, wpConf, true);
                        }
                        catch (IOException e)
                        {
                            ServerLog.LogException(e, true, "Error copying wallpaper file '{0}' to the configuration path '{1}'.", repoWpFile.FullName, dirTmpConfigFiles.FullName);
                            // A failed copy returns false; the second copy below is not attempted.
                            return false;
                        }
                    }
                    else
                    {
                        ServerLog.LogDebug(Level.Normal, "Wallpaper '{0}' already exists and will not be copied to the configuration path '{1}'.", repoWpFile.Name, dirTmpConfigFiles.FullName);
                        return false;
                    }

                    // Copies again to the path built from wpFilename as given; when wpFilename has
                    // no directory part this is the same file as wpConf.
                    File.Copy(repoWpFile.FullName, PathExtensions.AppendPath(dirTmpConfigFiles.FullName, wpFilename), true);
                }

                success = true;
            }
            catch (Exception e)
            {
                // Any other exception, including from directory creation, is logged with host and
                // path and gives false.
                ServerLog.LogException(e, true, "({0}, Config Path: {1})", host, cfgRoot);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Updates the wizard done.
        /// </summary>
        /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
        public static bool UpdateWizardDone(string cfgRoot)
        {
            try
            {
                // The presence of an empty wizard.done file in the config-files directory acts as
                // the marker; its contents are never written.
                FileInfo fiWizardDone = new FileInfo(PathExtensions.AppendPath(cfgRoot, NxcRemoting.TMP_CONFIG_FILES_DIR, "wizard.done"));
                if (!fiWizardDone.Exists)
                {
                    // CreateText creates a zero-length file and Close releases the handle at once;
                    // an existing marker is left as it is.
                    fiWizardDone.CreateText().Close();
                }
                return true;
            }
            catch { }
            // Any exception, such as a missing config-files directory, is swallowed without
            // logging and gives false.
            return false;
        }

        /// <summary>
        /// Packs the updated files in the tmp folder into a tar archive inside the client config folder and optionally deletes the source files.
        /// </summary>
        /// <param name="cfgRoot">The configuration root path.</param>
        /// <param name="deleteSourceFiles">Whether to delete the tmp folder and the uncompressed tar afterwards.</param>
        /// <returns><c>true</c> if successful, otherwise <c>false</c>.</returns>
        public static bool PackConfigFiles(string cfgRoot, bool deleteSourceFiles = false)
        {
            // Three paths under cfgRoot take part: the tmp tree, the working files.tar and the
            // files.tar.gz that is sent to the device.
            DirectoryInfo diTmp = new DirectoryInfo(PathExtensions.AppendPath(cfgRoot, "tmp"));
            SevenZip PackedTar7z = new SevenZip(PathExtensions.AppendPath(cfgRoot, "files.tar"));
            SevenZip PackedTarGz = new SevenZip(PathExtensions.AppendPath(cfgRoot, "files.tar.gz"));

            try
            {
                // Pack extracted/updated xmlconfig files up again
                if (diTmp.Exists)
                {
                    // Uncompress gzip
                    if (!PackedTar7z.File.Exists && PackedTarGz.File.Exists)
                    {
                        // When only the gzip exists it is extracted before the tar is updated;
                        // when files.tar already exists the gzip is left alone.
                        PackedTarGz.Extract();
                    }

                    // The Description file is deleted from the tmp tree before packing, so it is
                    // not added to the tar.
                    var descFile = System.IO.Path.Combine(diTmp.FullName, "config\\xmlconfig\\Description");
                    if (System.IO.File.Exists(descFile))
                    {
                        System.IO.File.Delete(descFile);
                    }

                    // The tmp tree is deleted only when AddOrUpdate reports success and
                    // deleteSourceFiles is set; on failure the files stay for another attempt.
                    if (PackedTar7z.AddOrUpdate(diTmp.FullName))
                    {
                        if (deleteSourceFiles)
                        {
                            diTmp.Delete(true);
                        }
                    }
                }

                // Compress tar7z to gzip
                PackedTar7z.File.Refresh();
                // The refresh above is needed because FileInfo caches Exists from its first read,
                // while the tar may have been created since. Even with no tmp tree, an existing
                // tar is gzipped again and true is returned; the gzip is given the tar's Name, not
                // its full path.
                if (PackedTar7z.File.Exists && PackedTarGz.AddOrUpdate(SevenZip.ArchiveType.GZIP, PackedTar7z.File.Name))
                {
                    if (deleteSourceFiles)
                    {
                        // The tar is removed only after the gzip was written, so a failed
                        // compression keeps it.
                        PackedTar7z.File.Delete();
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged, with cfgRoot as context, before returning
                // false.
                ServerLog.LogError("({0}) {1}", cfgRoot, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Removes the given files from the tmp folder and the archives and repacks the tmp folder into the tar archive inside the client config folder.
        /// </summary>
        /// <param name="cfgRoot">The configuration root path.</param>
        /// <param name="filesToRemove">The files to remove from the working archive.</param>
        /// <returns>Always <c>false</c>.</returns>
        public static bool UpdatePackConfigFiles(string cfgRoot, params string[] filesToRemove)
        {
            // Uses the same tmp tree, files.tar and files.tar.gz layout under cfgRoot as
            // PackConfigFiles.
            DirectoryInfo diTmp = new DirectoryInfo(PathExtensions.AppendPath(cfgRoot, "tmp"));
            SevenZip PackedTar7z = new SevenZip(PathExtensions.AppendPath(cfgRoot, "files.tar"));
            SevenZip PackedTarGz = new SevenZip(PathExtensions.AppendPath(cfgRoot, "files.tar.gz"));

            try
            {
                if (diTmp.Exists)
                {
                    // Remove files from source before repacking
                    if (filesToRemove != null && filesToRemove.Length > 0)
                    {
                        // Each name is taken relative to the tmp tree; names with no matching file
                        // are skipped.
                        foreach (string file in filesToRemove)
                        {
                            string filepath = PathExtensions.AppendPath(diTmp.FullName, file);
                            if (File.Exists(filepath))
                                File.Delete(filepath);
                        }
                    }

                    // The result of repacking is not checked; the archive step below runs
                    // regardless.
                    PackedTar7z.AddOrUpdate(diTmp.FullName);
                }

                // Names are removed from the tar even when no tmp tree exists, as long as the tar
                // is present.
                if (PackedTar7z.File.Exists)
                {
                    // Remove files from archive
                    PackedTar7z.Delete(filesToRemove);

                    if (PackedTarGz.File.Exists)
                    {
                        // Replace gzip
                        PackedTarGz.AddOrUpdate(SevenZip.ArchiveType.GZIP, PackedTar7z.File.Name);
                        // The gzip is rebuilt from the tar and then asked to delete the same
                        // names.
                        PackedTarGz.Delete(filesToRemove);
                    }
                }
            }
            catch (Exception e)
            {
                ServerLog.LogError("({0}) {1}", cfgRoot, e.Message);
            }
            // Success and failure end the same way here; only a caught exception leaves a trace,
            // in the log.
            return false;
        }

        /// <summary>
        /// Packs every immediate subdirectory of configDir into XMLCONFIG_TAR inside configDir and
        /// reports whether that tar exists afterwards; for example subdirectories "a" and "b" are
        /// passed as the names "a" and "b".
        /// </summary>
        public static bool PackXmlConfigFiles(string configDir, bool deleteSourceFiles = false)
        {
            DirectoryInfo diXmlCfg = new DirectoryInfo(configDir);
            SevenZip xmlcfgTar = new SevenZip(PathExtensions.AppendPath(configDir, XMLCONFIG_TAR));

            try
            {
                // Pack extracted/updated xmlconfig files up again
                if (diXmlCfg.Exists)
                {
                    // Add to or create tar with sub-directories 
                    xmlcfgTar.WorkingDirectory = configDir;
                    // Only the names are passed, relative to the WorkingDirectory set above.
                    string[] xmlcfgDirs = diXmlCfg.GetDirectories().Select(d => d.Name).ToArray();
                    // With no subdirectories the archive call is skipped; source directories are
                    // deleted only after a successful add and when deleteSourceFiles is set.
                    if (xmlcfgDirs.Length > 0 && xmlcfgTar.AddOrUpdate(xmlcfgDirs))
                    {
                        if (deleteSourceFiles)
                        {
                            foreach (string xmlcfgDir in xmlcfgDirs)
                                Directory.Delete(PathExtensions.AppendPath(configDir, xmlcfgDir), true);
                        }
                    }
                }

                // Sanity check
                xmlcfgTar.File.Refresh();
                // True whenever the tar exists, so an earlier tar with nothing new to add still
                // counts as success.
                if (xmlcfgTar.File.Exists)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // Logs only the message with configDir as context, then returns false.
                ServerLog.LogError("({0}) {1}", configDir, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Puts a config file to client as per the Agent put.cgi script.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <param name="filepath">The file path.</param>
        /// <returns><c>true</c> if succesful, otherwise <c>false</c>.</returns>
        private static bool _PutConfigFile(string host, string filepath)
        {
            // The result is ExecCgi's own result; server and path travel as separate query
            // arguments and the transfer itself happens on the device side.
            MgrSettings mgrSettings = MgrSettings.Instance;
            try
            {
                // The device is told to fetch the file from this server's IP address on the OBDEREN
                // HTTP port. Any exception gives false.
                return HttpAgent.ExecCgi(false, host, @"put.cgi",
                    string.Format("server={0}:{1}", mgrSettings.IpAddress, mgrSettings.ObderenHTTPPort)
                  , "path=" + filepath
                );
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Uploads localpath joined with filename to the device URL "upload/&lt;filename&gt;", e.g.
        /// "files.tar.gz" goes to "upload/files.tar.gz"; the last argument is the negation of
        /// usingWsRelay, so relay connections pass false.
        /// </summary>
        private static bool _PutConfigFile(string host, string localpath, string filename, bool usingWsRelay = false)
        {
            string url = "upload/" + filename;
            string file = PathExtensions.AppendPath(localpath, filename);
            return HttpAgent.UploadFile(host, url, file, !usingWsRelay);
        }
        private static bool _PutConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
        {
            // sessions.conf and files.tar.gz are always attempted; the other files only when they
            // exist locally.
            bool success = _PutConfigFile(host, cfgRoot, @"sessions.conf", usingWsRelay);
            // &= on bool does not short-circuit, so every upload still runs after one fails, and
            // the result is true only if all attempted uploads succeeded.
            success &= _PutConfigFile(host, cfgRoot, @"files.tar.gz", usingWsRelay);

            if (File.Exists(PathExtensions.AppendPath(cfgRoot, @"mozillaCfg.tar.gz")))
            {
                success &= _PutConfigFile(host, cfgRoot, @"mozillaCfg.tar.gz", usingWsRelay);
            }

            // Each name in CITRIX_FILES is sent only if that file exists under cfgRoot.
            foreach (var citrixFile in CITRIX_FILES)
            {
                if (File.Exists(PathExtensions.AppendPath(cfgRoot, citrixFile)))
                {
                    success &= _PutConfigFile(host, cfgRoot, citrixFile, usingWsRelay);
                }
            }

            return success;
        }

        //
        // For Jitsu v10 and later
        //
        private static bool _PutConfigFiles_v10(string host, string cfgRoot, bool usingWsRelay = false)
        {
            // The single & evaluates both uploads even when the first fails; both must succeed for
            // true.
            return _PutConfigFile(host, cfgRoot, REGISTRY_INI, usingWsRelay)
                & _PutConfigFile(host, cfgRoot, @"files.tar.gz", usingWsRelay);
        }

        /// <summary>
        /// For Jitsu v16 and later.
        /// </summary>
        private static bool _PutXmlConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
        {
            // Only the xmlconfig tar is sent, so it has to exist under cfgRoot, for example as
            // built by PackXmlConfigFiles.
            return _PutConfigFile(host, cfgRoot, XMLCONFIG_TAR, usingWsRelay);
        }

        private static bool _EnableFwHosting(string host, bool enable = true)
        {
            // An empty response body means false; only the text of the reply decides the result.
            string responseBody = string.Empty;
            try
            {
                // Devices that do not report set_fwhosting get no request and the method returns
                // false.
                if (SupportsMethod(host, MethodName.set_fwhosting))
                {
                    HttpAgent.GetCgiResponse(false, host, 10000, true, MethodName.set_fwhosting.Cgi(), out responseBody, "enabled=" + ConfigBool.ToLowerString(enable));
                    if (!responseBody.IsEmpty())
                    {
                        ServerLog.LogDebug("({0}) Response: \"{1}\"", host, responseBody);
                        // With enable true, the accepted replies are "<method name>: true" or
                        // "set_fwhosing: true", the value lowercased by ConfigBool; any other text
                        // is false.
                        return responseBody.Equals(string.Format("{0}: {1}", MethodName.set_fwhosting, ConfigBool.ToLowerString(enable)))
                            || responseBody.Equals("set_fwhosing: " + ConfigBool.ToLowerString(enable));
                    }
                }
            }
            catch { }

            // Exceptions are swallowed, so a timeout or refused connection also gives false.
            return false;
        }

        private static bool _UpgradeInProgress(string tcId, out bool gotResponse)
        {
            // gotResponse tells callers whether the device answered at all, separating "no answer"
            // from "answered, not in progress".
            gotResponse = false;
            // Matches "Upgrade in progress (" followed only by digits or spaces and ")", e.g.
            // "Upgrade in progress ( 42)" but not "(42%)". Without Multiline, ^ anchors to the
            // start and . stops at a newline, so the phrase must be on the first line of the body.
            var rxUpgradeInProgress = new Regex(@"^.*Upgrade in progress \([ 0-9]+\).*");
            string responseBody = string.Empty;

            // An unknown client id gives false with gotResponse still false.
            ThinClient tc = MgrThinClient.Instance.Get(tcId);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", tcId);
                return false;
            }

            // The address of the live agent connection is preferred; without one, a relay client
            // has no direct address and returns false, while others fall back to LastIP.
            string host = AgentConnections.GetIpString(tc.Id);
            if (string.IsNullOrWhiteSpace(host))
            {
                if (tc.UsingWsRelay)
                {
                    gotResponse = false;
                    return false;
                }
                else
                {
                    host = tc.LastIP;
                }
            }

            // The host is passed through OndemandPort with "lhttp" and must then parse as an
            // IPEndPoint, otherwise the method logs and returns false.
            host = OndemandPort(tc, host, "lhttp");
            System.Net.IPEndPoint tcEndpoint = host.ParseIPEndPoint();
            if (tcEndpoint == null)
            {
                ServerLog.LogError("URL Host '{0}' is invalid.", host);
                return false;
            }

            var requestUri = HttpAgent.BuildCgiUri(false, tcEndpoint, MethodName.upgrade_status.Cgi());
            try
            {
                // AppWeb is sending the blob, but after rebooting the client / installer won't pick up the firmware package, thus we need to wait
                using (HttpWebResponse webResponse = HttpAgent.GetWebResponse(requestUri))
                {
                    // A null response leaves gotResponse false; a non-OK status sets it true but
                    // still returns false.
                    if (webResponse != null)
                    {
                        gotResponse = true;
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader response = new StreamReader(webResponse.GetResponseStream()))
                            {
                                // Always trim lines because the '\n' at the end of each line
                                //   needs to be discarded if we monitor on the last line.
                                responseBody = response.ReadToEnd().Trim();
                                ServerLog.LogDebug("({0}, {1}) Response: \"{2}\"", tc.Id, host, responseBody);

                                // The body is trimmed before matching, so a trailing newline does
                                // not change the result.
                                bool inProgress = rxUpgradeInProgress.IsMatch(responseBody);

                                ServerLog.LogDebug(Level.Normal, "Upgrade is {0}in progress.", inProgress ? string.Empty : "not ");
                                return inProgress;
                            }
                        }
                    }
                }
            }
            catch (WebException e) { ServerLog.LogError("URL: {0} (Error: {1})", requestUri, e.Message); }
            catch (Exception e) { ServerLog.LogError("URL: {0} (Error: {1})", requestUri, e.Message); }
            // Reached on a non-OK status, a null response or a logged exception.
            return false;
        }

        private static bool _UpgradePending(string tcId, out bool gotResponse)
        {
            gotResponse = false;

            // The client lookup, address fallback and endpoint parsing follow _UpgradeInProgress
            // before delegating to the endpoint overload.
            ThinClient tc = MgrThinClient.Instance.Get(tcId);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", tcId);
                return false;
            }

            string host = AgentConnections.GetIpString(tc.Id);
            if (string.IsNullOrWhiteSpace(host))
            {
                if (tc.UsingWsRelay)
                {
                    gotResponse = false;
                    return false;
                }
                else
                {
                    host = tc.LastIP;
                }
            }

            host = OndemandPort(tc, host, "lhttp");
            System.Net.IPEndPoint tcEndpoint = host.ParseIPEndPoint();
            if (tcEndpoint == null)
            {
                ServerLog.LogError("URL Host '{0}' is invalid.", host);
                return false;
            }
            // gotResponse from the overload is passed straight through.
            return _UpgradePending(tc.Id, tcEndpoint, out gotResponse);
        }

        /// <summary>
        /// Queries upgrade_status at the given endpoint and reports whether the reply mentions a
        /// pending upgrade.
        /// </summary>
        private static bool _UpgradePending(string tcId, IPEndPoint endPoint, out bool gotResponse)
        {
            gotResponse = false;
            string responseBody = string.Empty;
            var requestUri = HttpAgent.BuildCgiUri(false, endPoint, MethodName.upgrade_status.Cgi());
            try
            {
                // AppWeb is sending the blob, but after rebooting the client / installer won't pick up the firmware package, thus we need to wait
                using (HttpWebResponse webResponse = HttpAgent.GetWebResponse(requestUri))
                {
                    if (webResponse != null)
                    {
                        gotResponse = true;
                        if (webResponse.StatusCode == HttpStatusCode.OK)
                        {
                            using (StreamReader response = new StreamReader(webResponse.GetResponseStream()))
                            {
                                // Always trim lines because the '\n' at the end of each line
                                //   needs to be discarded if we monitor on the last line.
                                responseBody = response.ReadToEnd().Trim();
                                ServerLog.LogDebug("({0}, {1}) Response: \"{2}\"", tcId, endPoint, responseBody);

                                // Matching ignores case, so "state: pending" and "PENDING" both
                                // give true.
                                bool pending = responseBody.Contains("PENDING", StringComparison.OrdinalIgnoreCase);

                                ServerLog.LogDebug(Level.Normal, "Upgrade is {0}pending.", pending ? string.Empty : "not ");
                                return pending;
                            }
                        }
                    }
                }
            }
            catch (WebException e) { ServerLog.LogError("URL: {0} (Error: {1})", requestUri, e.Message); }
            catch (Exception e) { ServerLog.LogError("URL: {0} (Error: {1})", requestUri, e.Message); }
            // False after a non-OK status, a null response or a logged exception; gotResponse is
            // true only if a response object arrived.
            return false;
        }

        /// <summary>
        /// Asks the device at host to fetch firmware from server:port/path through its upgrade CGI
        /// and follows the log the device streams back until a success or error code appears.
        /// </summary>
        private static bool _Upgrade(string host, string server, int port, string path, int timeout, bool doFactory = false)
        {
            bool success = false;
            string responseMsg = string.Empty;

            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(
                string.Format("http://{1}/cgi-bin/{0}?host={2}&port={3}&path={4}{5}",
                    MethodName.upgrade.Cgi(), host, server, port, path,
                    (doFactory ? "&dofactory=true" : string.Empty))
            );

            // A null Proxy makes the request go directly to the device instead of through the
            // system proxy.
            if (MgrSettings.Instance.BypassProxy)
                request.Proxy = null;

            // Warnings are collected so they can be summarised once the upgrade finishes.
            List<string> warnings = new List<string>();

            try
            {
                // Set the timeout for the HTTP request
                request.Timeout = request.ReadWriteTimeout = timeout > 0 ? timeout : MgrSettings.Instance.FwUpdateTimeout;
                // A zero or negative timeout falls back to FwUpdateTimeout; the same milliseconds
                // value is used for the response wait and for stream reads.
                ServerLog.LogDebug("URI: {0}, Timeout: {1}, ReadWriteTimeout: {2}", request.RequestUri, request.Timeout, request.ReadWriteTimeout);

                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    if (httpResponse != null)
                    {
                        using (StreamReader response = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            // The body is read line by line as the device streams it, so progress
                            // is logged while the upgrade runs.
                            while (!response.EndOfStream)
                            {
                                string line = response.ReadLine();
                                // Lines that match rxUpgLogEntry carry a numeric code and a
                                // message; lines that do not match are only logged at debug level
                                // below.
                                Match m = rxUpgLogEntry.Match(line);
                                if (m.Success)
                                {
                                    // A code that is not a valid integer makes int.Parse throw,
                                    // which the general catch logs and rethrows.
                                    int code = int.Parse(m.Groups["code"].Value.Trim());
                                    responseMsg = m.Groups["msg"].Value;
                                    switch (code)
                                    {
                                        case 4: // Debug
                                            ServerLog.LogDebug("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, responseMsg);
                                            // continue goes to the next line, so matched entries
                                            // are not logged a second time at the end of the loop.
                                            continue;
                                        case 3: // Message
                                            ServerLog.LogMessage("({0}) {1}", host, responseMsg);

                                            // This message starts a fresh _Upgrade call with the
                                            // same arguments and returns its result; the current
                                            // response is disposed when that call returns, and
                                            // each such message adds another call level.
                                            if (responseMsg.Contains("DFW upgrade setup complete.", StringComparison.OrdinalIgnoreCase))
                                                return _Upgrade(host, server, port, path, timeout, doFactory);

                                            continue;
                                        case 2: // Warning
                                            ServerLog.LogWarning("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, responseMsg);
                                            warnings.Add(responseMsg);
                                            continue;
                                        case 1: // Error
                                            ServerLog.LogError("({0}) [Host: {1}:{2}/{3}] {4}", host, server, port, path, responseMsg);
                                            // An error code ends the upgrade by throwing, so the
                                            // warning summary below is not logged.
                                            throw new FirmwareUpdateException(code, responseMsg);
                                        case 0: // Success
                                            success = true;
                                            ServerLog.LogMessage("({0}) {1}", host, responseMsg);
                                            // DiscoveryTimeout is in milliseconds and integer
                                            // division turns it into seconds, e.g. 30000 becomes
                                            // 30 and 1500 becomes 1.
                                            MgrDiscovery.WaitForOffline(host, MgrSettings.Instance.DiscoveryTimeout / 1000); // convert msec to sec
                                            // This break leaves the switch and the break after it
                                            // leaves the read loop, so nothing after the success
                                            // line is read.
                                            break;
                                        default:
                                            // Unknown codes are skipped without logging.
                                            continue;
                                    }
                                    break;
                                }
                                // Reached only for lines that do not match the log-entry pattern.
                                ServerLog.LogDebug("({0}) {1}", host, line);
                            }
                        }
                    }
                }
            }
            catch (FirmwareUpdateException e) { throw e; } // rethrow it
            catch (Exception e)
            {
                // Other exceptions are logged and rethrown, so callers see failures as exceptions
                // rather than a false result.
                ServerLog.LogException(e, true, "({0})", host);
                throw e;
            }

            // The summary is logged only when the loop ended without an exception.
            if (warnings.Count > 0)
            {
                ServerLog.LogWarning("({0}) Upgrade finished with {1} warnings.", host, warnings.Count);
                foreach (string warning in warnings)
                {
                    ServerLog.LogWarning("({0}) {1}", host, warning);
                }
            }
            // False when the stream ended without a success code.
            return success;
        }
    }
}
