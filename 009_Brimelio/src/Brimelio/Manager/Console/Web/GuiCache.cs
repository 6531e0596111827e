/*
 * Serves files for versioned GUI bundles from a local gui_cache folder, falling back to an HTTPS
 * repository and then to older cached versions. The root directory, base URI, credentials and
 * WebClient are static, so the first GuiCache constructed fixes them for every instance and later
 * constructor arguments are ignored. Read resolves the cache path and returns the local copy if
 * there is one. Otherwise, under the shared opLock, it downloads and stores the file, or picks the
 * highest local version holding the same filename. Read sets LocalPath and RemotePath before
 * calling ReadFromCache and GetRemoteFile, which read those properties instead of taking
 * arguments; failures end as a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Web.Toolkit;
using Brimelio.Manager.Logging;


namespace Brimelio.Manager.Console.Web
{

    public class GuiCache
    {

        private const string kCacheFolder = "gui_cache";

        public string LocalPath { get; private set; } = "";

        public string RemotePath { get; private set; } = "";

        /// <summary>
        /// Static, so downloads and cache writes from all instances happen one at a time; it also
        /// guards the one-time static setup in the constructor.
        /// </summary>
        private static readonly object opLock = new object();  //lock for long operations (FileOps & HTTP requests)

        public GuiCache(string wcRootPath, string repoHost, int repoPort, string repoUser, string repoPassword)
        {
            lock(opLock)
            {
                // The flag is tested inside the lock, so two threads constructing at once cannot
                // both initialize the statics.
                if (!GuiCache.initialized)
                {
                    GuiCache.rootDir = wcRootPath;
                    GuiCache.baseUri = new UriBuilder("https", repoHost, repoPort).Uri;
                    // Credentials are attached only when both user and password are non-empty;
                    // otherwise requests are sent without them.
                    if (!string.IsNullOrEmpty(repoUser) && !string.IsNullOrEmpty(repoPassword))
                    {
                        GuiCache.httpc.Credentials = new NetworkCredential(repoUser, repoPassword);
                    }
                    // ServicePointManager settings are process-wide, so these affect every HTTP
                    // request in the process, not only this cache.
                    ServicePointManager.Expect100Continue = true;
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    GuiCache.initialized = true;
                }
            } //unlock
        }

        private string GetVersionDirPath(string version)
        {
            return Path.Combine(rootDir, kCacheFolder, version);
        }

        /// <summary>
        /// Maps a version and a slash-separated filename to a path under rootDir/gui_cache/version,
        /// and throws UnauthorizedAccessException when the normalized result leaves the cache
        /// folder; for example a filename of ../../x climbs above gui_cache and is rejected.
        /// </summary>
        private string GetFullLocalPath(string version, string filename)
        {
            string localPath = Path.Combine(rootDir, kCacheFolder, version, filename.Replace('/', '\\')); //windows-safe path
            // The trailing separator makes the prefix test match whole folder names, so a path in
            // a sibling such as gui_cache2 is not taken as inside gui_cache.
            string cacheDir = Path.GetFullPath(Path.Combine(rootDir, kCacheFolder)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(localPath).StartsWith(cacheDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path '" + version + "/" + filename + "' is outside the cache folder");
            }
            return localPath;
        }

        private string GetFullUrl(string version, string filename)
        {
            UriBuilder fileUri = new UriBuilder(GuiCache.baseUri) {Path = version + "/" + filename };
            return fileUri.ToString();
        }

        /// <summary>
        /// Returns the file bytes or null: a path outside the cache, a failed download with no
        /// cached fallback, or any other exception is logged and yields null.
        /// </summary>
        public byte[] Read(string version, string filename)
        {
            byte[] fileData = null;
            try
            {
                //Step 1. Check if a local copy exists
                this.LocalPath = this.GetFullLocalPath(version, filename);
                FileInfo fi = new FileInfo(this.LocalPath);

                if (fi.Exists)
                {
                    //File exists in Cache, return its contents
                    fileData = this.ReadFromCache();
                }
                else
                {
                    lock(opLock)
                    {
                        //check again (may have been downloaded while awaiting lock grant)
                        if (fi.Exists)
                        {
                            //File exists in Cache, return its contents
                            fileData = this.ReadFromCache();
                        }
                        else
                        {
                            //Step 2. Format URL and try to download from remote repo
                            this.RemotePath = this.GetFullUrl(version, filename);
                            // GetRemoteFile returns null instead of throwing, so a missing or
                            // unreachable remote file drops into the local-version fallback below.
                            fileData = this.GetRemoteFile();
                            if (fileData != null)
                            {
                                //success
                                Directory.CreateDirectory(fi.Directory.FullName);
                                // Stores the download in the requested version's folder, so later
                                // Reads of this file are served from disk.
                                File.WriteAllBytes(this.LocalPath, fileData);
                            }
                            else
                            {
                                //Step 3 (failsafe). If remote does not contain file, search under locally for another version containing required file
                                string lastMatch = this.SearchFile(filename);
                                // The fallback copies nothing into the requested version folder;
                                // LocalPath is repointed at the older version's file, so callers
                                // reading LocalPath see where the data came from.
                                if (lastMatch != null)
                                {
                                    this.LocalPath = lastMatch;
                                    fileData = this.ReadFromCache();
                                }
                            }
                        }
                    } //unlock
                }
            }
            catch(Exception ex)
            {
                Log.LogError("CacheFile: Read failed - " + ex.Message);
            }
            return fileData;
        }

        /// <summary>
        /// Reads whatever file LocalPath names at the moment; a read error is logged and gives
        /// null.
        /// </summary>
        private byte[] ReadFromCache()
        {
            byte[] fileData = null;
            try
            {
                fileData = File.ReadAllBytes(this.LocalPath);
            }
            catch(Exception ex)
            {
                Log.LogError("ReadFromCache: reading failed - " + ex.Message);
            }
            return fileData;
        }

        /// <summary>
        /// Downloads RemotePath with the shared WebClient; Read calls this only inside opLock, so
        /// the client handles one request at a time. HTTP errors, a missing file included, are
        /// logged and return null.
        /// </summary>
        private byte[] GetRemoteFile()
        {
            byte[] fileData = null;
            try
            {
                //Try to download the file data directly
                fileData = GuiCache.httpc.DownloadData(this.RemotePath);
            }
            catch(Exception ex)
            {
                Log.LogException(ex, true, "(Failed to download '" + this.RemotePath + "')");
            }
            return fileData;
        }

        private List<Version> EnumLocalVersions()
        {
            var vlist = new List<Version>();

            //Get all directories under /gui_cache
            List<string> rootSubdirs = CustomSearcher.GetDirectories(GuiCache.rootDir + "/" + GuiCache.kCacheFolder);
            foreach (string subdir in rootSubdirs)
            {
                //Extract directory name (version) and add to version list
                try
                {
                    string vString = subdir.Substring(subdir.LastIndexOf('\\') + 1); //Base directory name e.g /gui_cache/5.4.0.2 -> 5.4.0.2
                    Version v = new Version(vString);
                    vlist.Add(v);
                }
                catch(Exception ex)
                {
                    Log.LogError("EnumLocalVersions: " + ex.Message);
                }
            }

            return vlist;
        }

        private string SearchFile(string filename)
        {
            string lastMatch = null;
            Version lastMatchVersion = null;

            var vlist = this.EnumLocalVersions();

            foreach(var v in vlist)
            {
                string pathMatch = this.GetFullLocalPath(v.ToString(), filename);
                FileInfo fi2 = new FileInfo(pathMatch);
                if (fi2.Exists)
                {
                    if ((lastMatch == null) || (lastMatchVersion.CompareTo(v) < 0))
                    {
                        lastMatch = pathMatch;
                        lastMatchVersion = v;
                    }
                }
                else
                {
                    continue;
                }
            }

            return lastMatch; //null on no match
        }

        /// <summary>
        /// Process-wide state, written once by the first constructor under opLock and read by every
        /// instance afterwards.
        /// </summary>
        static private bool initialized = false;
        static private string rootDir = "";
        static private Uri baseUri = null;
        static private WebClient httpc = new System.Net.WebClient();

    }
}
