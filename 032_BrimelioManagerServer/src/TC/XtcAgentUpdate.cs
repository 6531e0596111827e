/*
 * Keeps a version-sorted list of agent installer packages found in a folder on a configured share,
 * and pushes a chosen package to a thin client for installation. A lazily created singleton sets
 * itself up as follows: it checks the share, impersonates the share account, creates the package
 * folder, scans it, and then watches it so that file changes trigger a rescan. Install connects to
 * the client, takes ownership if needed, and logs off any user. It then makes the installer
 * reachable, either by copying it under the HTTP root and sending it with SendFileWsRelay, or by
 * having the client map the share. Finally it runs the installer silently and waits for the client
 * to go offline. XtcSysPrep forwards operations on named sysprep settings to DAOSysprepSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;


using Brimelio.Manager.Common;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.TC
{
    public class XtcAgentUpdate
    {
        private static readonly Regex XtaPackageRegEx = new Regex(@"XtaSetup_v\d+\.\d+\.\d+\.\d+\.exe", RegexOptions.IgnoreCase);

        /// <summary>
        /// Folder name used under the share, under the HTTP root, and as the first segment of the
        /// relay download URL.
        /// </summary>
        private const string XTC_AGENT_REPOSITORY = "XtaPackages";

		private const string XTA_PACKAGE_PREFIX = "Xta";

		/// <summary>
		/// Static, so every caller of Install serializes its package copy into the HTTP root on the
		/// same lock.
		/// </summary>
		private static object upglock = new object();
		
        /// <summary>
        /// Full path of the package folder on the share. It is set in Initialize and read by every
        /// rescan.
        /// </summary>
        private string repPath = "";

        /// <summary>
        /// UNC form of the share that clients map in Install. ipUncPath is the IP-address form,
        /// tried when mapping by this one fails.
        /// </summary>
        private string uncPath = "";

        private string ipUncPath = "";

        private static XtcAgentUpdate g_instance = null;

        /// <summary>
        /// Kept ascending by FileVersionInfoComparer, so the last element is the newest package.
        /// Each rescan replaces the whole list.
        /// </summary>
        private List<FileVersionInfo> packageList = new List<FileVersionInfo>();

        /// <summary>
        /// Lets the enumeration methods retry Initialize when an earlier setup attempt failed.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Result of the share accessibility check. Install refuses to run while it is false.
        /// </summary>
        private bool shareExists = false;

        private const int DEFAULT_WAIT_TIMEOUT = 180;

        private FileSystemWatcher watcher = null;

        /// <summary>
        /// FileVersion string of the newest package after the last successful rescan. A failed
        /// rescan leaves the previous value.
        /// </summary>
        public string LatestVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns null for an empty list, where Last() would throw.
        /// </summary>
        public FileVersionInfo LatestPackageInfo
        {
            get
            {
                if (packageList != null && packageList.Count > 0)
                {
                    return packageList.Last();
                }

                return null;
            }
        }

        /// <summary>
        /// Builds and initializes the singleton on first use. If Initialize fails, the field is
        /// reset to null so a later access tries again, and callers must handle a null result.
        /// </summary>
        public static XtcAgentUpdate Instance
        {
            get
            {
                if (g_instance == null)
                {
                    g_instance = new XtcAgentUpdate();
                    if (!g_instance.Initialize())
                    {
                        g_instance = null;
                    }
                }

                return g_instance;
            }
        }

        private XtcAgentUpdate()
        {
        }

        /// <summary>
        /// Returns false when the share is inaccessible or network impersonation fails. Any other
        /// exception disposes a partly created watcher. Success and most failures are recorded in
        /// initialized for the retry logic.
        /// </summary>
        private bool Initialize()
        {
            var sharePath = ShareSettings.Instance.SharePath;
            try
            {
                // Assigns and tests shareExists in one step. When the share is accessible, both
                // UNC forms are cached for Install's drive mapping.
                if (shareExists = ShareSettings.Instance.ShareAccessible)
                {
                    uncPath = ShareSettings.Instance.ShareUncPath;
                    ipUncPath = ShareSettings.Instance.ShareIpUncPath;
                }
                else
                {
                    ServerLog.LogError("Unable to access share path \"{0}\".", sharePath);
                    return (initialized = false);
                }

				using (WinImpersonation imp = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					// NetImpersonate is called only for a UNC share path that is not local to this
					// machine.
					if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
					{
						try
						{
							imp.NetImpersonate();
						}
						catch (Exception x)
						{
							ServerLog.LogException(x);
							return false;
						}
					}

					// The folder is created if missing, so the first scan and the watcher have a
					// valid path.
					repPath = Path.Combine(sharePath, XTC_AGENT_REPOSITORY);
					if (!Directory.Exists(repPath))
					{
						Directory.CreateDirectory(repPath);
					}

					// The first scan runs before the watcher starts, so the list is filled even if
					// no file event ever fires.
					UpdatePackageInfo();

                    // Only names matching Xta*.exe raise events, and every event triggers a full
                    // rescan instead of updating a single entry.
                    watcher = new FileSystemWatcher
                    {
                        Path = repPath,
                        NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.CreationTime,
                        Filter = "Xta*.exe"
                    };

                    watcher.Changed += new FileSystemEventHandler(OnChanged);
                    watcher.Created += new FileSystemEventHandler(OnChanged);
                    watcher.Deleted += new FileSystemEventHandler(OnChanged);
                    watcher.Renamed += new RenamedEventHandler(OnRenamed);

                    watcher.EnableRaisingEvents = true;
                }
				
                return (initialized = true);
            }
            catch (Exception x)
            {
                ServerLog.LogException(x);
                if (watcher != null)
                {
                    watcher.Dispose();
                    watcher = null;
                }
            }

            return (initialized = false);
        }

        /// <summary>
        /// The one-second pause gives a file that is still being written time to settle before its
        /// version is read. The handler runs on a watcher thread.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            Thread.Sleep(1000);
            UpdatePackageInfo();
        }

        private void OnRenamed(object source, RenamedEventArgs e)
        {
            Thread.Sleep(1000);
            UpdatePackageInfo();
        }

        /// <summary>
        /// Rebuilds packageList from every file in repPath, not only Xta*.exe, and drops files
        /// without a FileVersion. If the folder yields nothing, packageList becomes empty and
        /// Last() throws. That failure is logged like any other, and LatestVersion keeps its old
        /// value.
        /// </summary>
        private void UpdatePackageInfo()
        {
            try
            {
				using (WinImpersonation imp = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
				{
					// Unlike Initialize, this always calls NetImpersonate, whatever kind of path
					// the share has.
					imp.NetImpersonate();
					packageList = Directory.GetFiles(repPath).Select(f => FileVersionInfo.GetVersionInfo(f)).Where(v => v != null && v.FileVersion != null).OrderBy(fvi => fvi, new FileVersionInfoComparer()).ToList();
				}

                LatestVersion = packageList.Last().FileVersion;
            }
            catch (Exception x)
            {
                ServerLog.LogError("Failed to enumerate packages. ({0})", x.Message);
            }
        }

        /// <summary>
        /// Retries Initialize if setup failed earlier (which also scans), and otherwise rescans. It
        /// returns bare file names in ascending version order, so the newest package's name comes
        /// last.
        /// </summary>
        public List<string> EnumeratePackages()
        {
            if (!initialized)
            {
                Initialize();
            }
            else
            {
                UpdatePackageInfo();
            }

            return packageList.Select(fvi => Path.GetFileName(fvi.FileName)).ToList();
        }

        /// <summary>
        /// Refreshes the same way as EnumeratePackages, but returns each package's details
        /// converted by SerializableFileVersionInfo.GetVersionInfo, in the same order.
        /// </summary>
        public List<SerializableFileVersionInfo> EnumeratePackageVersions()
        {
            if (!initialized)
            {
                Initialize();
            }
            else
            {
                UpdatePackageInfo();
            }

            return packageList.Select(fvi => SerializableFileVersionInfo.GetVersionInfo(fvi)).ToList();
        }

        /// <summary>
        /// Returns true only if the installer launched and the client then went offline within
        /// DEFAULT_WAIT_TIMEOUT. An exception is logged, and the method returns whatever installed
        /// held at that point.
        /// </summary>
        public bool Install(string id, string filename, bool reboot = true)
        {
            if (!shareExists)
            {
                ServerLog.LogError("Failed because repository share does not exist.");
                return false;
            }

            var installed = false;

            // The stored entry supplies name, last IP, authorization and relay mode. The live
            // connection is opened separately below.
            var ep = MgrThinClient.Instance.Get(id);

            if (ep == null)
            {
                ServerLog.LogWarning("({0}) Client entry not found.", id);
                return false;
            }

            try
            {
                using (var cli = XtcAgentManager.OpenConnection(id))
                {
                    if (cli == null)
                    {
                        return false;
                    }

                    // If the connection is not authorized, ownership is taken only when the stored
                    // entry already marks the client authorized. Otherwise the install is refused.
                    if (!cli.Authorized)
                    {
                        if (ep.Authorized)
                        {
                            if (!cli.TakeOwnership(""))
                            {
                                ServerLog.LogError("({0}, {1}, {2}) Cannot update XTC agent because this manager server does not have ownership.",
                                    ep.Name, ep.LastIP, ep.Id);
                                return false;
                            }
                        }
                        else
                        {
                            ServerLog.LogError("({0}, {1}, {2}) Cannot update XTC agent because this manager server does not have ownership.",
                                ep.Name, ep.LastIP, ep.Id);
                            return false;
                        }
                    }

                    // A Win32Exception from the logon check or logoff is treated as no user being
                    // logged on.
                    try
                    {
                        if (cli.IsUserLoggedOn())
                        {
                            cli.LogoffActiveUser(true);
                        }
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // No user logged in
                    }

                    string curDir;
                    string curPath = "";

                    // Relay clients get a random folder under their TEMP as the target.
                    if (ep.UsingWsRelay)
                    {
                        //
                        // Client is connecting with XTA, copy to the client temp folder
                        //
                        curDir = Path.Combine(cli.GetEnvVar("TEMP"), Path.GetRandomFileName());
                        if (!cli.MakeDir(curDir, false))
                        {
                            ServerLog.LogError("({0}, {1}) '{2}' Failed to create client temp folder '{3}'.",
                                ep.Name, ep.LastIP, filename, curDir);
                            return false;
                        }

                        var mgrVars = MgrSettings.Instance;
                        // Packages are staged under the HTTP root so the client can fetch them by
                        // URL.
                        var tempPath = Path.Combine(mgrVars.NxcHTTPRoot, XTC_AGENT_REPOSITORY);
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }

                        // A fresh GUID names the staging folder, the download path segment and the
                        // wait event, so parallel installs don't collide.
                        Guid guid = Guid.NewGuid();
                        var guidString = guid.ToString();
                        curPath = Path.Combine(tempPath, guidString);
                        if (!Directory.Exists(curPath))
                        {
                            Directory.CreateDirectory(curPath);
                        }

                        var filepart = Path.GetFileName(filename);
                        var copyFile = Path.Combine(curPath, filepart);
                        lock (upglock)
                        {
                            File.Copy(filename, copyFile, true);
                        }
                        // For example, a GUID g and file f give "/XtaPackages/g/f", with
                        // characters such as spaces escaped.
                        var encoded = Uri.EscapeUriString(string.Format("/{0}/{1}/{2}", XTC_AGENT_REPOSITORY, guidString, filepart));

                        // The named event is created before the send, so a signal raised under the
                        // GUID name after SendFileWsRelay is not missed. It resets after releasing
                        // one waiter.
                        var waiter = new EventWaitHandle(false, EventResetMode.AutoReset, guidString);

                        AgentConnections.SendFileWsRelay(ep.Id, filepart, curDir, encoded, guidString);
                        ServerLog.LogMessage("({0}, {1}) SendFileWsRelay '{2}' wait for response.", ep.Name, ep.LastIP, filepart);

                        // Waits up to 600000 ms, ten minutes, for the transfer to be signalled
                        // complete.
                        if (!waiter.WaitOne(600000))
                        {
                            waiter.Close();
                            ServerLog.LogError("({0}, {1}) SendFileWsRelay '{2}' transfer timeout.", ep.Name, ep.LastIP, filepart);
                            return false;
                        }

                        waiter.Close();
                        ServerLog.LogMessage("({0}, {1}) SendFileWsRelay '{2}' transfer complete.", ep.Name, ep.LastIP, filepart);
                    }
                    else
                    {
                        //
                        // Normal path, client's socket can reach our share
                        //
                        if (cli.MapNetworkDrive(uncPath, ShareSettings.Instance.Domain + "\\" + ShareSettings.Instance.Username,
                            ShareSettings.Instance.Password, false, out curDir))
                        {
                            ServerLog.LogMessage("({0}, {1}) Client successfully mapped network drive, '{2}' as '{3}'.", cli.Name, cli.Address, uncPath, curDir);
                        }
                        else
                        {
                            // Tries the IP form of the share path next. If both mappings fail, the
                            // install ends.
                            ServerLog.LogWarning("({0}, {1}) Client failed to map network drive, '{2}'. Attempting to map with IP address...", cli.Name, cli.Address, uncPath);

                            if (cli.MapNetworkDrive(ipUncPath, ShareSettings.Instance.Domain + "\\" + ShareSettings.Instance.Username,
                                 ShareSettings.Instance.Password, false, out curDir))
                            {
                                ServerLog.LogMessage("({0}, {1}) Client successfully mapped network drive, '{2}' as '{3}'.", cli.Name, cli.Address, ipUncPath, curDir);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}) Client failed to map network drive, '{2}'.", cli.Name, cli.Address, ipUncPath);
                                return false;
                            }
                        }

                        // Points curDir at the package folder on the mapped drive. For example,
                        // "Z:\" becomes "Z:\XtaPackages".
                        curDir = curDir.TrimEnd('\\') + "\\" + XTC_AGENT_REPOSITORY;
                    }

                    var curArgs = new string[1];
                    // Only the file name of filename is used, so the path resolves into the client
                    // temp folder or the mapped package folder.
                    var execPath = Path.Combine(curDir, Path.GetFileName(filename));

                    ServerLog.LogDebug("Executing \"{0}\"...", execPath);

                    // The installer always gets these fixed switches: silent mode and a reboot
                    // request.
                    curArgs[0] = @"/S /reboot=true";
                    if (!(installed = cli.ExecProc(false, execPath, curArgs)))
                    {
                        ServerLog.LogError("({0}, {1}) Client failed to launch XTC Agent installation, '{2}'.", cli.Name, cli.Address, execPath);
                        if (ep.UsingWsRelay)
                        {
                            Directory.Delete(curPath, true);
                        }
                        return false;
                    }

                    ServerLog.LogMessage("({0}, {1}) Client successfully launched XTC Agent installation.", cli.Name, cli.Address);

                    // A launched install counts only if the client's last IP goes offline within
                    // DEFAULT_WAIT_TIMEOUT, which is taken as the reboot.
                    if (!(installed = MgrDiscovery.WaitForOffline(ep.LastIP, DEFAULT_WAIT_TIMEOUT)))
                    {
                        ServerLog.LogError("({0}, {1}) Installation failed waiting for client to reboot.", cli.Name, cli.Address);
                    }

                    // The agent connection is removed, and the staging folder deleted, whether or
                    // not the offline wait succeeded.
                    AgentConnections.Remove(id, true);
                    ServerLog.LogMessage("({0}, {1}) Client successfully installed XTC Agent and rebooted.", cli.Name, cli.Address);

                    if (ep.UsingWsRelay)
                    {
                        Directory.Delete(curPath, true);
                    }
                }
            }
            catch (Exception x)
            {
                ServerLog.LogException(x, false);
            }

            return installed;
        }

        /// <summary>
        /// Installs the last, newest entry of packageList. Last() throws InvalidOperationException
        /// when no package is known.
        /// </summary>
        public bool InstallLatest(string id)
        {
            return Install(id, packageList.Last().FileName);
        }
    }

    /// <summary>
    /// Pass-through to DAOSysprepSettings for named sysprep settings.
    /// </summary>
    public static class XtcSysPrep
    {
        public static string[] Enumerate()
        {
            return Brimelio.Manager.Server.Data.DAOSysprepSettings.GetList();
        }

        public static bool Exists(string name)
        {
            return Brimelio.Manager.Server.Data.DAOSysprepSettings.Exists(name);
        }

        public static string Get(string name)
        {
            return Brimelio.Manager.Server.Data.DAOSysprepSettings.Get(name);
        }

        /// <summary>
        /// Chooses Update for an existing name and Insert for a new one, so callers need not know
        /// which applies.
        /// </summary>
        public static void Save(string name, string xmlSettings)
        {
            if (Exists(name))
            {
                Brimelio.Manager.Server.Data.DAOSysprepSettings.Update(name, xmlSettings);
            }
            else
            {
                Brimelio.Manager.Server.Data.DAOSysprepSettings.Insert(name, xmlSettings);
            }
        }

        public static void Remove(string name)
        {
            Brimelio.Manager.Server.Data.DAOSysprepSettings.Remove(name);
        }
    }
}
