/*
 * Drives remote devices over FTP, one short-lived connection per operation, and keeps a local
 * configuration folder (cfgRoot) in step with them. Each connection is preceded by an ICMP ping.
 * An unreachable host raises a SocketException, and timeouts are retried. Configuration files move
 * between the device and cfgRoot. The local tmp folder is packed into or unpacked from
 * files.tar.gz, and wallpapers are copied between that folder and a network share under
 * impersonation. Device actions are sent as the argument of an FTP RETR command and count as done
 * only on a ClosingData reply. Most public methods log failures and return false or null instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Text.RegularExpressions;
using System.Text;
using System.Diagnostics;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.FTP;

namespace Brimelio.Manager.NxcApi
{
    /// <summary>
    /// All members are static, so the class holds no per-instance state. Each public call opens and
    /// disposes its own connection, except WaitForUpgradeReboot, which works on a client the caller
    /// supplies.
    /// </summary>
    public class NxcRemoting
    {
        /// <summary>
        /// Retry budget shared by several loops, each counting it differently. OpenConnection and
        /// GetWinCEConfig make up to 3 attempts; SendSimpleCmd and GetMemInfo make up to 4, because
        /// they test against it only after a failure or run their loop through it inclusively.
        /// </summary>
        private const int MAX_RETRIES = 3;

        /// <summary>
        /// TMP_DIR is a const, so it is already available here even though it is declared further
        /// down. The result is the relative path tmp/config, which callers combine with cfgRoot.
        /// </summary>
        public readonly static string TMP_CONFIG_DIR = Path.Combine(TMP_DIR, "config");
        public readonly static string TMP_CONFIG_FILES_DIR = Path.Combine(TMP_CONFIG_DIR, "files");

        public const string MEM_INFO = "meminfo";
        public const string SESSIONS_CONF = "sessions.conf";
        public const string APPSRV_INI = "appsrv.ini";
        public const string WFCLIENT_INI = "wfclient.ini";
        public const string INFO_TXT = "Info.txt";
        public const string SESSIONS_TXT = "Sessions.txt";
        public const string EDITIONS_FILE = "editions";
        public const string FILES_TAR = "files.tar";
        public const string FILES_TAR_GZ = "files.tar.gz";
        public const string TMP_DIR = "tmp";
        public const string MOZILLACFG_TAR_GZ = "mozillaCfg.tar.gz";
        public const string JAVACACHE_TAR_GZ = "javacache.tar.gz";
        private const string WALLPAPERS_REPOSITORY = "wallpapers";
        private const string WP_EXT = "*.jpg";
        public const string WINCE_MIDREG = "midreg.reg";
        public const string WINCE_REGISTRY = "registry.reg";
        /// <summary>
        /// The ASCII bytes of this marker are sent as the echo payload of every ping, so the packet
        /// size is fixed by its length.
        /// </summary>
        private const string PING_DATA = "_TELVENIA_MANAGER_THIN_CLIENT_PING_";

        /// <summary>
        /// Read once when the type is first initialised. A later change to the discovery timeout
        /// setting is not picked up unless a caller passes an explicit timeout to PingAddress.
        /// </summary>
        private static int DEFAULT_PING_TIMEOUT = MgrSettings.Instance.ICMPDiscoveryTimeout;

        /// <summary>
        /// Full set fetched by GetLinuxConfig. Besides the five names that SetLinuxConfig sends
        /// back, it includes the read-only Info.txt, Sessions.txt, editions and javacache.tar.gz.
        /// </summary>
        private readonly static string[] RETRIEVE_FILES = new string[] {
            SESSIONS_CONF,
            APPSRV_INI,
            WFCLIENT_INI,
            FILES_TAR_GZ,
            MOZILLACFG_TAR_GZ,
            INFO_TXT,
            SESSIONS_TXT,
            EDITIONS_FILE,
            JAVACACHE_TAR_GZ
        };

        /// <summary>
        /// Subset pushed back to a device by SetLinuxConfig, in this order. It is a strict subset
        /// of RETRIEVE_FILES.
        /// </summary>
        private readonly static string[] SEND_FILES = new string[] {
            SESSIONS_CONF,
            APPSRV_INI,
            WFCLIENT_INI,
            FILES_TAR_GZ,
            MOZILLACFG_TAR_GZ
        };

        private static Dictionary<string, FtpClient> g_Connections = new Dictionary<string, FtpClient>();

        /// <summary>
        /// Returns true only when a reply arrives with IPStatus.Success. An empty address, a
        /// timeout, a non-success status and every caught exception all yield false.
        /// </summary>
        public static bool PingAddress(string ipString, params int[] timeout) {

            // Ping the host
            Ping pingSender = new Ping();
            PingOptions options = null;
            byte[] buffer;
            PingReply reply = null;

            // Only the first element of the params array is used, and only when it is positive.
            // PingAddress(h, 500) waits 500 ms, while PingAddress(h) or PingAddress(h, 0) falls
            // back to the configured default.
            int PingTimeout = DEFAULT_PING_TIMEOUT;

            if( ipString.IsEmpty()) {
                Log.LogError("Invalid IP string, '{0}'.", ipString);
                return false;
            }

            try {
                if( timeout != null &&
                    timeout.Length > 0 &&
                    timeout[0] > 0 ) {
                    PingTimeout = timeout[0];
                }

                // Create data buffer
                options = new PingOptions();
                // With DontFragment set, the fixed payload must cross the path in one piece for
                // the ping to succeed.
                options.DontFragment = true;
                buffer = Encoding.ASCII.GetBytes(PING_DATA);

                // Ping.Send blocks the calling thread for up to PingTimeout milliseconds.
                reply = pingSender.Send(ipString, PingTimeout, buffer, options);
                if (reply != null) {
                    if (reply.Status == IPStatus.Success) {
                        return true;
                    }
                }
            }
            catch(ThreadAbortException) {
                // ignore, windows abort ping thread that has been terminated
            }
            catch(NullReferenceException ) {
                // ignore, reply didn't receieved, timeout
            }
            catch(PingException e) {
                // ignore thread abort
                if(e.InnerException.GetType() != typeof(ThreadAbortException))
                    Log.LogException(e.InnerException, "({0})", ipString);
            }
            catch(Exception e) {
                Log.LogException(e, "({0})", ipString);
            }
            finally {
                // The finally block disposes the Ping on every path, including the early return
                // true inside the try.
                pingSender.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Builds a "Type::Method" label for the nearest caller outside this class. If anything
        /// throws while walking the stack, it returns an empty string instead.
        /// </summary>
        private static string GetCallingMethodName() {
            StackTrace stackTrace = new StackTrace();
            StackFrame stackFrame = null;
            string FunctionName = "";
            try {
                // The loop starts at frame 1 to skip this method's own frame, then stops at the
                // first frame whose declaring type differs from this class. If every frame belongs
                // to this class, stackFrame is left on the last frame examined.
                for (int i = 1; i < stackTrace.FrameCount; i++) {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().ReflectedType.Equals(
                          MethodBase.GetCurrentMethod().ReflectedType)) {
                        break;
                    }
                }
                // When the stack has a single frame, stackFrame is still null here; the resulting
                // exception is caught and turned into an empty name.
                FunctionName = string.Format("{0}::{1}", stackFrame.GetMethod().ReflectedType.Name, stackFrame.GetMethod().Name);
            }
            catch {
                FunctionName = "";
            }
            return FunctionName;
        }

        /// <summary>
        /// The host is pinged before every attempt, so a device that goes offline between retries
        /// makes the method throw instead of retrying. Only a TimeoutException from ConnectTo is
        /// retried. Any other exception propagates, and null is returned after three timeouts in a
        /// row.
        /// </summary>
        public static FtpClient OpenConnection(string host) {
            for (int retry = 0; retry < MAX_RETRIES; retry++) {
                if (!NxcRemoting.PingAddress(host)) {
                    Log.LogWarning("({0}) Failed to open connection, the device appears to be offline.", host);
                    throw new SocketException(10064); // system won't contain errorcode to host is down error code (device is on different subnet or off)  so just set winsock error directly.
                }

                try {
                    return FtpClient.ConnectTo(host, "admin", "admin");
                }
                catch(TimeoutException e) {
                    // The ordinal follows the attempt index: retry 0 logs "A timeout", 1 logs "A
                    // second timeout" and 2 logs "A third timeout".
                    Log.LogWarning("({0}) A {1}timeout has occurred, re-attempting connection. ({2})",
                        host,
                        0 == retry ? "" : ((1 == retry) ? "second " : "third "),
                        e.Message                        
                    );
                    continue;
                }
            }
            // Reached only when all three attempts timed out. Callers test for null before using
            // the client.
            return null;
        }

        /// <summary>
        /// Same retry and ping rules as the two-argument overload, but with caller-supplied
        /// credentials.
        /// </summary>
        public static FtpClient OpenConnection(string host, string username, string password) {
            for (int retry = 0; retry < MAX_RETRIES; retry++) {
                if (!NxcRemoting.PingAddress(host)) {
                    Log.LogWarning("({0}) Failed to open connection, the device appears to be offline.", host);
                    throw new SocketException(10064);
                }

                try {
                    return FtpClient.ConnectTo(host, username, password);
                }
                catch(TimeoutException e) {
                    Log.LogWarning("({0}) A {1}timeout has occurred, re-attempting connection. ({2})",
                        host,
                        0 == retry ? "" : ((1 == retry) ? "second " : "third "),
                        e.Message
                    );
                    continue;
                }
            }
            return null;
        }

        /// <summary>
        /// Subdirectories are visited depth-first before the directory itself is deleted. A
        /// directory that does not exist counts as success.
        /// </summary>
        public static bool RecursiveDeleteDirectory(DirectoryInfo dir) {
            DirectoryInfo[] subdirs = null;

            try {
                if (!dir.Exists)
                    return true;

                // The results of the nested calls are not checked. The outcome depends on the
                // final Delete of this directory, which also removes anything left below it.
                foreach (DirectoryInfo subdir in dir.GetDirectories()) {
                    RecursiveDeleteDirectory(subdir);
                }

                // Only IOException is caught here. Others, such as UnauthorizedAccessException,
                // propagate to the caller.
                dir.Delete(true);
                return true;
            }
            catch (IOException e) {
                Log.LogException(e, true);
            }
            return false;
        }

        /// <summary>
        /// The remote name is the bare filename, while the local copy is written to
        /// cfgRoot/filename. Returns false when the connection could not be opened, including after
        /// OpenConnection gave up with null.
        /// </summary>
        public static bool RetrieveConfigFile(string host, string cfgRoot, string filename) {
            try {
                string localFilename = Path.Combine(cfgRoot, filename);
                using (FtpClient client = OpenConnection(host)) {
                    // A null client can reach this point because OpenConnection returns null after
                    // repeated timeouts. A using statement accepts null, so Dispose is simply
                    // skipped.
                    if(client != null && client.Connected) {
                        Log.LogMessage("({0}) GET '{1}'", host, localFilename);
                        client.RetrieveFile(filename, localFilename, TransferType.Binary);
                        return true;
                    }
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e);
            }
            return false;
        }
        
        /// <summary>
        /// Every listed file is attempted over one shared connection. A file that fails is logged
        /// as a warning and skipped, so true means only that the connection was made, even if no
        /// file arrived. An empty list also returns true.
        /// </summary>
        public static bool RetrieveConfigFiles(string host, string cfgRoot, params string[] files) {
            try {
                using (FtpClient client = OpenConnection(host)) {
                    if(client != null && client.Connected) {
                        foreach(string filename in files) {
                            string localFilename = Path.Combine(cfgRoot, filename);
                            try {
                                Log.LogMessage("({0}) GET '{1}'", host, localFilename);
                                client.RetrieveFile(filename, localFilename, TransferType.Binary);
                            }
                            catch (Exception e) {
                                Log.LogWarning("({0}) {1}", host, e.Message);
                            }
                        }
                        return true;
                    }
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e);
            }
            return false;
        }

        /// <summary>
        /// Fetches every name in RETRIEVE_FILES into cfgRoot in one connection, with the
        /// partial-failure rules of RetrieveConfigFiles.
        /// </summary>
        public static bool GetLinuxConfig(string host, string cfgRoot) {
            return RetrieveConfigFiles(
                host,
                cfgRoot,
                RETRIEVE_FILES
            );
        }

        /// <summary>
        /// Removes cfgRoot/tmp and everything below it. Returns true when the folder is already
        /// absent.
        /// </summary>
        public static bool DeleteTmpFilesDir(string cfgRoot) {
            return RecursiveDeleteDirectory(new DirectoryInfo(Path.Combine(cfgRoot, TMP_DIR)));
        }

        /// <summary>
        /// Unpacks cfgRoot/files.tar.gz. The result is whatever TarGzArchive.Extract reports, and
        /// exceptions from opening the archive are not caught here.
        /// </summary>
        public static bool ExtractConfigFiles(string cfgRoot) {
            using (TarGzArchive archive = new TarGzArchive(Path.Combine(cfgRoot, FILES_TAR_GZ))) {
                return archive.Extract();
            }
        }

        /// <summary>
        /// Copies every *.jpg found under cfgRoot/tmp/config/files into the share's wallpapers
        /// folder. If that folder is missing, files.tar.gz is unpacked first. Returns true once the
        /// copy loop has run, even if individual copies failed.
        /// </summary>
        public static bool GetLinuxWallpaper(string cfgRoot) {

            bool ret = false;
            string sharePath = ShareSettings.Instance.SharePath;
            string destPath = "";
            DirectoryInfo  sourceDir     = new DirectoryInfo(Path.Combine(cfgRoot, TMP_CONFIG_FILES_DIR));

            try {
                // The method returns before impersonating when the share is reported inaccessible,
                // so no directory is created in that case.
                if(!ShareSettings.Instance.ShareAccessible) {
                    Log.LogError("Unable to access share path \"{0}\".", sharePath);
                    return false;
                }
                using (WinImpersonation wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password)) {
                    // Impersonation is needed only for a UNC path on another machine. Local paths
                    // and local UNC paths are used under the current identity, and disposing the
                    // WinImpersonation ends the scope either way.
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath)) {
                        try {
                            wi.NetImpersonate();
                        }
                        catch(Exception e) {
                            Log.LogException((Exception)e, true);
                            return false;
                        }
                    }

                    destPath = Path.Combine(sharePath, WALLPAPERS_REPOSITORY);
                    if (!Directory.Exists(destPath)) {
                        Directory.CreateDirectory(destPath);
                    }

                    // Extraction is attempted only when the source folder is missing. If the
                    // folder exists but holds no .jpg files, the loop copies nothing and the
                    // method still succeeds.
                    if(!sourceDir.Exists && !ExtractConfigFiles(cfgRoot)) {
                        Log.LogError("Failed to extract configuration files.");
                        return false;
                    }

                    foreach (FileInfo filePath in sourceDir.GetFiles(WP_EXT)) {
                        string destPathToFile = Path.Combine(destPath, filePath.Name);

                        // Existing repository files are never replaced, so a wallpaper with the
                        // same name is skipped with a warning. The overwrite flag on Copy matters
                        // only if a file appears between this check and the copy.
                        if (!File.Exists(destPathToFile)) {
                            try {
                                File.Copy(filePath.FullName, destPathToFile, true);
                            }
                            catch (IOException e) {
                                Log.LogException(
                                    (Exception)e, true,
                                    "Error copying wallpaper file '{0}' to the repository '{1}'.",
                                    filePath.Name, destPath
                                    );
                            }
                        }
                        else {
                            Log.LogDebug(
                                Level.Warning,
                                "Wallpaper '{0}' already exists and will not be copied to the repository '{1}'.",
                                filePath.Name, destPath
                                );
                        }
                    }
                }
                // Reached after the loop whatever happened to individual copies. Those failures
                // were logged inside the loop, not reported through the return value.
                ret = true;
            }
            catch (Exception e) {
                Log.LogException(e);
            }

            return ret;
        }        
        
        /// <summary>
        /// Upload counterpart of RetrieveConfigFile: it reads cfgRoot/filename and stores it on the
        /// device under the bare filename.
        /// </summary>
        public static bool SendConfigFile(string host, string cfgRoot, string filename) {
            try {
                string localFilename = Path.Combine(cfgRoot, filename);
                using (FtpClient client = OpenConnection(host)) {
                    if(client != null && client.Connected) {
                        Log.LogMessage("({0}) PUT '{1}'", host, localFilename);
                        client.SendFile(localFilename, filename, TransferType.Binary);
                        return true;
                    }
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e);
            }
            return false;
        }

        /// <summary>
        /// Upload counterpart of RetrieveConfigFiles. A per-file failure is logged as an error but
        /// does not stop the loop or change the true result, once the connection is open.
        /// </summary>
        public static bool SendConfigFiles(string host, string cfgRoot, string[] files) {
            try {
                using (FtpClient client = OpenConnection(host)) {
                    if(client != null && client.Connected) {
                        foreach(string filename in files) {
                            string localFilename = Path.Combine(cfgRoot, filename);
                            try {
                                Log.LogMessage("({0}) PUT '{1}'", host, localFilename);
                                client.SendFile(localFilename, filename, TransferType.Binary);
                            }
                            catch (Exception e) {
                                Log.LogError("({0}) {1}", host, e.Message);
                            }
                        }
                        return true;
                    }
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e);
            }
            return false;
        }

        /// <summary>
        /// Copies the wallpaper named wpFilename from the share's wallpapers folder into
        /// cfgRoot/tmp/config/files, creating that folder when needed. The copy is then ready for
        /// PackConfigFiles to put into files.tar.gz.
        /// </summary>
        public static bool SetLinuxWallpaper(string cfgRoot, string wpFilename) {

            bool ret = false;
            string sharePath = ShareSettings.Instance.SharePath;
            string destPath = "";
            DirectoryInfo cfgDir = new DirectoryInfo(Path.Combine(cfgRoot, TMP_CONFIG_FILES_DIR));
            FileInfo sourceFile = null;

            try {
                // Only cfgRoot itself must exist; the tmp/config/files path below it is created
                // later if absent.
                if(!Directory.Exists(cfgRoot)) {
                    Log.LogError("Client configuration directory '{0}' does not exist.", cfgRoot);
                    return false;
                }

                if (!ShareSettings.Instance.ShareAccessible) {
                    Log.LogError("Unable to access share path \"{0}\".", sharePath);
                    return false;
                }

                using (WinImpersonation wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password)) {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath)) {
                        try {
                            wi.NetImpersonate();
                        }
                        catch(Exception e) {
                            Log.LogException((Exception)e, true);
                            return false;
                        }
                    }

                    destPath = Path.Combine(sharePath, WALLPAPERS_REPOSITORY);
                    if (!Directory.Exists(destPath)) {
                        Directory.CreateDirectory(destPath);
                    }

                    // Here the share repository is the source, the reverse of GetLinuxWallpaper.
                    sourceFile = new FileInfo(Path.Combine(destPath, wpFilename));
                    if(!sourceFile.Exists) {
                        Log.LogError("Wallpaper file '{0}' does not exist.", sourceFile.FullName);
                        return false;
                    }
                    if(!cfgDir.Exists) {
                        cfgDir.Create();
                    }

                    // A wallpaper with the same name already in the configuration folder is left
                    // as it is, and the method still returns true.
                    string destPathToFile = Path.Combine(cfgDir.FullName, sourceFile.Name);
                    if (!File.Exists(destPathToFile)) {
                        try {
                            File.Copy(sourceFile.FullName, destPathToFile, true);
                        }
                        catch (IOException e) {
                            Log.LogException(
                                (Exception)e, true,
                                "Error copying wallpaper file '{0}' to the configuration path '{1}'.",
                                sourceFile.Name, cfgDir.FullName
                                );
                        }
                    }
                    else {
                        Log.LogDebug(
                            Level.Warning,
                            "Wallpaper '{0}' already exists and will not be copied to the configuration path '{1}'.",
                            sourceFile.Name, cfgDir.FullName
                            );
                    }
                }
                ret = true;
            }
            catch (Exception e) {
                Log.LogException(e);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Archives cfgRoot/tmp as a single entry named "tmp" into cfgRoot/files.tar.gz, the layout
        /// that ExtractConfigFiles and the wallpaper methods rely on.
        /// </summary>
        public static bool PackConfigFiles(string cfgRoot) {
            DirectoryInfo sourceDir = new DirectoryInfo(Path.Combine(cfgRoot, TMP_DIR));
            try {
                using (TarGzArchive archive = new TarGzArchive(Path.Combine(cfgRoot, FILES_TAR_GZ))) {
                    if (archive.CreateFrom(new TarGzAddItemInfo[] { new TarGzAddItemInfo(sourceDir.Name, sourceDir.FullName) })) {
                        // The tmp folder is deleted only after the archive was created
                        // successfully. On failure it is left in place for inspection or a retry.
                        sourceDir.ForceDelete();
                        return true;
                    }
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", cfgRoot, e);
            }
            return false;
        }

        /// <summary>
        /// Pushes SEND_FILES from cfgRoot to the device. Run PackConfigFiles first so that
        /// files.tar.gz reflects the edited tmp folder.
        /// </summary>
        public static bool SetLinuxConfig(string host, string cfgRoot) {
            return SendConfigFiles(
                host,
                cfgRoot,
                SEND_FILES
            );
        }

        /// <summary>
        /// Fetches midreg.reg from the FTP root of the device and saves it locally as
        /// cfgRoot/registry.reg. It uses FtpWebRequest with the default download method rather than
        /// FtpClient.
        /// </summary>
        public static bool GetWinCEConfig(string host, string cfgRoot) {
            string filename = Path.Combine(cfgRoot, WINCE_REGISTRY);

            FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(String.Format("ftp://{0}/{1}", host, WINCE_MIDREG));

            if(MgrSettings.Instance.BypassProxy) {
                request.Proxy = null;
            }

            request.Credentials = new NetworkCredential("admin", "admin");
            request.UseBinary = true;
            // UsePassive false selects active-mode FTP, in which the device opens the data
            // connection back to this machine.
            request.UsePassive = false;
            Log.LogMessage("Downloading '{0}'...", request.RequestUri);

            // A file-unavailable reply or a WebException waits 2 seconds and counts as one of
            // three attempts. A SocketException or any other exception ends the loop at once, and
            // any other reply status fails immediately.
            for(int retry = 0; retry < MAX_RETRIES; retry++) {
                try {

                    using (FtpWebResponse response = (FtpWebResponse)request.GetResponse()) {
                        if(FtpStatusCode.ActionNotTakenFileUnavailable == response.StatusCode) {
                            System.Threading.Thread.Sleep(2000);
                            continue;
                        }
                        else if(FtpStatusCode.OpeningData != response.StatusCode) {
                            Log.LogError("({0}) GET command failed. ({1})", host, response.StatusDescription);
                            return false;
                        }

                        Stream responseStream = response.GetResponseStream();

                        using (FileStream localStream = File.Create(filename)) {
                            int bytesRead = 0;
                            byte[] buffer = new byte[2048];

                            // The response is streamed to disk in 2048-byte chunks until Read
                            // returns 0. File.Create truncates any earlier registry.reg first.
                            while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                                localStream.Write(buffer, 0, bytesRead);
                            }
                        }
                        Log.LogMessage("Downloaded '{0}' to '{1}'. ({2})", request.RequestUri, filename, response.StatusDescription);
                        return true;
                    }
                }
                catch (WebException e)
                {
                    Log.LogWarning("({0}) Exception: {1}", host, e.Message);
                    System.Threading.Thread.Sleep(2000);
                }
                catch (SocketException e) {
                    if (e.SocketErrorCode == SocketError.TimedOut) {
                        Log.LogError("({0}) Timed out.", host);
                    }
                    else {
                        Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                    }
                    break;
                }   
                catch (Exception e) {
                  Log.LogError("({0}) Exception: {1}", host, e.Message);
                  break;
                }                
            }
            return false;
        }

        /// <summary>
        /// Uploads cfgRoot/registry.reg to windows/registry.reg on the device. Success requires a
        /// ClosingData reply once the data stream has been closed.
        /// </summary>
        public static bool SetWinCEConfig(string host, string cfgRoot) {
            try {
                string filename = Path.Combine(cfgRoot, WINCE_REGISTRY);

                FtpWebRequest request = (FtpWebRequest)FtpWebRequest.Create(String.Format("ftp://{0}/windows/{1}", host, WINCE_REGISTRY));
                
                if(MgrSettings.Instance.BypassProxy) {
                    request.Proxy = null;
                }

                request.Credentials = new NetworkCredential("admin", "admin");
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.UseBinary = true;
                request.UsePassive = false;

                using (FileStream fileStrm = File.OpenRead(filename)) {
                    using (Stream ftpStrm = request.GetRequestStream()) {
                        // The whole file is loaded into one buffer sized to its length. An empty
                        // file gives Read a result of 0, so nothing is written before the response
                        // is requested.
                        byte[] buffer = new byte[fileStrm.Length];
                        if (fileStrm.Read(buffer, 0, buffer.Length) > 0) {
                            ftpStrm.Write(buffer, 0, buffer.Length);
                        }
                    }
                }

                // GetResponse is called only after the request stream has been disposed, which
                // completes the data transfer.
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse()) {
                    if(FtpStatusCode.ClosingData != response.StatusCode) {
                        Log.LogError("Failed to upload '{0}' to '{1}'. ({2})", filename, request.RequestUri, response.StatusDescription);
                        return false;
                    }
                    Log.LogMessage("Uploaded '{0}' to '{1}'. ({2})", filename, request.RequestUri, response.StatusDescription);
                    return true;
                }

            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e);
            }
            return false;
        }

        /// <summary>
        /// Opens a fresh connection, sends cmd as the argument of RETR and returns the reply.
        /// Socket errors and other non-timeout exceptions are rethrown unchanged.
        /// </summary>
        private static FtpResponse SendSimpleCmd(string host, string cmd) {
            FtpResponse response = null;
            MethodBase methodBase = MethodInfo.GetCurrentMethod();
            int number = 0;

            // The counter is compared before it is incremented. Timeouts at counts 0, 1 and 2
            // retry, and a fourth timeout at count 3 is rethrown, so there are at most four
            // attempts.
            while(true) {
                try {
                    using (FtpClient client = OpenConnection(host)) {
                        response = client.SendCommand(
                            FtpCommand.RETR,
                            cmd
                        );
                    }
                    break;
                }
                catch(SocketException e) {
                    throw (e);
                }
                catch(TimeoutException e) {
                    if(number >= MAX_RETRIES) {
                        throw (e);
                    }
                }
                catch(Exception e) {
                    throw (e);
                }
                number++;
            }

            return response;
        }

        /// <summary>
        /// Matches a single MemTotal line and captures its digits as "total".
        /// </summary>
        private static Regex rxMemTotal = new Regex(@"^MemTotal:\s*(?'total'[0-9]*).*$");
        private static Regex rxMemFree = new Regex(@"^MemFree:\s*(?'free'[0-9]*).*$");
        /// <summary>
        /// Multiline mode lets ^ and $ match at line breaks. The explicit \n requires the MemFree
        /// line to follow the MemTotal line directly; for "MemTotal: 1024000 kB\nMemFree: 512000
        /// kB" the groups are total=1024000 and free=512000.
        /// </summary>
        private static Regex rxMemInfoFile = new Regex(@"(^MemTotal:\s*(?'total'[0-9]*).*$)\n(^MemFree:\s*(?'free'[0-9]*).*$)", RegexOptions.Multiline);
        /// <summary>
        /// Parses the one-line reply that such devices return. For "226 OK, MemInfo: total 2097152,
        /// available 1048576, x" the groups are total=2097152 and free=1048576. A comma must follow
        /// the free value.
        /// </summary>
        private static Regex rxMemInfoResponse = new Regex(@"^.*OK, MemInfo: total (?'total'[0-9]*), available (?'free'[0-9]*),(.*)$");
        /// <summary>
        /// Returns {total, free}, or null when every attempt failed. The source depends on the
        /// server greeting: devices whose greeting contains "WT-" answer a RETR command, and the
        /// rest serve a file that is read and matched line by line.
        /// </summary>
        public static int[] GetMemInfo(string host, string cfgRoot) {
            FtpResponse response = null;
            string memInfo = "";
            List<string> colValues = new List<string>();
            Match colmatch = null;
            int[] memInfoKb = new int[2];
            // The loop runs with i from 0 through MAX_RETRIES, so there are up to four attempts. A
            // reply or file that does not match also falls through to the next attempt.
            for (int i = 0; i <= MAX_RETRIES; i++) {

                try {

                    using(FtpClient client = OpenConnection(host))
                    {
                        if( client != null &&
                            client.Connected ) {
                            if (client.ServerResponse.Message.Contains("WT-")) {
                                response = client.SendCommand(
                                    FtpCommand.RETR,
                                    MEM_INFO
                                );

                                if (response != null &&
                                    response.Code == StatusCode.ClosingData &&
                                    (colmatch = rxMemInfoResponse.Match(response.Message)).Success
                                    ) {
                                    // In this branch both values are divided by 1024 with integer
                                    // division, so 2097152 becomes 2048 and 1048577 becomes 1024.
                                    memInfoKb[0] = int.Parse(colmatch.Groups["total"].Value) / 1024;
                                    memInfoKb[1] = int.Parse(colmatch.Groups["free"].Value) / 1024;
                                    Log.LogDebug("({0}) RAM Total: {1}, RAM Free: {2}", host, memInfoKb[0], memInfoKb[1]);
                                    return memInfoKb;
                                }
                            }
                            else {

                                // In this branch the values are stored as parsed, with no
                                // division.
                                if (!string.IsNullOrWhiteSpace(memInfo = client.ReadFileToEnd(MEM_INFO))) {
                                    if ((colmatch = rxMemInfoFile.Match(memInfo)).Success) {
                                        memInfoKb[0] = int.Parse(colmatch.Groups["total"].Value);
                                        memInfoKb[1] = int.Parse(colmatch.Groups["free"].Value);
                                        Log.LogDebug("({0}) RAM Total: {1}, RAM Free: {2}", host, memInfoKb[0], memInfoKb[1]);
                                        return memInfoKb;
                                    }
                                }
                            }
                        }
                    }

                }
                catch (TimeoutException) {
                    // A timeout retries until i reaches MAX_RETRIES. A socket error or any other
                    // exception ends the loop at once.
                    if(i >= MAX_RETRIES) {
                        Log.LogWarning("({0}) Timed out.", host);
                        break;
                    }
                }
                catch (SocketException e) {
                    if (e.SocketErrorCode == SocketError.TimedOut) {
                        Log.LogWarning("({0}) Timed out.", host);
                    }
                    else {
                        Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                    }
                    break;
                }
                catch (Exception e) {
                    Log.LogError("({0}) {1}", host, e.Message);
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Asks the device for its pending message and returns the reply lines. Returns null when
        /// the reply is not ClosingData or an exception occurs.
        /// </summary>
        private static string[] GetMessage(string host) {
            FtpResponse response = null;
            try {
                if ((response = SendSimpleCmd(host, "message")) != null) {
                    if (StatusCode.ClosingData == response.Code) {
                        return response.ToArray();
                    }
                    else {
                        Log.LogError("({0}) Failed: '{1}'", host, response.Message);
                    }
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Timed out.", host);
                }
                else {
                    Log.LogError("({0}) SocketError: {1} - {2}", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) {1}", host, e.Message);
            }
            return null;
        }

        /// <summary>
        /// Runs lockupdate, then the update-server parameter, then update, all on one connection.
        /// It then polls "message" until the device stops answering. A device that disappears after
        /// update was sent counts as success, because it is restarting.
        /// </summary>
        public static bool LinuxUpgrade(string host, string model, string server, int port) {
            FtpResponse response = null;
            int loopCount = 0;
            bool upgradeStarted = false;

            string upgradeParam = "upgsvr_" + server + "_" + port.ToString() + "_" + model;
            // FTP commands end at a line break, so a CR or LF inside the server or model value
            // would split the text into more than one command.
            if (upgradeParam.IndexOfAny(new char[] { '\r', '\n' }) >= 0) {
                Log.LogError("({0}) Invalid update server parameter.", host);
                return false;
            }

            try {
                using (FtpClient client = OpenConnection(host)) {
                    if (client != null && client.Connected) {
                    response = client.SendCommand(FtpCommand.RETR, "lockupdate");
                    if (response != null && StatusCode.ClosingData == response.Code) {
                        Log.LogMessage("({0}) {1}", host, response.Message);
                    }
                    else {
                        Log.LogError("({0}) Failed to lock client for update.{1}", host, response != null ? " (" + response.Message + ")" : "");
                        return false;
                    }

                    response = client.SendCommand(FtpCommand.RETR, upgradeParam);
                    if (response != null && StatusCode.ClosingData == response.Code) {
                        Log.LogMessage("({0}) {1}", host, response.Message);
                    }
                    else {
                        Log.LogError("({0}) Failed to set update server parameter.{1}", host, response != null ? " (" + response.Message + ")" : "");
                        return false;
                    }
                    // The flag is set before update is sent. From this point the outer
                    // SocketException handler treats a dropped or unreachable device as a finished
                    // upgrade.
                    upgradeStarted = true;
                    response = client.SendCommand(FtpCommand.RETR, "update");
                    if (response != null && StatusCode.ClosingData == response.Code) {
                        Log.LogMessage("({0}) {1}", host, response.Message);
                    }
                    else {
                        Log.LogError("({0}) Failed to initiate client update.{1}", host, response != null ? " (" + response.Message + ")" : "");
                        return false;
                    }

                    // loopCount counts consecutive polls that returned null or "No Message". Any
                    // real message resets it, and 900 empty polls in a row end the upgrade as
                    // failed. Empty polls do not sleep, so the limit counts round trips, not time.
                    while (true) {
                        if (loopCount >= 900) {
                            Log.LogError("({0}) An error has occurred during firmware upgrade or the operation has timed out.", host);
                            return false;
                        }

                        try {
                            response = client.SendCommand(FtpCommand.RETR, "message");
                            if (response == null || response.Message.Contains("No Message")) {
                                loopCount++;
                                continue;
                            }

                            Log.LogMessage("({0}) {1}", host, response.Message);

                            // A message whose reply is not ClosingData is logged and ends the
                            // upgrade as failed.
                            if (StatusCode.ClosingData != response.Code) {
                                Log.LogError("({0}) Firmware upgrade failed.{1}", host, response != null ? " (" + response.Message + ")" : "");
                                return false;
                            }

                            loopCount = 0;
                            Thread.Sleep(100);
                            continue;
                        }
                        catch (TimeoutException e) {
                            Log.LogDebug("({0}) {1}", host, e.Message);
                            // If a poll times out and the device no longer answers ping, it is
                            // taken to be rebooting into the new firmware. If it still answers,
                            // the same client is closed and reconnected, and polling resumes.
                            if (!NxcRemoting.PingAddress(host)) {
                                Log.LogMessage("({0}) Firmware upgrade finished, client restarting...", host);
                                return true;
                            }
                            else {
                                client.Close();
                                client.Connect();
                            }
                        }
                    }
                    }
                }
            }
            catch (SocketException e) {
                // After update was sent, a connection reset or a failed ping both mean the device
                // went down to restart. Before that point, any socket error is a failure.
                if (upgradeStarted && (SocketError.ConnectionReset == e.SocketErrorCode || !NxcRemoting.PingAddress(host))) {
                    Log.LogMessage("({0}) Firmware upgrade finished, client restarting...", host);
                    return true;
                }
                else {
                    Log.LogError("({0}) Firmware upgrade failed. ({1})", host, e);
                }
            }
            catch (TimeoutException e) {
                // This handler does not check upgradeStarted; a timeout from any step is treated
                // as success whenever the device no longer answers ping.
                if (!NxcRemoting.PingAddress(host)) {
                    Log.LogMessage("({0}) Firmware upgrade finished, client restarting...", host);
                    return true;
                }
                else
                {
                    Log.LogError("({0}) Firmware upgrade failed. ({1})", host, e);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Firmware upgrade failed. ({1})", host, e);
            }
            return false;
        }

        /// <summary>
        /// Polls "message" on the caller's open client at most 300 times, sleeping 100 ms after
        /// each ClosingData reply. A timeout, or the "No message returned" error, is taken as the
        /// device restarting and returns true.
        /// </summary>
        public static bool WaitForUpgradeReboot(string host, FtpClient client) {
            FtpResponse response = null;

            for (int i = 0; i < 300; i++) {
                try {
                    response = client.SendCommand(FtpCommand.RETR, "message");
                    // Unlike LinuxUpgrade, a null reply here is treated as a failure, not as an
                    // empty poll.
                    if (response == null || StatusCode.ClosingData != response.Code) {
                        Log.LogError("({0}) Firmware upgrade failed.{1}", host, response != null ? " (" + response.Message + ")" : "");
                        return false;
                    }
                    else if (!response.Message.Contains("No Message")) {
                        Log.LogMessage("({0}) {1}", host, response.Message);
                    }
                    Thread.Sleep(100);
                }
                catch (TimeoutException e) {
                    Log.LogDebug("({0}) {1}", host, e.Message);
                    Log.LogMessage("({0}) Firmware upgrade finished, client restarting...", host);
                    return true;
                }
                catch (Exception e) {
                    // Only this exact text marks a finished upgrade. Every other exception is
                    // logged and returns false.
                    if (e.Message.Contains("No message returned for this request.")) {
                        Log.LogMessage("({0}) Firmware upgrade finished, client restarting...", host);
                        return true;
                    }
                    else {
                        Log.LogDebug("({0}) {1}", host, e);
                        Log.LogError("({0}) Firmware upgrade failed. ({1})", host, e);
                        return false;
                    }
                }
            }

            // Reached after 300 polls in which the device kept replying without going down.
            Log.LogError("({0}) An error occurred during firmware upgrade or the operation has timed out.", host);
            return false;
        }

        /// <summary>
        /// Sends defpar through SendSimpleCmd and succeeds only on a ClosingData reply. A timeout
        /// surfaces here after SendSimpleCmd has used its four attempts.
        /// </summary>
        public static bool Factory(string host) {
            FtpResponse response = null;
            try {
                response = SendSimpleCmd(host, "defpar");
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) Factory default failed.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Factory default timed out.", host);
                }
                else {
                    Log.LogError("({0}) Factory default failed. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Factory default failed. ({1})", host, e);
            }
            return false;                
        }

        /// <summary>
        /// The command depends on the device type: startvnc for WinCE and startrfb otherwise.
        /// Success requires a ClosingData reply.
        /// </summary>
        public static bool StartShadowing(string host, bool wince) {
            string cmd = wince ? "startvnc" : "startrfb";
            FtpResponse response = null;
            try {
                response = SendSimpleCmd(host, cmd);
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) Failed to start VNC shadowing.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Start VNC shadowing timed out.", host);
                }
                else {
                    Log.LogError("({0}) Failed to start VNC shadowing. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Failed to start VNC shadowing. ({1})", host, e);
            }
            return false;
        }

        /// <summary>
        /// The wince flag is not consulted; stoprfb is sent for both device types.
        /// </summary>
        public static bool StopShadowing(string host, bool wince) {
            FtpResponse response = null;

            try {
                response = SendSimpleCmd(host, "stoprfb");
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) Failed to stop VNC shadowing.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Stop VNC shadowing timed out.", host);
                }
                else {
                    Log.LogError("({0}) Failed to stop VNC shadowing. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Failed to stop VNC shadowing. ({1})", host, e);
            }
            return false;
        }

        /// <summary>
        /// Sends freeze through SendSimpleCmd, with the same ClosingData rule and logging pattern
        /// as the other single-command wrappers.
        /// </summary>
        public static bool Freeze(string host) {
            string cmd = "freeze";
            FtpResponse response = null;

            try {
                response = SendSimpleCmd(host, cmd);
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) Failed freeze command.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Freeze command timed out.", host);
                }
                else {
                    Log.LogError("({0}) Failed freeze command. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Failed freeze command. ({1})", host, e);
            }
            return false;
        }

        /// <summary>
        /// Sends reboot when the flag is true and poweroff otherwise. Success means only that the
        /// device acknowledged the command with ClosingData.
        /// </summary>
        public static bool SystemShutdown(string host, bool reboot) {
            string cmd = reboot ? "reboot" : "poweroff";
            FtpResponse response = null;

            try {
                response = SendSimpleCmd(host, cmd);
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) System shutdown failed.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) System shutdown timed out.", host);
                }
                else {
                    Log.LogError("({0}) System shutdown failed. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) System shutdown failed. ({1})", host, e);
            }
            return false;                
        }


        /// <summary>
        /// Sends closeall through SendSimpleCmd. True means the device acknowledged the command
        /// with ClosingData.
        /// </summary>
        public static bool CloseSessions(string host) {
            FtpResponse response = null;

            try {
                response = SendSimpleCmd(host, "closeall");
                if (response == null || StatusCode.ClosingData != response.Code) {
                    Log.LogError("({0}) Close sessions failed.{1}", host, response != null ? " (" + response.Message + ")" : "");
                    return false;
                }
                else {
                    Log.LogMessage("({0}) {1}", host, response.Message);
                    return true;
                }
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.TimedOut) {
                    Log.LogError("({0}) Close sessions timed out.", host);
                }
                else {
                    Log.LogError("({0}) Close sessions failed. (SocketError: {1} - {2})", host, e.SocketErrorCode, e.Message);
                }
            }
            catch (Exception e) {
                Log.LogError("({0}) Close sessions failed. ({1})", host, e);
            }
            return false;                
        }
    }
}
