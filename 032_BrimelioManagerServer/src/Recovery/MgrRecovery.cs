/*
 * Keeps a table of recovery clients keyed by MAC address, probes them over HTTPS CGI scripts,
 * launches image backup, restore, clone and deploy jobs on them, and keeps each client's PXE
 * setting in step across the table, DAORecovery and the BralaZo MAC filter. Start loads the table
 * from DAORecovery and starts two timers: one refreshes every client marked alive, the other
 * re-polls only busy clients every 1.5 s. The _run flag gates both timer loops and
 * RefreshClientList. Registration, job launches and PXE changes all rewrite entries in the shared
 * static dictionary. Most of them call NotifyUpdate so readers of UpdateCount can see that
 * something changed.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;

using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Server.Http;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.BootServer;


namespace Brimelio.Manager.Server.Recovery
{
    /// <summary>
    /// Single shared instance reached through Instance; the constructor is private, and nothing
    /// polls until Start is called.
    /// </summary>
    public class MgrRecovery
    {
        /// <summary>
        /// The interval is read from MgrSettings once, when the instance is built. Each tick
        /// refreshes every client marked alive.
        /// </summary>
        private System.Timers.Timer _refreshTimer = new System.Timers.Timer(MgrSettings.Instance.DiscoveryInterval);
        /// <summary>
        /// Fires every 1.5 s and polls only clients currently marked busy, so job progress shows up
        /// faster than the discovery refresh.
        /// </summary>
        private System.Timers.Timer _monitorTimer = new System.Timers.Timer(MONITOR_INTERVAL);

        /// <summary>
        /// Static table keyed by MAC. OrdinalIgnoreCase makes "AA-BB" and "aa-bb" the same key, and
        /// most callers also pass keys through NetUtils.CleanUpMAC first.
        /// </summary>
        private static ConcurrentDictionary<string, RecoveryClient> _rcvClients
            = new ConcurrentDictionary<string, RecoveryClient>(StringComparer.OrdinalIgnoreCase);

        private static List<string> _monitorList = new List<string>();

        /// <summary>
        /// Also used as the sleep between status polls after a firmware install is started.
        /// </summary>
        private const int MONITOR_INTERVAL = 1500;
        /// <summary>
        /// When a client's query contains this marker, DoRecovery sends no backup request and only
        /// reboots the client if the query also has "reboot=1".
        /// </summary>
        private const string FORGO_BACKUP = "forgo_backup";
        /// <summary>
        /// DoRecovery cuts the request URL at this marker before logging it, so the password that
        /// follows is not written to the log.
        /// </summary>
        private const string PASS_PARAM = "&pass=";
        /// <summary>
        /// EnablePXE keeps polling get_lanboot.cgi once per second for as long as the reply
        /// contains this text.
        /// </summary>
        private const string BIOS_CHANGE_PENDING = "Bios Change Pending";

        /// <summary>
        /// Change counter. NotifyUpdate increments it and UpdateCount reads it, both through
        /// Interlocked.
        /// </summary>
        private long _udateCount = 0;
        /// <summary>
        /// Set to true only at the end of Start and cleared at the start of Stop. The timer loops
        /// check it before each client so a stop ends them early.
        /// </summary>
        private bool _run = false;

        private static MgrRecovery _instance = null;
        /// <summary>
        /// Captured once, when the singleton is built. Later changes to the share's accessibility
        /// are not reflected here.
        /// </summary>
        private bool _canRecover = ShareSettings.Instance.ShareAccessible;

        /// <summary>
        /// Lazily creates the instance on first access, which also attaches the timer handlers
        /// without starting the timers.
        /// </summary>
        public static MgrRecovery Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MgrRecovery();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Readers compare successive values to notice that the client table or a job changed.
        /// </summary>
        public int UpdateCount => (int)Interlocked.Read(ref _udateCount);

        public bool CanRecover => _canRecover;

        private int Count => _rcvClients.Count;

        /// <summary>
        /// Only wires the Elapsed handlers; Start is what actually starts the timers.
        /// </summary>
        private MgrRecovery()
        {
            _refreshTimer.Elapsed += RefreshTimer_Elapsed;
            _monitorTimer.Elapsed += MonitorTimer_Elapsed;
        }

        /// <summary>
        /// Returns an empty list when the manager is not running or the loop throws. Otherwise it
        /// returns every client, including those skipped because they were not marked alive. A
        /// client that has gone dead is never probed again here; it comes back only through
        /// RegisterRecoveryClient.
        /// </summary>
        public List<RecoveryClient> RefreshClientList()
        {
            if (_run)
            {
                try
                {
                    ServerLog.LogDebug(Level.high, "Refreshing recovery clients...");

                    // ToList takes a snapshot, so clients added or removed during the slow network
                    // calls do not disturb the loop.
                    foreach (RecoveryClient client in _rcvClients.Values.Where(c => c.Alive && !c.IP.IsEmpty()).ToList())
                    {
                        if (!_run)
                            break;

                        // The assignment stores the probe result on the client before branching. A
                        // client that fails ping or the TCP connect is marked dead and drops out
                        // of later refreshes and the monitor.
                        if (client.Alive = IsAlive(client))
                        {
                            try
                            {
                                // isbusy.cgi is queried first because the next two steps depend on
                                // it. While busy, task and status change only on a non-empty
                                // successful reply. While idle, they are overwritten with whatever
                                // the call left in response, which clears a finished job's text.
                                string response = "";

                                //cgi-bin/isbusy.cgi
                                client.IsBusy = HttpAgent.GetCgiResponse(client.IP, "isbusy.cgi", out response)
                                             && BooleanExtension.IsTrue(response.Trim());

                                //cgi-bin/gettask.cgi
                                if ((HttpAgent.GetCgiResponse(client.IP, "gettask.cgi", out response)
                                    && !response.IsEmpty()) || !client.IsBusy)
                                {
                                    client.Task = response.Trim();
                                }

                                //cgi-bin/getstatus.cgi
                                if ((HttpAgent.GetCgiResponse(client.IP, "getstatus.cgi", out response)
                                    && !response.IsEmpty()) || !client.IsBusy)
                                {
                                    client.Status = response.Trim();
                                }

                                if (HttpAgent.GetCgiResponse(client.IP, "getlog.cgi", out response) && !response.IsEmpty())
                                {
                                    // Converts LF line ends in the client log to CRLF.
                                    client.Report = response.Replace("\n", "\r\n");
                                }
                            }
                            catch (WebException ex)
                            {
                                // A failed refresh puts the error into Status but leaves Alive as
                                // the probe set it. The monitor timer instead also marks the
                                // client dead and idle.
                                ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex.Message);
                                client.Status = string.Format("Refresh statusfailed. ({0})", ex.Message);
                            }
                            catch (Exception ex)
                            {
                                ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex);
                                client.Status = string.Format("Refresh statusfailed. ({0})", ex.Message);
                            }
                        }

                        // Stores the client back under its own MAC.
                        _rcvClients[client.MAC] = client;
                    }

                    ServerLog.LogDebug(Level.high, "Refreshing recovery clients... complete");

                    return _rcvClients.Values.ToList();
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true);
                }
            }

            return new List<RecoveryClient>();
        }

        /// <summary>
        /// Probes one client whatever the _run state or its current Alive flag. The lookup uses the
        /// raw MAC, relying only on the dictionary's case-insensitive comparer. Returns null for an
        /// empty or unknown MAC, or when the lookup throws. Unlike RefreshClientList, it does not
        /// store the client back into the table.
        /// </summary>
        public RecoveryClient RefreshClient(string mac)
        {
            try
            {
                if (!mac.IsEmpty() && _rcvClients.TryGetValue(mac, out RecoveryClient client))
                {
                    if (client.Alive = IsAlive(client))
                    {
                        try
                        {
                            string response = "";

                            //cgi-bin/isbusy.cgi
                            client.IsBusy = HttpAgent.GetCgiResponse(client.IP, "isbusy.cgi", out response)
                                         && BooleanExtension.IsTrue(response.Trim());

                            //cgi-bin/gettask.cgi
                            if ((HttpAgent.GetCgiResponse(client.IP, "gettask.cgi", out response)
                                && !response.IsEmpty()) || !client.IsBusy)
                            {
                                client.Task = response.Trim();
                            }

                            //cgi-bin/getstatus.cgi
                            if ((HttpAgent.GetCgiResponse(client.IP, "getstatus.cgi", out response)
                                && !response.IsEmpty()) || !client.IsBusy)
                            {
                                client.Status = response.Trim();
                            }

                            //cgi-bin/getlog.cgi
                            if (HttpAgent.GetCgiResponse(client.IP, "getlog.cgi", out response) && !response.IsEmpty())
                            {
                                client.Report = response.Replace("\n", "\r\n");
                            }
                        }
                        catch (WebException ex)
                        {
                            ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex.Message);
                            client.Status = string.Format("Refresh statusfailed. ({0})", ex.Message);
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex);
                            client.Status = string.Format("Refresh statusfailed. ({0})", ex.Message);
                        }
                    }

                    return client;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return null;
        }

        /// <summary>
        /// Runs on a thread-pool thread at each discovery interval. RefreshClientList does nothing
        /// useful while _run is false.
        /// </summary>
        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RefreshClientList();
        }

        /// <summary>
        /// Polls only clients that are alive, have an IP and are busy. Once isbusy.cgi answers
        /// false, the client drops out on the next tick. Any exception marks the client dead and
        /// idle, which removes it from both timer loops until it registers again.
        /// </summary>
        private void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!_run)
                return;

            try
            {
                // The snapshot via ToList keeps the dictionary free for other threads. Distinct
                // drops repeated entries using RecoveryClient's equality.
                foreach (RecoveryClient client
                            in _rcvClients.Values.Where(c => c.Alive && !c.IP.IsEmpty()
                                                          && c.IsBusy).Distinct().ToList())
                {
                    if (!_run)
                        break;

                    try
                    {
                        string response = "";

                        //cgi-bin/isbusy.cgi
                        client.IsBusy = HttpAgent.GetCgiResponse(client.IP, "isbusy.cgi", out response)
                                     && BooleanExtension.IsTrue(response.Trim());

                        //cgi-bin/gettask.cgi
                        if ((HttpAgent.GetCgiResponse(client.IP, "gettask.cgi", out response)
                            && !response.IsEmpty()) || !client.IsBusy)
                        {
                            client.Task = response.Trim();
                        }

                        //cgi-bin/getstatus.cgi
                        if ((HttpAgent.GetCgiResponse(client.IP, "getstatus.cgi", out response)
                            && !response.IsEmpty()) || !client.IsBusy)
                        {
                            client.Status = response.Trim();
                        }

                        if (HttpAgent.GetCgiResponse(client.IP, "getlog.cgi", out response) && !response.IsEmpty())
                        {
                            client.Report = response.Replace("\n", "\r\n");
                        }
                    }
                    catch (WebException ex)
                    {
                        ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex.Message);
                        client.Alive = false;
                        client.IsBusy = false;
                        client.Status = string.Format("Get status failed. ({0})", ex.Message);
                    }
                    catch (Exception ex)
                    {
                        ServerLog.LogError("({0}, {1}) {2}", client.MAC, client.IP, ex);
                        client.Alive = false;
                        client.IsBusy = false;
                        client.Status = string.Format("Get status failed. ({0})", ex.Message);
                    }

                    _rcvClients[client.MAC] = client;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }
        
        /// <summary>
        /// Parses the uptime.cgi reply as a float. Returns -1 when the call fails, the reply is
        /// empty or parsing throws.
        /// </summary>
        public float GetUptime(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/uptime.cgi
                if (HttpAgent.GetCgiResponse(host, "uptime.cgi", out response) && !response.IsEmpty())
                {
                    return float.Parse(response);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return -1.0f;
        }

        /// <summary>
        /// Returns the trimmed reply whenever the call reports success, even if it is empty, and ""
        /// on failure. Only WebException is caught here; other exceptions reach the caller, such as
        /// RegisterRecoveryClient's catch.
        /// </summary>
        public string GetMAC(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/getmac.cgi
                if (HttpAgent.GetCgiResponse(host, "getmac.cgi", out response))
                {
                    return response.Trim();
                }
            }
            catch (WebException ex)
            {
                ServerLog.LogException(ex, true);
            }

            return "";
        }

        /// <summary>
        /// Same pattern as GetMAC, using getversion.cgi.
        /// </summary>
        public string GetVersion(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/getversion.cgi
                if (HttpAgent.GetCgiResponse(host, "getversion.cgi", out response))
                {
                    return response.Trim();
                }
            }
            catch (WebException ex)
            {
                ServerLog.LogException(ex, true);
            }

            return "";
        }

        /// <summary>
        /// Converts hdcap.cgi's reply by suffix and returns -1 on failure or an empty reply.
        /// Example: "500MB" gives 500 * 2048 = 1,024,000. A reply with no suffix, such as "1234.9",
        /// is parsed and truncated to 1234.
        /// </summary>
        public long GetHDCapacity(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/hdcap.cgi
                if (HttpAgent.GetCgiResponse(host, "hdcap.cgi", out response) && !response.IsEmpty())
                {
                    // "MB" is tested before "GB". Replace removes every occurrence of the suffix
                    // before parsing.
                    if (response.EndsWith("MB"))
                    {
                        response = response.Replace("MB", "");

                        return (long)(decimal.Parse(response) * 2048);
                    }
                    else if (response.EndsWith("GB"))
                    {
                        response = response.Replace("GB", "");

                        // Converts to MB and truncates before the final scaling. E.g. "1.5GB"
                        // gives (long)(1.5 * 1024) = 1536, then 1536 * 2048 = 3,145,728.
                        return (long)(decimal.Parse(response) * 1024) * 2048;
                    }
                    else
                    {
                        return (long)decimal.Parse(response);
                    }
                }
            }
            catch (WebException ex)
            {
                ServerLog.LogException(ex, true);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return -1;
        }
        /// <summary>
        /// Returns the raw, untrimmed model string, or "unknown" when the call fails or the reply
        /// is empty. Only WebException is caught.
        /// </summary>
        public string GetHDModel(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/hdmodel.cgi
                if (HttpAgent.GetCgiResponse(host, "hdmodel.cgi", out response) && !response.IsEmpty())
                {
                  return response;
                }
            }
            catch (WebException ex)
            {
                ServerLog.LogException(ex, true);
            }
           return "unknown";
        }

        /// <summary>
        /// Returns the raw reply, or "" on failure. An empty result ends EnablePXE's wait loop
        /// because it cannot contain the pending text.
        /// </summary>
        public string GetLanBootStatus(string host)
        {
            try
            {
                string response = "";

                //cgi-bin/get_lanboot.cgi
                if (HttpAgent.GetCgiResponse(host, "get_lanboot.cgi", out response))
                {
                    return response;
                }
            }
            catch (WebException ex)
            {
                ServerLog.LogException(ex, true);
            }

            return "";
        }

        /// <summary>
        /// Looks the client up by MAC. Returns its log trimmed and with CRLF line ends, or "" when
        /// the MAC is unknown or the call fails.
        /// </summary>
        public string GetLog(string mac)
        {
            try
            {
                RecoveryClient client = Get(mac);

                if (client != null)
                {
                    string response = "";

                    //cgi-bin/getlog.cgi
                    if (HttpAgent.GetCgiResponse(client.IP, "getlog.cgi", out response))
                    {
                        return response.Trim().Replace("\n", "\r\n");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return "";
        }

        /// <summary>
        /// Sends the client's prepared Query as one asynchronous HTTPS GET and returns without
        /// waiting. The reply is handled in the callback, possibly minutes later. Progress after
        /// that comes from the monitor timer polling getstatus.cgi. Does nothing for a null client
        /// or an empty IP.
        /// </summary>
        private void DoRecovery(RecoveryClient client)
        {
            if (client != null && !client.IP.IsEmpty())
            {
                if (client.Query.Contains(FORGO_BACKUP))
                {
                    if (client.Query.Contains("reboot=1"))
                    {
                        Shutdown(client.MAC, true);
                    }
                    return;
                }

                ServerLog.LogMessage("({0}, {1}) Doing {2} ...", client.MAC, client.IP, client.Task);

                //additional query for pass hiding
                string query = string.Format("https://{0}/cgi-bin/{1}", client.IP, client.Query);

                string queryWithoutPass =
                    query.Contains(PASS_PARAM) ? query.Substring(0, query.IndexOf(PASS_PARAM)) : query;
                try
                {
                    // Applies the configured TLS setting before the HTTPS request is created.
                    MgrSettings.SetTlsProtocol();

                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(query);

                    if (MgrSettings.Instance.BypassProxy)
                    {
                        request.Proxy = null;
                    }

                    request.ReadWriteTimeout = 1000 * 60 * 10; //10 min timeout.
                    // No state object is passed; the lambda captures request, client and
                    // queryWithoutPass directly.
                    request.BeginGetResponse(new AsyncCallback((IAsyncResult iaResult) =>
                     {
                         try
                         {
                             // A failure thrown here lands in the WebException catch below. That
                             // catch only logs and leaves IsBusy and Status as they were.
                             using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(iaResult))
                             {
                                 if (response == null)
                                 {
                                     ServerLog.LogError(
                                         "Recovery operation failed, no response from client. ({0})", queryWithoutPass);

                                     client.IsBusy = false;
                                     client.Status = "Operation FAILED, no response from client";
                                 }
                                 else if (response.StatusCode != HttpStatusCode.OK)
                                 {
                                     ServerLog.LogError(
                                         "Recovery operation failed, client responded {0}. ({1})",
                                         response.StatusCode, queryWithoutPass);

                                     client.IsBusy = false;
                                     client.Status = string.Format(
                                         "Operation FAILED, client responded {0}.", response.StatusCode);
                                 }
                                 else
                                 {
                                     using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                                     {
                                         // Drains the body with ReadToEnd. The client is marked
                                         // busy and its status cleared so the monitor timer keeps
                                         // polling it.
                                         while (!reader.EndOfStream)
                                         {
                                             client.IsBusy = true;
                                             client.Status = "";

                                             reader.ReadToEnd();
                                         }
                                     }
                                 }
                             }
                         }
                         catch (WebException ex)
                         {
                             ServerLog.LogException(ex, true);
                         }
                         finally
                         {
                             // Stores the client back whether the reply succeeded or failed.
                             _rcvClients[client.MAC] = client;
                         }
                     }), null);
                }
                catch (WebException ex)
                {
                    // Failures while creating or starting the request mark the client idle and
                    // show the error text as its Status.
                    ServerLog.LogError("({0}) Recovery operation failed: {1}", queryWithoutPass, ex.Message);

                    client.IsBusy = false;
                    client.Status = ex.Message;
                }
                catch (Exception ex)
                {
                    ServerLog.LogError("({0}) Recovery operation failed: {1}", queryWithoutPass, ex.Message);

                    client.IsBusy = false;
                    client.Status = ex.Message;
                }
                finally
                {
                    _rcvClients[client.MAC] = client;
                }
            }
        }

        /// <summary>
        /// Keeps three PXE records in step for one MAC: the cached entry's flag (if the MAC is in
        /// the table), the BralaZo filter and the DAORecovery row. It does not contact the client;
        /// EnablePXE does that.
        /// </summary>
        private void AllowPXE(string mac, bool allow)
        {
            string cleanUpMac = NetUtils.CleanUpMAC(mac);

            try
            {
                if (_rcvClients.ContainsKey(cleanUpMac))
                {
                    _rcvClients[cleanUpMac].PXE = allow;
                }

                if (allow)
                {
                    BralaZo.AddMac(cleanUpMac);
                }
                else
                {
                    BralaZo.RemoveMac(cleanUpMac);
                }

                DAORecovery.EnablePXE(cleanUpMac, allow);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Maps the job flags to the display name used for Task and TaskOnBoot. Example: cloning
        /// with restore gives "Deploy system image". The compressed flag matters only when not
        /// cloning.
        /// </summary>
        private string GetBackupTaskName(bool bCloning, bool bRestore, bool bCompressed)
        {
            string task = "";

            if (bCloning)
            {
                if (bRestore)
                {
                    task = "Deploy system image";
                }
                else
                {
                    task = "Clone system image";
                }
            }
            else
            {
                if (bRestore)
                {
                    if (bCompressed)
                    {
                        task = "Compressed image restore";
                    }
                    else
                    {
                        task = "Binary image restore";
                    }
                }
                else
                {
                    if (bCompressed)
                    {
                        task = "Compressed image backup";
                    }
                    else
                    {
                        task = "Binary image backup";
                    }
                }
            }

            return task;
        }

        /// <summary>
        /// Builds the backup.cgi query from the shared-share settings. Separators are switched to
        /// forward slashes; for example, a relative path "\pc1\img" becomes "pc1/img". Each value
        /// is URI-escaped. Example backup result:
        /// "backup.cgi?uncpath=...&amp;restore=0&amp;cmp=1&amp;splitsize=1024&amp;reboot=0&amp;path=pc1%2Fimg&amp;domain=...&amp;user=...&amp;pass=...".
        /// </summary>
        private string BuildBackupQuery(bool bCloning, bool bRestore, bool bCompressed, bool bReboot, string path)
        {
            StringBuilder builder = new StringBuilder("backup.cgi?");

            // Escaped once here. The logged mask uses this escaped length, so the star count can
            // exceed the raw password's length.
            string pass = Uri.EscapeDataString(ShareSettings.Instance.Password);

            string uncPath = ShareSettings.Instance.ShareIpUncPath.Replace(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); //uncpath must start with "\\" on nodeclient end.

            string location = path.Replace(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).TrimStart(Path.AltDirectorySeparatorChar);

            builder.Append("uncpath=" + Uri.EscapeDataString(uncPath));

            // Cloning adds clone=1 for capture and deploy=1 for restore, alongside the ordinary
            // restore flag.
            if (bCloning)
            {
                if (!bRestore)
                {
                    builder.Append("&clone=1");
                }
                else
                {
                    builder.Append("&deploy=1");
                }
            }

            builder.Append("&restore=" + ((bRestore) ? "1" : "0"));
            builder.Append("&cmp=" + ((bCompressed) ? "1" : "0"));

            // splitsize is sent only when an image is being written, that is for a backup or
            // clone.
            if (!bRestore)
            {
                builder.Append("&splitsize=1024");
            }

            builder.Append("&reboot=" + (bReboot ? "1" : "0"));
            builder.Append("&path=" + Uri.EscapeDataString(location));

            // pass must remain the last parameter: the log line prints everything before it plus
            // stars, and DoRecovery cuts the URL at "&pass=".
            builder.AppendFormat(
                "&domain={0}&user={1}&pass=",
                Uri.EscapeDataString(ShareSettings.Instance.Domain), Uri.EscapeDataString(ShareSettings.Instance.Username));

            ServerLog.LogMessage("Query: {0}{1}", builder.ToString(), "".PadRight(pass.Length, '*'));

            return builder.Append(pass).ToString();
        }

        /// <summary>
        /// Same query as the settings-based overload, but with explicit credentials and a
        /// caller-given UNC path. The path is split at the root returned by NetPath.GetUncPathRoot:
        /// the root goes in uncpath and the remainder, minus leading slashes, goes in path.
        /// </summary>
        private string BuildBackupQuery(bool bCloning, bool bRestore, bool bCompressed, bool bReboot,
                                        string uncPath, string domain, string user, string password)
        {
            StringBuilder builder = new StringBuilder("backup.cgi?");
            string pass = Uri.EscapeDataString(password);

            string wtf = NetPath.ReplaceUncHostWithIp(uncPath, Path.AltDirectorySeparatorChar); //uncpath must start with "\\" on nodeclient end.

            string smb = NetPath.GetUncPathRoot(wtf, Path.AltDirectorySeparatorChar);
            // Remove assumes the rewritten path begins with the root computed from it.
            string closing = wtf.Remove(0, smb.Length).TrimStart(Path.AltDirectorySeparatorChar);

            builder.Append("uncpath=" + Uri.EscapeDataString(smb));

            if (bCloning)
            {
                if (!bRestore)
                {
                    builder.Append("&clone=1");
                }
                else
                {
                    builder.Append("&deploy=1");
                }
            }

            builder.Append("&restore=" + ((bRestore) ? "1" : "0"));
            builder.Append("&cmp=" + ((bCompressed) ? "1" : "0"));

            if (!bRestore)
            {
                builder.Append("&splitsize=1024");
            }

            builder.Append("&reboot=" + (bReboot ? "1" : "0"));
            builder.Append("&path=" + Uri.EscapeDataString(closing));

            builder.AppendFormat("&domain={0}&user={1}&pass=", Uri.EscapeDataString(domain), Uri.EscapeDataString(user));

            ServerLog.LogMessage("Query: {0}{1}", builder.ToString(), "".PadRight(pass.Length, '*'));

            return builder.Append(pass).ToString();
        }

        /// <summary>
        /// A second call while running only logs. Order: BralaZo starts, the table reloads from
        /// DAORecovery, the timers start, and only then is _run set. Timer ticks that arrive before
        /// _run is set return without polling.
        /// </summary>
        public void Start()
        {
            try
            {
                ServerLog.LogMessage("Starting...");

                if (!_run)
                {
                    BralaZo.Start();

                    InitList();

                    _refreshTimer.Start();
                    _monitorTimer.Start();

                    _run = true;
                }

                ServerLog.LogMessage("Started.");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// _run is cleared first so timer loops already in progress stop at their next client.
        /// </summary>
        public void Stop()
        {
            ServerLog.LogMessage("Stopping...");

            if (_run)
            {
                _run = false;

                BralaZo.Stop();

                _refreshTimer.Stop();
                _monitorTimer.Stop();
            }

            ServerLog.LogMessage("Stopped.");
        }

        /// <summary>
        /// Stop then Start, which rebuilds the table and filter from DAORecovery through InitList.
        /// </summary>
        private void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// Registers the client answering at this IP by asking it for its MAC. An unknown MAC is
        /// added with PXE off, and the change is pushed to the filter and database. Full
        /// registration runs only when the client was dead or its IP changed, so repeat calls for a
        /// live client only bump the counter. NotifyUpdate runs even after a failure.
        /// </summary>
        public void RegisterRecoveryClient(IPAddress ip)
        {
            try
            {
                string address = ip.ToString(); //IP
                // GetMAC returns "" on failure; if no usable MAC results, the whitespace check
                // skips registration.
                string mac = NetUtils.CleanUpMAC(GetMAC(address));

                if (!string.IsNullOrWhiteSpace(mac))
                {
                    if (!_rcvClients.ContainsKey(mac))
                    {
                        _rcvClients.TryAdd(mac, new RecoveryClient(mac) { PXE = false });

                        BralaZo.RemoveMac(mac);
                        DAORecovery.EnablePXE(mac, false);
                    }

                    RecoveryClient client = Get(mac);

                    if (client != null)
                    {
                        // Re-registration refreshes the version, disk size and disk model, which
                        // are otherwise read only here.
                        if (!client.Alive || !client.IP.Equals(address))
                        {
                            ServerLog.LogDebug(Level.high, "Registering Recovery Client {0}, {1} ...", mac, address);

                            client.Alive = true;
                            client.IP = address;                            
                            client.Version = GetVersion(address);
                            client.HDDCapacity = GetHDCapacity(address);
                            client.HDDDescription = GetHDModel(address);

                            // A clone or deploy queued while the client was busy or offline starts
                            // here, on its next registration. PXE is switched off first, and the
                            // boot fields are cleared so the job runs only once.
                            if (client.ExecOnBoot)
                            {
                                client.ExecOnBoot = false;
                                // This is the public EnablePXE, so it also tells the client to
                                // change its LAN-boot setting and waits while the BIOS change is
                                // pending.
                                EnablePXE(mac, false);

                                client.Task = client.TaskOnBoot;
                                client.Query = client.QueryOnBoot;
                                client.TaskOnBoot = client.QueryOnBoot = "";

                                DoRecovery(client);
                            }
                            else
                            {
                                // With no queued job, the client is probed once with the same
                                // isbusy/gettask/getstatus/getlog sequence the timers use.
                                string response = "";

                                //cgi-bin/isbusy.cgi
                                client.IsBusy = HttpAgent.GetCgiResponse(client.IP, "isbusy.cgi", out response)
                                             && BooleanExtension.IsTrue(response.Trim());

                                //cgi-bin/gettask.cgi
                                if ((HttpAgent.GetCgiResponse(client.IP, "gettask.cgi", out response)
                                    && !response.IsEmpty()) || !client.IsBusy)
                                {
                                    client.Task = response.Trim();
                                }

                                //cgi-bin/getstatus.cgi
                                if ((HttpAgent.GetCgiResponse(client.IP, "getstatus.cgi", out response)
                                    && !response.IsEmpty()) || !client.IsBusy)
                                {
                                    client.Status = response.Trim();
                                }

                                if (HttpAgent.GetCgiResponse(client.IP, "getlog.cgi", out response) && !response.IsEmpty())
                                {
                                    client.Report = response.Replace("\n", "\r\n");
                                }

                                _rcvClients[mac] = client;
                            }

                            ServerLog.LogMessage("Registered Recovery Client: {0}, {1}", mac, address);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            NotifyUpdate();
        }

        /// <summary>
        /// Normalizes the MAC, then looks it up. Returns null and logs a warning when missing; most
        /// public methods rely on that null to do nothing.
        /// </summary>
        public RecoveryClient Get(string mac)
        {
            string cleanUpMac = NetUtils.CleanUpMAC(mac);

            _rcvClients.TryGetValue(cleanUpMac, out RecoveryClient client);

            if (client == null)
            {
                ServerLog.LogWarning("Entry not found for '{0}'.", cleanUpMac);
            }

            return client;
        }

        /// <summary>
        /// Snapshot of every cached client.
        /// </summary>
        public List<RecoveryClient> GetClientList()
        {
            try
            {
                return _rcvClients.Values.ToList();
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return new List<RecoveryClient>();
        }

        /// <summary>
        /// Reads the same DAORecovery.GetMacList(false) list that InitList loads the table from.
        /// </summary>
        public List<string> GetAddressList()
        { 
            return DAORecovery.GetMacList(false);
        }

        /// <summary>
        /// Same DAORecovery call as GetAddressList, with the argument set to true.
        /// </summary>
        public List<string> GetMacHistory()
        {
            return DAORecovery.GetMacList(true);
        }
        
        /// <summary>
        /// Alive means the host answers a ping within 5000 ms and accepts a TCP connection on port
        /// 443, the port the HTTPS job requests use. Returns false for a null client or an empty
        /// IP. It does not set client.Alive; callers do that.
        /// </summary>
        public bool IsAlive(RecoveryClient client)
        {
            try
            {
                //Ping goes first! Otherwise TCP can hang the thread.
                if (client == null || client.IP.IsEmpty() || !MgrDiscovery.PingAddress(client.IP, 5000))
                    return false;

                using (System.Net.Sockets.TcpClient tcpClient = new System.Net.Sockets.TcpClient())
                {
                    tcpClient.Connect(client.IP, 443);
                }

                return true;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                ServerLog.LogException(ex);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Looks the MAC up first; an unknown MAC yields false through the null check.
        /// </summary>
        public bool IsAlive(string mac)
        {
            return IsAlive(Get(mac));
        }

        /// <summary>
        /// Asks the client directly and does not update the cached IsBusy flag.
        /// </summary>
        public bool IsBusy(string mac)
        {
            try
            {
                RecoveryClient client = Get(mac);

                if (client != null)
                {
                    string response = "";

                    //cgi-bin/isbusy.cgi
                    return HttpAgent.GetCgiResponse(client.IP, "isbusy.cgi", out response)
                        && BooleanExtension.IsTrue(response.Trim());
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Returns true whenever the MAC is known, not whether the job succeeded. A clone or deploy
        /// runs at once, with reboot=1, only on an alive, idle client; otherwise it is queued for
        /// RegisterRecoveryClient to run. A plain backup or restore is sent at once with reboot=0,
        /// without checking Alive or IsBusy.
        /// </summary>
        public bool Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string path)
        {
            RecoveryClient client = Get(mac);

            if (client != null)
            {
                //cgi-bin/backup.cgi
                if (bCloning)
                {
                    ServerLog.LogMessage("Cloning : {0}, Deploy : {1}", mac, bRestore);

                    if (client.Alive && !client.IsBusy)
                    {
                        client.ExecOnBoot = false;
                        client.IsBusy = true;

                        client.Task = GetBackupTaskName(true, bRestore, bCompressed);
                        client.Status = "0 percent complete";
                        client.Query = BuildBackupQuery(bCloning, bRestore, bCompressed, true, path);

                        // Stored back before DoRecovery so the table already shows the job as busy
                        // at 0 percent.
                        _rcvClients[NetUtils.CleanUpMAC(mac)] = client;

                        DoRecovery(client); //by HTTP
                    }
                    else
                    {
                        // Queued job: Task shows the pending job at once, while Status is cleared.
                        client.ExecOnBoot = true;
                        client.TaskOnBoot = GetBackupTaskName(true, bRestore, bCompressed);
                        client.QueryOnBoot = BuildBackupQuery(bCloning, bRestore, bCompressed, true, path);

                        client.Status = "";
                        client.Task = client.TaskOnBoot;

                        _rcvClients[NetUtils.CleanUpMAC(mac)] = client;
                    }
                }
                else
                {
                    ServerLog.LogMessage("Backup : {0}, Restore : {1}", mac, bRestore);

                    client.ExecOnBoot = false;
                    client.IsBusy = true;

                    client.Task = GetBackupTaskName(false, bRestore, bCompressed);
                    client.Status = "0 percent complete";
                    client.Query = BuildBackupQuery(false, bRestore, bCompressed, false, path);

                    _rcvClients[NetUtils.CleanUpMAC(mac)] = client;

                    DoRecovery(client);
                }

                NotifyUpdate();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same flow as the settings-based Backup, but with an explicit share and credentials.
        /// Unlike that overload, a queued job replaces the shown Task only when the client is
        /// offline; a busy client keeps showing its current task.
        /// </summary>
        public bool Backup(string mac, bool bCloning, bool bRestore, bool bCompressed, string uncPath,
                           string username, string password)
        {
            RecoveryClient client = Get(mac);

            if (client != null)
            {
                string[] parts = username.IndexOfAny(new[] { '\\', '/' }) >= 0
                    ? username.Split(new[] { '\\', '/' }) : new[] { "", username };

                //cgi-bin/backup.cgi
                if (bCloning)
                {
                    ServerLog.LogMessage("Cloning : {0}, Deploy : {1}", mac, bRestore);

                    if (client.Alive && !client.IsBusy)
                    {
                        client.ExecOnBoot = false;
                        client.IsBusy = true;

                        client.Task = GetBackupTaskName(true, bRestore, bCompressed);
                        client.Status = "0 percent complete";
                        client.Query = BuildBackupQuery(bCloning, bRestore, bCompressed, true, uncPath, parts[0], parts[1], password);

                        _rcvClients[NetUtils.CleanUpMAC(mac)] = client;

                        DoRecovery(client);
                    }
                    else
                    {
                        client.ExecOnBoot = true;
                        client.TaskOnBoot = GetBackupTaskName(true, bRestore, bCompressed);
                        client.QueryOnBoot = BuildBackupQuery(bCloning, bRestore, bCompressed, true, uncPath, parts[0], parts[1], password);

                        client.Status = "";

                        if (!client.Alive)
                        {
                            client.Task = client.TaskOnBoot;
                        }

                        _rcvClients[NetUtils.CleanUpMAC(mac)] = client;
                    }
                }
                else
                {
                    ServerLog.LogMessage("Backup : {0}, Restore : {1}", mac, bRestore);

                    client.ExecOnBoot = false;
                    client.IsBusy = true;

                    client.Task = GetBackupTaskName(false, bRestore, bCompressed);
                    client.Status = "0 percent complete";
                    client.Query = BuildBackupQuery(false, bRestore, bCompressed, false, uncPath, parts[0], parts[1], password);

                    _rcvClients[NetUtils.CleanUpMAC(mac)] = client;

                    DoRecovery(client);
                }

                NotifyUpdate();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Tells the client to download and install fwName from this manager's HTTP port. Returns
        /// true only when the reply contains "install started". With pollForStatus, a background
        /// task refreshes the client every 1.5 s until its status contains "Firmware Install
        /// Complete". The method does not wait for that task.
        /// </summary>
        public bool DeployFirmwarePackage(string mac, string fwName, bool pollForStatus = false)
        {
            RecoveryClient client = Get(mac);

            if (client != null)
            {
                ServerLog.LogMessage("(" + mac + ", " + client.IP + ") Deploying Firmware \"" + fwName + "\"...");

                _rcvClients[NetUtils.CleanUpMAC(mac)] = client;

                //cgi-bin/install_firmware.cgi
                string response;

                HttpAgent.GetCgiResponse(true, client.IP, "cgi-bin/install_firmware.cgi", out response,
                    string.Format("url=http://{0}:{1}/{2}", MgrSettings.Instance.IpAddress,
                    MgrSettings.Instance.NxcHTTPPort, fwName));

                NotifyUpdate();

                if (response.Contains("install started", StringComparison.OrdinalIgnoreCase))
                {
                    if (pollForStatus)
                    {
                        Task.Run(() =>
                        {
                            do
                            {
                                Thread.Sleep(MONITOR_INTERVAL);
                            } while (!RefreshClient(mac).Status.Contains("Firmware Install Complete"));
                        });
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Succeeds only when the client is reachable and cancel_task.cgi's reply ends with
        /// "succeeded", compared ignoring case. IsAlive handles an unknown MAC by returning false.
        /// </summary>
        public bool CancelTask(string mac)
        {
            RecoveryClient client = Get(mac);

            if (IsAlive(client))
            {
                string response = "";

                if (HttpAgent.GetCgiResponse(
                    client.IP, "cancel_task.cgi", out response, true))
                {
                    return !response.IsEmpty() && response.EndsWith("succeeded", StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        /// <summary>
        /// Sends reboot.cgi or shutdown.cgi to a reachable client. On success it marks the client
        /// dead so both timers skip it until it registers again. DoRecovery calls this with
        /// reboot=true for skipped backups that ask for a reboot.
        /// </summary>
        public void Shutdown(string mac, bool reboot)
        {
            RecoveryClient client = Get(mac);

            if (IsAlive(client))
            {
                ServerLog.LogMessage("Shutdown : {0}", client.IP);

                // reboot.cgi, shutdown.cgi
                if (HttpAgent.ExecBgCgi(false, client.IP, reboot ? "reboot.cgi" : "shutdown.cgi"))
                {
                    client.Alive = false;
                }
            }
        }
        
        /// <summary>
        /// The address argument goes through Get, so it is matched as a MAC. Runs any named script
        /// on a live client and returns its raw reply, or "" when the client is unknown,
        /// unreachable or the call fails.
        /// </summary>
        public string ExecCGI(string address, string script)
        {
            try
            {
                RecoveryClient client = Get(address);

                string response = "";

                if (client != null && IsAlive(client)
                    && HttpAgent.GetCgiResponse(client.IP, script, out response))
                {
                    return response;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return "";
        }

        /// <summary>
        /// Local PXE state (table, filter, database) changes first, even if the client cannot be
        /// reached. If it can, set_lanboot.cgi is sent and the calling thread blocks, polling once
        /// per second until get_lanboot.cgi no longer reports a pending BIOS change.
        /// </summary>
        public void EnablePXE(string mac, bool bEnable)
        {
            try
            {
                string cleanUpMac = NetUtils.CleanUpMAC(mac);

                RecoveryClient client = Get(cleanUpMac);

                if (client != null)
                {
                    AllowPXE(cleanUpMac, bEnable);

                    //cgi-bin/set_lanboot.cgi?enable=<off|on>
                    string response = "";

                    if (IsAlive(client)
                        && HttpAgent.GetCgiResponse(
                            client.IP, string.Format("set_lanboot.cgi?enable={0}",
                                                        ConfigBool.ToLowerString(bEnable)), out response))
                    {
                        ServerLog.LogDebug(response);

                        //waiting for complete processing
                        do
                        {
                            response = GetLanBootStatus(client.IP);

                            ServerLog.LogMessage(response);

                            if (response.Contains(BIOS_CHANGE_PENDING, StringComparison.OrdinalIgnoreCase))
                            {
                                Thread.Sleep(1000);
                            }

                        } while (response.Contains(BIOS_CHANGE_PENDING, StringComparison.OrdinalIgnoreCase));
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            NotifyUpdate();
        }

        /// <summary>
        /// Flips the cached PXE flag through EnablePXE, including the call to the client. An
        /// unknown MAC does nothing.
        /// </summary>
        public void TogglePXE(string mac)
        {
            string cleanUpMac = NetUtils.CleanUpMAC(mac);

            RecoveryClient client = Get(cleanUpMac);

            if (client != null)
            {
                EnablePXE(cleanUpMac, !client.PXE);
            }
        }

        /// <summary>
        /// Inserts a new entry with PXE on, or switches PXE on for an existing entry while keeping
        /// its other fields. Then adds the MAC to the filter and database.
        /// </summary>
        public void Add(string mac)
        {
            string cleanUpMac = NetUtils.CleanUpMAC(mac);

            _rcvClients.AddOrUpdate(cleanUpMac, new RecoveryClient(mac) { PXE = true },
                                    (string key, RecoveryClient value) =>
            {
                value.PXE = true;
                return value;
            });

            BralaZo.AddMac(cleanUpMac);
            DAORecovery.EnablePXE(cleanUpMac, true);

            NotifyUpdate();
        }

        /// <summary>
        /// Drops the MAC from the table, disables it in DAORecovery and removes it from the filter.
        /// An unknown MAC still reaches the database and filter calls.
        /// </summary>
        public void Remove(string mac)
        {
            string cleanUpMac = NetUtils.CleanUpMAC(mac);

            _rcvClients.TryRemove(cleanUpMac, out RecoveryClient client);

            DAORecovery.DisableMAC(cleanUpMac);
            BralaZo.RemoveMac(cleanUpMac);

            NotifyUpdate();
        }

        /// <summary>
        /// Empties the table, the stored PXE filter and the BralaZo filter together.
        /// </summary>
        public void Clear()
        {
            _rcvClients.Clear();

            DAORecovery.ClearPXEFilter();
            BralaZo.ClearFilter();

            NotifyUpdate();
        }

        /// <summary>
        /// Rebuilds the table from DAORecovery. Duplicates are removed first. The filter and table
        /// are cleared before reloading so stale MACs do not survive, and each PXE flag is read
        /// from the database, with enabled MACs re-added to the filter.
        /// </summary>
        private void InitList()
        {
            var reload = DAORecovery.GetMacList(false).Distinct().ToList();

            BralaZo.ClearFilter();
            _rcvClients.Clear();

            RecoveryClient client;
            foreach (string cMAC in reload)
            {
                // The assignment inside the call keeps a reference to the new entry so its PXE
                // flag can be set just below.
                _rcvClients.TryAdd(cMAC, client = new RecoveryClient(cMAC));

                if ((client.PXE = DAORecovery.IsEnabled(cMAC)))
                {
                    BralaZo.AddMac(cMAC);
                }
            }

            NotifyUpdate();
        }

        /// <summary>
        /// Called after any change to the table or a job so UpdateCount moves forward.
        /// </summary>
        public void NotifyUpdate()
        {
            Interlocked.Increment(ref _udateCount);
        }
    }
}
