/*
 * Classifies device model strings as Linux or Windows CE. A single lazily created instance reads
 * one list per platform from config files in a data folder beside the executing assembly. Each
 * check first looks for an exact match in its list, then falls back to fixed name prefixes.
 * DownloadPlatformData refreshes those files from a configured URL, but lists already loaded are
 * not reread.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Brimelio.Manager.Settings;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.TC
{
    public class CMPlatform
    {
        /// <summary>
        /// These prefixes are checked only after the exact list fails. StartsWith is
        /// case-sensitive, so "TBT200" counts as Linux but "tbt200" does not.
        /// </summary>
        static string[] LINUX_PREFIXES = {"OBDEREN", "TBT"};
        static string[] WCE_PREFIXES = {"WTC"};

        static CMPlatform    _instance = null;
        const   string      LINUX_DATA_FILE = "linux.cfg";
        const   string      WCE_DATA_FILE = "wce.cfg";

        List<string>        _wceList;
        List<string>        _linuxList;

        /// <summary>
        /// The first access runs the constructor, which loads both lists once.
        /// </summary>
        public  static  CMPlatform      Instance                { get { if (_instance == null) _instance = new CMPlatform(); return _instance; } }

        private CMPlatform()
        {
            string  dd = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\data\";

            _linuxList = Load(dd + LINUX_DATA_FILE);
            _wceList = Load(dd + WCE_DATA_FILE);
        }
        
        /// <summary>
        /// Returns true when an existing copy is kept or a new one is written. Returns false on a
        /// non-OK status, an empty body, or any exception, which is logged.
        /// </summary>
        private static bool DownloadDataFile(string url, string localPath, bool overwrite)
        {
            string   contents = null;
            FileInfo fi = new FileInfo(localPath);
            try
            {
                var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(url));
                req.Timeout = 5000;
                
                // Get the associated response for the above request URL.
                using (System.Net.HttpWebResponse httpRes = (System.Net.HttpWebResponse)req.GetResponse())
                {
                    if ((httpRes != null) && (httpRes.StatusCode == System.Net.HttpStatusCode.OK))
                    {
                        if (fi.Exists)
                        {
                            // The local file is replaced only when overwrite is set and the
                            // server's Last-Modified is newer than the file's creation time.
                            // Otherwise the existing copy is reported as success.
                            if ((overwrite) && (fi.CreationTime < httpRes.LastModified))
                                fi.Delete();
                            else
                                return true;
                        }
                        using (StreamReader streamRx = new StreamReader(httpRes.GetResponseStream()))
                        {
                            contents = streamRx.ReadToEnd();
                        }
                    }
                }

                // A whitespace-only body is never written, so a file deleted above stays missing
                // and the method returns false.
                if (!String.IsNullOrWhiteSpace(contents))
                {
                    // The file was just deleted or never existed, so OpenWrite starts from an
                    // empty file.
                    using (StreamWriter dataFile = new StreamWriter(fi.OpenWrite()))
                    {
                        dataFile.Write(contents);
                        dataFile.Flush();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
            }

            return false;
        }

        private static void DownloadPlatformData()
        {
            string  cloudURL = MgrSettings.Instance.PlatformDataURL;

            string  dd = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\data\";

            DownloadDataFile(Path.Combine(cloudURL, LINUX_DATA_FILE), Path.Combine(dd, LINUX_DATA_FILE), true);
            DownloadDataFile(Path.Combine(cloudURL, WCE_DATA_FILE), Path.Combine(dd, WCE_DATA_FILE), true);
        }

        /// <summary>
        /// The model must not be null, because Trim would throw. It is trimmed to match the entries
        /// Load trimmed.
        /// </summary>
        public bool IsLinux(string model)
        {
            var m = model.Trim();

            if (_linuxList.Contains(m))
                return true;

            for (int i = 0; i < LINUX_PREFIXES.Length; i++)
            {
                if (m.StartsWith(LINUX_PREFIXES[i]))
                    return true;
            }
            return false;
        }

        public bool IsWinCE(string model)
        {
            var m = model.Trim();

            if (_wceList.Contains(m))
                return true;

            for (int i = 0; i < WCE_PREFIXES.Length; i++)
            {
                if (m.StartsWith(WCE_PREFIXES[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each line becomes one trimmed entry, and blank lines become empty strings. A missing or
        /// unreadable file is logged and yields an empty list, so checks then depend only on the
        /// prefixes.
        /// </summary>
        List<string>        Load(string path)
        {
            List<string> items = new List<string>();
            try
            {
                Stream 	file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader 	sr = new StreamReader(file, true);
                string l;

                while ((l = sr.ReadLine()) != null)
                    items.Add(l.Trim());

                sr.Close();
            }
            catch (Exception E)
            {
                ServerLog.LogException(E, false);
            }
            return items;
        }
    }
}
