/*
 * Manages Linux thin-client agents from the server side, mostly by sending JSON-RPC requests
 * through MgrJsonRpcServer and blocking until a reply arrives or a timeout passes. Each request
 * builds an endpoint from the connection's host address and HttpWsPort and passes a fresh state
 * object that holds a ManualResetEvent. A handler copies the reply's fields into that state and
 * signals the event, while the caller waits 10, 20 or 60 seconds with WaitOne and then reads the
 * state. The action methods look up the client in MgrThinClient and AgentConnections, refuse or
 * throw when another task holds the client's lock, and take and release their own lock around the
 * device call. Firmware upgrades record progress in the thin-client operation table, and support
 * bundles and assets move between the device and the configured share. Local helpers build
 * repository paths, delete folder trees with retries, list folders as text and hash files with MD5
 * or SHA-512.
 */
#region usings
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.JsonRpc;
using Brimelio.Manager.Server.JsonRpc.Objects;
using static Brimelio.Manager.Server.TC.TtcAgentManager;
#endregion

namespace Brimelio.Manager.Server.TC
{
    class TtcAgentManager
    {
        /// <summary>
        /// Lock tag that FirmwareUpgrade passes to both LockId and UnlockId; the same string has to
        /// be used in both calls so that the finally block releases the lock the upgrade took.
        /// </summary>
        public const string FW_UPGRADE_LOCK_TAG = "FirmwareUpgrade";

        private static Mutex _getConfigMutex = new Mutex();
        private static Mutex _sendConfigMutex = new Mutex();
        private static Mutex _findFwHostMutex = new Mutex();

        /// <summary>
        /// Matches text such as "&lt;12&gt;message", capturing the digits between the angle
        /// brackets as code and the rest of the line as msg.
        /// </summary>
        private static Regex rxUpgLogEntry = new Regex(@"<(?'code'\d+)>(?'msg'.+)");
        /// <summary>
        /// Matches "word: name" pairs, capturing the first word as secured and the second as name;
        /// \s allows exactly one whitespace character after the colon.
        /// </summary>
        private static Regex rxMethodEntry = new Regex(@"(?'secured'\w+):\s(?'name'\w+)");

        /// <summary>
        /// Read once from the settings singleton when the type is first initialized, so later
        /// changes to DiscoveryTimeout do not reach this field.
        /// </summary>
        private static int _timeout = MgrSettings.Instance.DiscoveryTimeout;

        // File Transfers
        public static Dictionary<string, TccFileTransfer> tccFileTransfers = new Dictionary<string, TccFileTransfer>();

        /// <summary>
        /// Per-call state for a getinfo request. getinfoResponseHandler stores the decoded SysInfo
        /// in si and then signals, and GetInfo reads si only after WaitOne succeeds, because si
        /// stays null until a reply has been handled.
        /// </summary>
        private class GetinfoResponse
        {
            public ManualResetEvent oSignalEvent;
            public SysInfo si;

            public GetinfoResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// State for the command-style requests sent by _Shutdown, _Factory and _Upgrade. The event
        /// starts unsignalled and result starts false, so a caller whose wait times out reads false
        /// without any extra check.
        /// </summary>
        private class CommandResponse
        {
            public ManualResetEvent oSignalEvent;
            public bool result;
            public string errcode;
            public string errmessage;

            public CommandResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
                result = false;
            }
        }

        /// <summary>
        /// Filled by supportBundleResponseHandler. filename, hash, size and id are copied only when
        /// the device reports result true, and SupportBundle then passes them to
        /// DownloadFileInChunks to fetch and verify the bundle.
        /// </summary>
        private class SupportBundleResponse
        {
            public ManualResetEvent oSignalEvent;
            public bool result;
            public string errcode;
            public string errmessage;
            public string filename;
            public string hash;
            public int size;
            public string id;

            public SupportBundleResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
                result = false;
            }
        }
        
        /// <summary>
        /// _SetSecret returns this object whether or not a reply arrived, so result false covers a
        /// refusal, a timeout and a send failure alike.
        /// </summary>
        public class SetSecretResponse
        {
            public ManualResetEvent oSignalEvent;
            public bool result;
            public string errcode;
            public string errmessage;

            public SetSecretResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
                result = false;
            }
        }

        /// <summary>
        /// PollForFirmwareUpdateStatus sets TimedOut only while Success is false, so the two flags
        /// are never true together.
        /// </summary>
        public class FirmwareUpdateResult
        {
            public bool Success { get; set; }       // Indicates whether the firmware update succeeded.
            public bool TimedOut { get; set; }      // Indicates whether the polling operation timed out.
        }

        /// <summary>
        /// Filled by the lambda in CheckFirmwareUpdateStatus, which captures this object directly
        /// instead of going through response.State. The fields taken from data (description,
        /// success, status, version, target and completedAt) are set only when result is true and a
        /// data object is present.
        /// </summary>
        private class FirmwareUpdateStatus
        {
            public ManualResetEvent oSignalEvent;
            public bool result;
            public string errcode;
            public string errmessage;
            public string description;
            public string completedAt;
            public bool success;
            public string status;
            public string version;
            public string target;

            public FirmwareUpdateStatus()
            {
                oSignalEvent = new ManualResetEvent(false);
                result = false;
            }
        }

        /// <summary>
        /// State for requests whose reply carries only a boolean result field: sethostname, delete,
        /// uploadasset and deletefiles.
        /// </summary>
        private class GetBoolResponse
        {
            public ManualResetEvent oSignalEvent;
            public bool result;

            public GetBoolResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// json holds the reply's config token turned back into JSON text, and allowed holds the
        /// reply's allowed flag.
        /// </summary>
        private class GetConfigResponse
        {
            public ManualResetEvent oSignalEvent;
            public string json;
            public bool result;
            public bool allowed;

            public GetConfigResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// property and message name the setting the device rejected and its reason; SetConfig logs
        /// them when result is false.
        /// </summary>
        private class SetConfigResponse
        {
            public ManualResetEvent oSignalEvent;
            public bool result;
            public string property;
            public string message;

            public SetConfigResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// This class and the three after it create their event as a get-only property at
        /// construction. The data property stays null until the matching handler sets it, just
        /// before it signals.
        /// </summary>
        private class GetActivityLogsResponse
        {
            public JArray Logs { get; set; }
            public ManualResetEvent oSignalEvent { get; } = new ManualResetEvent(false);
        }

        private class GetAssetLogContentResponse
        {
            public JArray SupportBundle { get; set; }
            public ManualResetEvent oSignalEvent { get; } = new ManualResetEvent(false);
        }

        private class DeleteSupportBundleResponse
        {
            public string Status { get; set; }
            public ManualResetEvent oSignalEvent { get; } = new ManualResetEvent(false);
        }

        private class GetSupportBundleListResponse
        {
            public JArray SupportBundleList { get; set; }
            public ManualResetEvent oSignalEvent { get; } = new ManualResetEvent(false);
        }

        private class GetRequestSupportBundleResponse
        {
            public JObject Response { get; set; }
            public ManualResetEvent oSignalEvent { get; } = new ManualResetEvent(false);
        }

        /// <summary>
        /// One instance is reused for every chunk of a single download. The handler overwrites
        /// chunk and size on each reply, so the caller has to consume them before it sends the next
        /// request.
        /// </summary>
        private class DowloadFilesInChunkResponse
        {
            public ManualResetEvent oSignalEvent;
            public string chunk;
            public int size;
            public bool result;

            public DowloadFilesInChunkResponse()
            {
                oSignalEvent = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// Both overloads return false without contacting host.
        /// </summary>
        public static bool IsAlive(string host, int timeout) { return false; /* Linux variant does not use these, placeholder to maintain compatibility */ }
        public static bool IsAlive(string host) { return false;/* Linux variant does not use these, placeholder to maintain compatibility */ }

        /// <summary>
        /// Hands the reply's sysinfo to the waiting GetInfo thread. If the reply has no sysinfo
        /// key, the indexer yields null and ToObject throws before Set, so GetInfo waits the full
        /// 10 seconds and returns null.
        /// </summary>
        private static void getinfoResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            GetinfoResponse cbState = (GetinfoResponse)response.State;
            cbState.si = result["sysinfo"].ToObject<SysInfo>();
            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Asks the agent for its system information and converts it into a TtcProduct. The request
        /// goes to the connection's host on HttpWsPort with the connection id as tcid. Null is
        /// returned when the send is refused, when no reply arrives within 10 seconds, or on any
        /// exception; a WebException is logged at debug level and any other exception through the
        /// normal exception log.
        /// </summary>
        public static TtcProduct GetInfo(ConnectionInfo connInfo)
        {
            TtcProduct ret = null;

            //return JSON from remote HTTP endpoint
            Action<AsyncJsonRequestContext> responseCb = getinfoResponseHandler;
            try
            {
                GetinfoResponse cbState = new GetinfoResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                // SendJsonRpcRequest returns false when the request cannot be sent. Otherwise the
                // handler runs later and signals cbState, and this thread blocks for at most 10
                // seconds.
                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getinfo", new Dictionary<string, object> { ["tcid"] = connInfo.Id }, responseCb, cbState))
                {

                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();

                        ret = new TtcProduct();
                        ret.Id = cbState.si.Id;
                        ret.MAC = cbState.si.MAC;
                        ret.Name = cbState.si.Name;
                        ret.Model = cbState.si.Model;
                        ret.FirmwareVersion = cbState.si.FirmwareVersion;
                        ret.InetAddr = cbState.si.InetAddr;

                        int hdcap = 0;
                        // Missing or non-numeric capacity leaves hdcap at 0; for example "500"
                        // gives 500 and "500GB" gives 0.
                        int.TryParse(cbState.si.HDCapacity, out hdcap);
                        ret.HDCapacity = hdcap;

                        // A reply proves the device is reachable, so the alive flag is set both on
                        // the passed connection and in the AgentConnections registry.
                        connInfo.Alive = true;
                        AgentConnections.UpdateConnectionAliveStatus(connInfo.Id, connInfo.Alive);

                        ret.FwHostPath = cbState.si.FwHostPath;
                    }
                }
            }
            catch (WebException wex)
            {
                ServerLog.LogException(Level.Debug, wex, false, "({0})", connInfo.Id);
                return null;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0})", connInfo.Id);
                return null;
            }

            return ret;
        }

        /// <summary>
        /// The output text is empty when it is tested, so this returns null without using host, and
        /// RefreshWsClient then takes its memory figures from HwString.
        /// </summary>
        public static TtcMemInfo GetMemInfo(string host)
        {
            string output = "";

            if (output.IsEmpty())
                return null;

            return TtcMemInfo.Parse(output);
        }

        public static int GetIdleTime(string host)
        {
            // Linux variant stubbed out for now.
            return -1;
        }

        public static List<XPropSignature> GetXpropList(string host)
        {
            // Linux variant stubbed out for now.
            return new List<XPropSignature>();
        }

        public static string GetXprop(string host, XPropSignature sig)
        {
            // Linux variant stubbed out for now.
            return "";
        }

        /// <summary>
        /// Builds "&lt;executable folder&gt;\repository\&lt;id&gt;\" with a trailing backslash so
        /// callers can append file names directly. The folder is created on disk unless
        /// createIfNotExist is false.
        /// </summary>
        public static string GetConfigPath(string id, bool createIfNotExist = true)
        {
            string repRoot = string.Format(@"{0}\repository\{1}\", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), id);

            if (createIfNotExist && !Directory.Exists(repRoot))
                Directory.CreateDirectory(repRoot);

            return repRoot;
        }

        /// <summary>
        /// Uses the same layout as GetConfigPath, but the last segment comes from
        /// Path.GetRandomFileName, so each call gives a new folder name made of eight characters, a
        /// dot and three more characters.
        /// </summary>
        public static string GetTempConfigPath(bool createIfNotExist = true)
        {
            string repRoot = string.Format(@"{0}\repository\{1}\", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.GetRandomFileName());

            if (createIfNotExist && !Directory.Exists(repRoot))
                Directory.CreateDirectory(repRoot);

            return repRoot;
        }

        #region Internal commands

        /// <summary>
        /// Copies result, errcode and errmessage from the reply into the CommandResponse and then
        /// signals. If the reply has no result key, reading Value on the null token throws before
        /// Set, and the caller sees a timeout with result still false.
        /// </summary>
        private static void commandResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            JValue result = (JValue)jobj["result"];
            JValue errcode = (JValue)jobj["errcode"];
            JValue errmessage = (JValue)jobj["errmessage"];

            CommandResponse cbState = (CommandResponse)response.State;
            cbState.result = (bool)result.Value;
            cbState.errcode = (string)errcode.Value;
            cbState.errmessage = (string)errmessage.Value;
            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Sends the "command" method with "reboot" or "power-off" and uses timeout as the delay,
        /// then waits up to 60 seconds. The return value is the result the device reported. A
        /// refused send, a timeout or any exception gives false, and this includes a null connInfo,
        /// because building the endpoint then throws inside the catch.
        /// </summary>
        private static bool _Shutdown(ConnectionInfo connInfo, bool reboot, int timeout = 0)
        {
            Action<AsyncJsonRequestContext> responseCb = commandResponseHandler;

            string request = reboot ? "reboot" : "power-off";

            bool ret = false;
            bool comError = false;

            try
            {
                CommandResponse cbState = new CommandResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "command", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["command"] = request, ["delay"] = timeout }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(60000))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;
                    }
                }
                else comError = true;
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Always reads result, errcode and errmessage; the bundle details are read only on
        /// success. size goes through Value&lt;int&gt;, so any integer JSON value is accepted for
        /// it.
        /// </summary>
        private static void supportBundleResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            JValue result = (JValue)jobj["result"];
            JValue errcode = (JValue)jobj["errcode"];
            JValue errmessage = (JValue)jobj["errmessage"];

            SupportBundleResponse cbState = (SupportBundleResponse)response.State;
            cbState.result = (bool)result.Value;
            cbState.errcode = (string)errcode.Value;
            cbState.errmessage = (string)errmessage.Value;

            if (cbState.result)
            {
                JValue hash = (JValue)jobj["hash"];
                JValue argsize = (JValue)jobj["size"];
                JValue filename = (JValue)jobj["filename"];
                JValue id = (JValue)jobj["id"];

                int intsize = jobj["size"].Value<int>();
                cbState.hash = (string)hash.Value;
                cbState.size = intsize;
                cbState.filename = (string)filename.Value;
                cbState.id = (string)id.Value;


            }

            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Asks the device to build a support bundle for the given window, description, file name
        /// and asset id. The state object is returned even when no reply came, so callers have to
        /// test result, which stays false after a refused send, a 60-second timeout or an
        /// exception.
        /// </summary>
        private static SupportBundleResponse _SupportBundle(ConnectionInfo connInfo, int window, string description, string filename, string assetId)
        {
            Action<AsyncJsonRequestContext> responseCb = supportBundleResponseHandler;
            bool comError = false;

            SupportBundleResponse cbState = new SupportBundleResponse();

            try
            {
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "command", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["command"] = "support-bundle", ["window"] = window, ["description"] = description, ["filename"] = filename, ["assetId"] = assetId }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(60000))
                    {
                        cbState.oSignalEvent.Reset();
                    }
                }
                else comError = true;
            }
            catch { }

            return cbState;
        }

        private static void setSecretResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            JValue result = (JValue)jobj["result"];
            JValue errcode = (JValue)jobj["errcode"];
            JValue errmessage = (JValue)jobj["errmessage"];

            SetSecretResponse cbState = (SetSecretResponse)response.State;
            cbState.result = (bool)result.Value;
            cbState.errcode = (string)errcode.Value;
            cbState.errmessage = (string)errmessage.Value;
            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Sends the "set-secret" command with the name and the value. Like _SupportBundle, it
        /// returns the state object in every case, and result stays false unless the device
        /// confirmed.
        /// </summary>
        private static SetSecretResponse _SetSecret(ConnectionInfo connInfo, string secretName, string secretValue)
        {
            Action<AsyncJsonRequestContext> responseCb = setSecretResponseHandler;
            bool comError = false;

            SetSecretResponse cbState = new SetSecretResponse();

            try
            {
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "command", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["command"] = "set-secret", ["secretName"] = secretName, ["secretValue"] = secretValue }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(60000))
                    {
                        cbState.oSignalEvent.Reset();
                    }
                }
                else comError = true;
            }
            catch { }

            return cbState;
        }

        #endregion Internal commands

        #region Network settings

        static bool _GetLanBoot(string host)
        { return false; /* Linux variant not supported */ }

        /// <summary>
        /// Sends "sethostname" and returns the boolean result from the reply; false covers a
        /// refusal, a 10-second timeout and any exception. SetComputerName updates the stored name
        /// only when this returns true.
        /// </summary>
        private static bool _SetHostName(ConnectionInfo connInfo, string hostName)
        {
            bool ret = false;

            Action<AsyncJsonRequestContext> responseCb = getBoolResponseHandler;
            try
            {
                GetBoolResponse cbState = new GetBoolResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "sethostname", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["hostname"] = hostName }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;


                    }
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Picks one of three reset commands: fullReset takes priority, then removeCfg, otherwise a
        /// plain reset. Factory passes its reboot argument as removeCfg, so Factory(id) with the
        /// defaults (fullReset false, reboot true) sends "soft-factory", while Factory(id, false,
        /// false) sends "factory-reset". The reply is waited for up to 60 seconds.
        /// </summary>
        private static bool _Factory(ConnectionInfo connInfo, bool fullReset = false, bool removeCfg = false)
        {
            Action<AsyncJsonRequestContext> responseCb = commandResponseHandler;

            string request = fullReset ? "full-factory" : removeCfg ? "soft-factory" : "factory-reset";

            bool ret = false;

            try
            {
                CommandResponse cbState = new CommandResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "command", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["command"] = request }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(60000))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;
                    }
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// _Freeze and the XML-config, shadowing and file-copy members below all return false
        /// without sending any request.
        /// </summary>
        static bool _Freeze(string host)
        { return false; /* Linux variant not supported */ }

        static bool _CleanXmlConfigConns(string host, params string[] pathes)
        { return false; /* Linux variant not supported */ }

        static bool _CommitXmlConfig(string host, bool clearConns = true)
        { return false; /* Linux variant not supported */ }

        static bool _Shadowing(string host, bool enable)
        { return false; /* Linux variant not supported */ }

        //copy single file from / target
        private static bool _GetConfigFile(string host, string localpath, string filename, bool usingWsRelay = false)
        { return false; /* Linux variant not supported */ }

        private static bool _GetTar(string host, string localpath, string filename, bool usingWsRelay = false)
        { return false; /* Linux variant not supported */ }

        private static bool _GetConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
        { return false; /* Linux variant not supported */ }

        private static bool _GetXmlConfigFiles(string host, string cfgRoot, bool usingWsRelay = false)
        { return false; /* Linux variant not supported */ }

        /// <summary>
        /// Computes an MD5 fingerprint of one file or of a whole folder tree and returns it as
        /// lowercase hex without dashes. It returns null when path is empty or names nothing on
        /// disk. For a folder, the digest covers each file's relative path and contents in sorted
        /// order, so renaming, moving or editing any file changes the result.
        /// </summary>
        static string GetMd5Hash(string path)
        {
            MD5 m = null;

            if (!path.IsEmpty())
            {
                if (Directory.Exists(path))
                {
                    // If directory, do the following...
                    List<string> list = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories).OrderBy(p => p).ToList();

                    // Sorting the paths first makes the hash independent of the order in which the
                    // file system lists entries.
                    m = MD5.Create();

                    for (int i = 0; i < list.Count; i++)
                    {
                        // Hash path
                        string r = list[i].Substring(path.Length + 1);
                        // The relative path assumes path has no trailing separator: for path
                        // "C:\cfg" and file "C:\cfg\sub\a.xml" it is "sub\a.xml". The path is
                        // lowercased before hashing, so names that differ only in case give the
                        // same digest.
                        byte[] pathBytes = Encoding.UTF8.GetBytes(r.ToLower());

                        m.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

                        // Hash contents
                        byte[] contentBytes = File.ReadAllBytes(list[i]);

                        // The last file's contents close the digest with TransformFinalBlock;
                        // earlier data goes through TransformBlock so the hash stays open for more
                        // input.
                        if (i == list.Count - 1)
                            m.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                        else
                            m.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
                    }
                }
                else if (File.Exists(path))
                {
                    m = MD5.Create();

                    // If file, do the following...
                    byte[] contentBytes = File.ReadAllBytes(path);

                    m.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
                }
            }

            // m.Hash is read only after the final block. BitConverter gives "AB-CD-..." text,
            // which becomes "abcd...", 32 hex characters for MD5.
            return m == null ? null : BitConverter.ToString(m.Hash).Replace("-", "").ToLower();
        }

        public static IPAddress _GetInetAddr(string host)
        {
            try
            {
                IPAddress addr;

                if (IPAddress.TryParse("this is a placeholder for google's ip address from the client", out addr))
                    return addr;
                else
                    return null;
            }
            catch { }

            return null;
        }
        #endregion
        /// <summary>
        /// Deletes a folder tree. Each file's attributes are reset first, because File.Delete fails
        /// on read-only files. Files at this level go first, then each subfolder through recursion,
        /// and finally the folder itself. A missing folder makes GetFiles throw, so the callers
        /// below test Directory.Exists before calling this.
        /// </summary>
        public static void DeleteDirectory(string targetDir)
        {
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            Directory.Delete(targetDir, true);
        }

        // Attempts to delete a directory.  Returns true upon success, false otherwise.
        public static bool TryDeleteDirectory(string targetPath)
        {
            try
            {
                // A folder that does not exist counts as success.
                if (Directory.Exists(targetPath))
                    DeleteDirectory(targetPath);

                return true;
            }
            catch { }

            return false;
        }

        // Deletes the /tmp/ directory under the specified configuration root.
        public static bool DeleteTmpFilesDir(string cfgRoot)
        {
            string tmpRoot = cfgRoot.AppendPath("tmp");

            // Allows up to 30 attempts one second apart when files are in use or access is denied.
            // On the 30th failure (i == 29) the exception is rethrown to the caller. Any other
            // exception is logged and the method returns false at once, as it also does when the
            // loop ends without success.
            for (int i = 0; i < 30; i++)
            {
                try
                {
                    if (Directory.Exists(tmpRoot))
                        DeleteDirectory(tmpRoot);

                    return true;
                }
                catch (IOException wex)
                {
                    if (i == 29)
                        throw wex;
                    else
                        System.Threading.Thread.Sleep(1000);
                }
                catch (UnauthorizedAccessException udaex)
                {
                    if (i == 29)
                        throw udaex;
                    else
                        System.Threading.Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true);
                    break;
                }
            }

            return false;
        }

        // This is a recursive function used to build a text file that simulates the directory listing on an agent.
        public static void BuildDirListing(DirectoryInfo dir, ref StringBuilder dirBuilder)
        {
            // Each folder is written as its full path in brackets, followed by the listings of all
            // its subfolders and then its own files, each indented by two spaces and quoted, with
            // every line ending in CRLF. For C:\r holding x.txt and subfolder s holding y.txt, the
            // lines are "[C:\r]", "[C:\r\s]", "  "y.txt"", "  "x.txt"", so a parent's files appear
            // after its subfolders' entries. Nothing is written when dir or dirBuilder is null or
            // when dir.IsEmpty() is true.
            if (dir != null && !dir.IsEmpty() && dirBuilder != null)
            {
                // Append the directory entry
                dirBuilder.Append("[" + dir.FullName + "]\r\n");

                // Drill down if there are more directories
                if (dir.HasDirectories())
                {
                    foreach (DirectoryInfo d in dir.GetDirectories())
                        BuildDirListing(d, ref dirBuilder);
                }

                // Append each file entry
                if (dir.HasFiles())
                {
                    foreach (FileInfo f in dir.GetFiles())
                        dirBuilder.Append("  \"" + f.Name + "\"\r\n");
                }
            }
        }

        #region Firmware Upgrade
        /// <summary>
        /// This method and the next report no upgrade and set gotResponse to false without sending
        /// a request.
        /// </summary>
        private static bool _UpgradeInProgress(string tcId, out bool gotResponse)
        {
            gotResponse = false;
            /* Linux does not support out-of-band upgrade */
            return false;
        }

        private static bool _UpgradePending(string tcId, out bool gotResponse)
        {
            gotResponse = false;
            /* Linux does not support out-of-band upgrade */
            return false;
        }


        /// <summary>
        /// Sends the "upgrade" method with the firmware name and the doFactory flag, and returns
        /// whether the device accepted it, waiting up to 60 seconds. A refused send is logged with
        /// the firmware first and the client id second, because of the {1},{0} placeholders. A
        /// timeout or an exception returns false without any log entry here.
        /// </summary>
        private static bool _Upgrade(ConnectionInfo connInfo, int opId, string firmware, int timeout, bool doFactory = false)
        {
            bool ret = false;

            Action<AsyncJsonRequestContext> responseCb = commandResponseHandler;
            bool comError = false;

            try
            {
                CommandResponse cbState = new CommandResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "upgrade", new Dictionary<string, object> { ["tcid"] = connInfo.Id, ["firmware"] = firmware, ["dofactory"] = doFactory }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(60000))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;
                    }
                }
                else comError = true;
            }
            catch { }

            if (comError)
            { 
                ServerLog.LogError("Firmware upgrade command failed ({1},{0})", connInfo.Id, firmware);
            }

            return ret;
        }

        // Polls for the status of a firmware update for a specified client.
        private static FirmwareUpdateResult PollForFirmwareUpdateStatus(ConnectionInfo connInfo, int opId, string firmware, bool doFactory, int pollingTimeout)
        {
            // The start time below is sent with every status request, so the device is always
            // asked about updates since polling began, and the timeout check is measured from the
            // same moment.
            bool isSuccessful = false; // Tracks success status for the firmware update.
            bool hasTimedOut = false; // Tracks if the polling operation has timed out.
            DateTime startTime = DateTime.UtcNow; // Records the time when polling starts.

            
            // Loops until the firmware update succeeds, fails, or the polling operation times out.
            while (!isSuccessful && !hasTimedOut)
            {
                // Checks the current status of the firmware update for the client.
                FirmwareUpdateStatus status = CheckFirmwareUpdateStatus(opId, connInfo, startTime);

                // Each pass ends in one of three ways. It can finish with success, with failure
                // (the exact description "Firmware update failed", or a failed status call), or it
                // records IN_PROGRESS and sleeps. Each finishing case writes its own SUCCEEDED or
                // FAILED row before breaking out.
                if (status.result)
                {
                    // Handles successful, in-progress, or failed results from the status response.
                    if (status.success)
                    {
                        // Marks the operation as successful and exits the loop.
                        isSuccessful = true;
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.SUCCEEDED,
                            "Firmware update successful on '{0}' to '{1}'. {2}, Version: {3}, Target: {4}",
                            connInfo.Id, firmware, status.description, status.version, status.target);
                        break;
                    }
                    else
                    {
                        // Handles in-progress or failed updates.
                        if (status.description == "Firmware update failed")
                        {
                            // Failure is recognized only by this exact description text. Any other
                            // description while success is false is treated as still in progress.
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Firmware update failed");
                            break; // Exits the loop if the update failed.
                        }
                        else
                        {
                            // Updates the status and waits for 15 seconds before checking again.
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.IN_PROGRESS, "{0}", status.description);
                            // With 15 seconds between polls and the 5-minute limit that
                            // FirmwareUpgrade passes, about 20 status requests are made, fewer if
                            // the status calls themselves are slow.
                            System.Threading.Thread.Sleep(15000);
                        }
                    }
                }
                else
                {
                    // Handles errors in the status response and exits the loop.
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Firmware update failed");
                    break;
                }

                // Exits the loop if the polling time has exceeded the allowed timeout.
                if ((DateTime.UtcNow - startTime).TotalMinutes > pollingTimeout)
                {
                    // The elapsed time is compared in minutes as a double, so 5.01 minutes exceeds
                    // a limit of 5. Because this runs after the sleep, the loop can run somewhat
                    // past the limit.
                    hasTimedOut = true;
                }
            }

            // Returns the results of the polling operation, including success and timeout status.
            return new FirmwareUpdateResult
            {
                Success = isSuccessful,
                TimedOut = hasTimedOut && !isSuccessful
            };
        }




        /// <summary>
        /// Performs a single getFirmwareUpdateStatus request and returns the filled status. Because
        /// the response lambda captures firmwareStatus, the CommandResponse passed as state serves
        /// only the send call. result false in the returned object means the device reported
        /// failure, the send failed, an exception occurred, or no reply came within 60 seconds. The
        /// first three cases also mark the operation FAILED here.
        /// </summary>
        private static FirmwareUpdateStatus CheckFirmwareUpdateStatus(int opId, ConnectionInfo connInfo, DateTime startTime)
        {
            // Create an instance to hold the firmware update status
            FirmwareUpdateStatus firmwareStatus = new FirmwareUpdateStatus();



            // Define the callback to handle the response from the request
            Action<AsyncJsonRequestContext> responseCb = (response) =>
            {
                JObject jobj = (JObject)response.Response.Result; // Parse the JSON response

                // Extract values from the JSON response
                JValue result = (JValue)jobj["result"];
                JValue errcode = (JValue)jobj["errcode"];
                JValue errmessage = (JValue)jobj["errmessage"];

                // Populate the firmware status with result details
                firmwareStatus.result = (bool)result.Value;
                firmwareStatus.errcode = (string)errcode.Value;
                firmwareStatus.errmessage = (string)errmessage.Value;

                // If the response indicates success, extract additional details
                if (firmwareStatus.result)
                {
                    JObject data = (JObject)jobj["data"];
                    if (data != null)
                    {
                        // Dynamically handle the "completedAt" field
                        var completedAtToken = data["completedAt"];
                        // Json.NET may already have turned ISO text into a Date token, so both the
                        // string and the Date cases are handled. Both produce the same format, in
                        // which T and Z are literal characters, and any other token leaves
                        // completedAt null.
                        if (completedAtToken != null && completedAtToken.Type == JTokenType.String && !string.IsNullOrEmpty((string)completedAtToken))
                        {
                            // Parse from string to DateTime and format for MySQL
                            firmwareStatus.completedAt = DateTime.Parse((string)completedAtToken).ToString("yyyy-MM-ddTHH:mm:ssZ");
                        }
                        else if (completedAtToken != null && completedAtToken.Type == JTokenType.Date)
                        {
                            // Handle JSON.NET auto-parsed DateTime; reformat if needed
                            firmwareStatus.completedAt = ((DateTime)completedAtToken).ToString("yyyy-MM-ddTHH:mm:ssZ");
                        }
                        else
                        {
                            // Handle null or invalid values by explicitly setting NULL
                            firmwareStatus.completedAt = null;
                        }

                        // Extract other fields from data
                        firmwareStatus.description = (string)((JValue)data["description"]).Value;
                        // These casts need data to contain each of description, success, status,
                        // version and target. A missing key throws inside the callback before Set,
                        // and the waiting thread then uses up its 60 seconds.
                        firmwareStatus.success = (bool)((JValue)data["success"]).Value;
                        firmwareStatus.status = (string)((JValue)data["status"]).Value;
                        firmwareStatus.version = (string)((JValue)data["version"]).Value;
                        firmwareStatus.target = (string)((JValue)data["target"]).Value;
                    }
                }
                else
                {
                    // Update operation status if no valid response
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, firmwareStatus.errmessage);
                }
                firmwareStatus.oSignalEvent.Set();
                return;
            };

            bool comError = false;

            try
            {
                CommandResponse cr = new CommandResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                //Convert DateTime object to xs:dateTime string and add Z at end for 'zulu'
                string startTimeString = startTime.ToString("yyyy-MM-ddTHH:mm:ssZ");

                // startTime comes from DateTime.UtcNow in the polling method, so the literal Z
                // suffix in the format matches the value's actual time zone.
                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getFirmwareUpdateStatus", new Dictionary<string, object> { ["startTime"] = startTimeString, ["tcid"] = connInfo.Id }, responseCb, cr))
                {
                    if (firmwareStatus.oSignalEvent.WaitOne(60000))
                    {
                        firmwareStatus.oSignalEvent.Reset();
                    }
                }
                else comError = true;

            }
            catch { comError = true; }

            // Send failures and exceptions both end up here: the error is logged, the operation is
            // marked FAILED, and result is forced to false so the polling loop stops.
            if (comError)
            {
                ServerLog.LogError("Firmware update status check failed ({0})", connInfo.Id);
                firmwareStatus.result = false;
                firmwareStatus.errmessage = "Firmware update status check failed.";
                DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, firmwareStatus.errmessage);
            }

            return firmwareStatus;
        }
        #endregion Firmware Upgrade

        public static bool _SetupInetAddrScript(string host, int opId = 0)
        { return false; /* Linux variant not supported */ }

        public static void TccStatus(int count, int status, string message, string tccip, int bindport)
        {
        }

        /// <summary>
        /// Pulls fresh system information from a Linux agent into the stored client record. It
        /// returns the client id on success and an empty string when any step stops it. The
        /// database must be connected before GetInfo is called, the connection must be found before
        /// the lock check, and the record is saved before the client is queued for config sync. A
        /// null GetInfo result marks the connection dead both on the passed object and in the
        /// registry.
        /// </summary>
        public static string RefreshWsClient(ConnectionInfo cInfo, bool refreshOnly = false)
        {
            IPEndPoint ipEP = cInfo.Host;

            if (MgrSettings.Instance.ExcludeLinux)
                return "";

            if (!DBConnection.Instance.Connected)
            {
                ServerLog.LogError("({0}) Unable to refresh client. Database connection not established.", ipEP);
                return "";
            }

            TtcProduct info = TtcAgentManager.GetInfo(cInfo);

            if (info == null)
            {
                ServerLog.LogWarning("({0}) Unable to refresh client. Invalid product info received.", ipEP);
                cInfo.Alive = false;
                AgentConnections.UpdateConnectionAliveStatus(cInfo.Id, false);
                return "";
            }

            try
            {
                if (!info.Id.IsEmpty())
                {
                    ThinClient wstc = MgrThinClient.Instance.Get(info.Id);
                    ConnectionInfo connInfo = AgentConnections.GetInfo(info.Id);

                    // The connection is looked up by id first, and an entry registered under the
                    // endpoint's IP text is the fallback. With neither, the refresh ends with an
                    // empty string.
                    if (connInfo == null)
                    {
                        // May be an upgrading client, try to look it up by ipstring...
                        connInfo = AgentConnections.GetInfo(IPAddressExtensions.ToSimpleString(ipEP));

                        if (connInfo == null)
                        {
                            return "";
                        }
                    }

                    // Whichever connection was found is pointed at the endpoint this refresh
                    // actually reached.
                    connInfo.Host = ipEP;
                    connInfo.AgentType = AgentType.Linux;

                    // See if this client is already locked for an outstanding command...
                    if (MgrThinClient.Instance.IsLocked(info.Id))
                    {
                        ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", info.Name, ipEP, info.Id);
                        return "";
                    }

                    ServerLog.LogDebug(Level.Info, "Refreshing Pharos device {0}, {1}, {2} ...", info.Name, info.Id, ipEP);

                    wstc.Platform = ClientPlatform.PHAROS;
                    wstc.AgentType = AgentType.Linux;
                    wstc.MAC = info.MAC.ToUpper();
                    wstc.Name = info.Name;
                    wstc.Model = info.Model;
                    wstc.VersionString = info.FirmwareVersion;
                    wstc.Authorized = true;

                    wstc.EWFState = EWFState.NotAvailable;
                    wstc.HDDCap = info.HDCapacity;
                    wstc.Timestamp = DateTime.Now;
                    // A non-empty IdleTime string is stored as text; otherwise -1 marks the idle
                    // time as unknown.
                    if (!info.IdleTime.IsEmpty())
                    {
                        wstc.IdleTimeString = info.IdleTime;
                    }
                    else
                    {
                        wstc.IdleTime = -1;
                    }

                    // GetMemInfo returns null because its output text is empty, so the HwString
                    // branch supplies the memory values from its third and fourth ';'-separated
                    // fields. For example "x;y;4096;1024" gives RAMCap 4096 and RAMFree 1024.
                    TtcMemInfo mi = TtcAgentManager.GetMemInfo(ipEP.ToString());

                    if (mi != null)
                    {
                        wstc.RAMCap = mi.MemTotal;
                        wstc.RAMFree = mi.MemFree;
                    }
                    else if (!string.IsNullOrEmpty(wstc.HwString))
                    {
                        string[] memInfoParsed = wstc.HwString.Split(';');
                        // With fewer than four fields, or with fields that do not parse as double,
                        // the RAM values keep whatever the record already held.
                        if (memInfoParsed.Length >= 4)
                        {
                            double ramCap;
                            if (double.TryParse(memInfoParsed[2], out ramCap))
                            {
                                wstc.RAMCap = ramCap;
                            }
                            double ramFree;
                            if (double.TryParse(memInfoParsed[3], out ramFree))
                            {
                                wstc.RAMFree = ramFree;
                            }
                        }
                    }

                    if (connInfo.PublicEndPoint != null)
                        wstc.LastIP = connInfo.PublicEndPoint.ToSimpleString();

                    // NetIp from the agent takes priority, and InetAddr is tried only when NetIp
                    // is empty. An unparseable NetIp does not fall back to InetAddr. In every case
                    // where no address parses, addr stays null and PrivateIP keeps its old value.
                    IPAddress addr = null;

                    //If client provides IP (expected to be from the agent for client IP privacy, the thinclient priv IP is set from the agent so it cannot be taken from the client as it may be incorrect)
                    if (!info.NetIp.IsEmpty())
                    { 
                        if (!IPAddress.TryParse(info.NetIp, out addr))
                            addr = null;
                    }
                    //it not provided, fallback to InetAddr that is expected to be set from the tcc tool
                    else if (!info.InetAddr.IsEmpty() && !IPAddress.TryParse(info.InetAddr, out addr))
                        addr = null;

                    if (addr != null)
                        wstc.PrivateIP = addr.ToString();

                    // The record is stored first. The id is then added as a logical client and,
                    // unless refreshOnly is set, queued in ConfigSyncQueue.
                    DAOThinClient.InsertOrUpdate(wstc);


                    MgrThinClient.Instance.AddLogicalClient(wstc.Id);

                    if (!refreshOnly)
                    {
                        ConfigSyncQueue.Instance.Add(wstc.Id);
                    }
                    ServerLog.LogMessage("Refreshed Linux device: {0}, {1}, {2}", wstc.Name, ipEP, wstc.Id);
                    return wstc.Id;
                }
                else
                {
                    ServerLog.LogWarning("({0}) Received an empty ID string.", ipEP);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0})", ipEP);
            }

            return "";
        }

        /// <summary>
        /// Reads only the result field; any other keys in the reply are ignored.
        /// </summary>
        private static void getBoolResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            GetBoolResponse cbState = (GetBoolResponse)response.State;
            JValue result = (JValue)jobj["result"];
            cbState.result = (bool)result.Value;
            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Sends "delete" for the given client id while holding the "Delete" lock and returns the
        /// device's boolean result, or false after a 10-second timeout. The lock is released inside
        /// the try, and again in finally only when an exception skipped that release. If the
        /// request could not be sent at all, the connection entry is removed afterwards.
        /// </summary>
        public static bool Delete(string tcid)
        {
            bool ret = false;

            bool lockSet = false;
            bool comError = false;

            if (tcid.Length == 0)
            {
                ServerLog.LogError("Client entry is null.");
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tcid);

            if (connInfo == null)
            {
                ServerLog.LogError("Client entry is not connected through TCC.");
                return false;
            }

            try
            {
                MgrThinClient.Instance.LockId(tcid, "Delete");
                lockSet = true;

                Action<AsyncJsonRequestContext> responseCb = getBoolResponseHandler;
                GetBoolResponse cbState = new GetBoolResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "delete", new Dictionary<string, object> { ["tcid"] = tcid }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;
                    }
                }
                else comError = true;

                MgrThinClient.Instance.UnlockId(tcid, "Delete");
                lockSet = false;
            }
            finally
            {
                if (lockSet)
                    MgrThinClient.Instance.UnlockId(tcid, "Delete");
            }

            //Remove connection because no way for "onChanged" to detect this via TCScan
            if (comError)
                AgentConnections.Remove(connInfo.Id, true);

            return ret;
        }

        /// <summary>
        /// The reply must contain both result and allowed. config is turned back into JSON text
        /// with ToString, which indents it.
        /// </summary>
        private static void getConfigResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            GetConfigResponse cbState = (GetConfigResponse)response.State;
            JValue result = (JValue)jobj["result"];
            cbState.result = (bool)result.Value;

            JValue allowed = (JValue)jobj["allowed"];
            cbState.allowed = (bool)allowed.Value;

            cbState.json = jobj["config"].ToString();

            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// A null client from the registry is passed on, and the other overload then logs it and
        /// returns an empty string.
        /// </summary>
        public static string GetConfig(string id, string type, out bool allowed)
        {
            return GetConfig(MgrThinClient.Instance.Get(id), type, out allowed);
        }

        /// <summary>
        /// Fetches one configuration section, chosen by type, as JSON text. An empty string means
        /// the client was null, locked by another task, not connected, or silent for 10 seconds.
        /// The client is locked under "GetConfig" while the request runs, and a send that could not
        /// be made removes its connection entry.
        /// </summary>
        public static string GetConfig(ThinClient tc, string type, out bool allowed)
        {
            string ret = "";

            bool lockSet = false;
            bool comError = false;

            allowed = false;

            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return "";
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}) ID has been locked by another task.", tc.Name, tc.Id);
                return "";
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) ConnInfo not found.", tc.Name, tc.Id);
                return "";
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, "GetConfig");
                lockSet = true;

                Action<AsyncJsonRequestContext> responseCb = getConfigResponseHandler;
                GetConfigResponse cbState = new GetConfigResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getconfig", new Dictionary<string, object> { ["tcid"] = tc.Id, ["type"] = type }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.json;
                    }
                }
                else comError = true;

                MgrThinClient.Instance.UnlockId(tc.Id, "GetConfig");
                lockSet = false;
            }
            finally
            {
                if (lockSet)
                    MgrThinClient.Instance.UnlockId(tc.Id, "GetConfig");
            }

            //Remove connection because no way for "onChanged" to detect this via TCScan
            if (comError)
                AgentConnections.Remove(connInfo.Id, true);

            return ret;
        }

        /// <summary>
        /// property and message are read so that SetConfig can log which setting the device
        /// rejected and why.
        /// </summary>
        private static void setConfigResponseHandler(AsyncJsonRequestContext response)
        {
            JObject jobj = (JObject)response.Response.Result;

            SetConfigResponse cbState = (SetConfigResponse)response.State;
            JValue result = (JValue)jobj["result"];
            cbState.result = (bool)result.Value;

            JValue code = (JValue)jobj["code"];
            JValue message = (JValue)jobj["message"];
            JValue property = (JValue)jobj["property"];

            cbState.property = (string)property.Value;
            cbState.message = (string)message.Value;

            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Resolves the id to a registered client; an unknown id returns false before any network
        /// work.
        /// </summary>
        public static bool SetConfig(string id, string json, string type, bool allowed)
        {
            ThinClient tc = MgrThinClient.Instance.Get(id);

            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            return SetConfig(tc, json, type, allowed);
        }

        /// <summary>
        /// Pushes JSON configuration of the given type to the device and returns whether the device
        /// accepted it. The checks run in this order: null client, missing connection, lock held
        /// elsewhere (which throws IdLockedException rather than returning), and offline client.
        /// Type "svg" is not sent as configuration: json then holds an asset path and HandleAsset
        /// takes over.
        /// </summary>
        public static bool SetConfig(ThinClient tc, string json, string type, bool allowed)
        {
            // Starts false, so a reply that never arrives within 10 seconds returns false.
            bool ret = false;

            bool lockSet = false;
            bool comError = false;

            if (tc == null)
            {
                ServerLog.LogError("Client entry is null.");
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}) ID has been locked by another task.", tc.Name, tc.Id);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}) Client is not online.", tc.Name, tc.Id);
                return false;
            }

            // We want to send this as an asset
            if (type == "svg")
            {
                return HandleAsset(connInfo, json, type);
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, "SetConfig");
                lockSet = true;

                Action<AsyncJsonRequestContext> responseCb = setConfigResponseHandler;
                SetConfigResponse cbState = new SetConfigResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "setconfig", new Dictionary<string, object> { ["tcid"] = tc.Id, ["allowed"] = allowed, ["type"] = type, ["config"] = json },  responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;

                        if (!ret)
                        {
                            ServerLog.LogWarning("({0}, {1}) Property \"{2}\" setting error. ({3})", tc.Name, tc.Id, cbState.property, cbState.message);
                        }
                    }
                }
                else comError = true;

                MgrThinClient.Instance.UnlockId(tc.Id, "SetConfig");
                lockSet = false;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, "SetConfig");
            }

            //Remove connection because no way for "onChanged" to detect this via TCScan
            if (comError)
                AgentConnections.Remove(tc.Id, true);

            return ret;
        }

        /// <summary>
        /// Accepts data as an array, or as a single value that it wraps in a one-element array. An
        /// object or missing data throws before Set, so the caller waits out its 10 seconds and
        /// reports "JsonRPC failed". A state of any other type is ignored and never signalled.
        /// </summary>
        private static void GetActivityLogsResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            // Ensure that the state is not null
            if (response.State is GetActivityLogsResponse cbState)
            {
                // Parse the data as JToken to accommodate both single objects and arrays
                JToken dataToken = result["data"];

                // Check if dataToken is an array or single object
                if (dataToken is JArray logsArray)
                {
                    cbState.Logs = logsArray;
                }
                else if (dataToken is JValue singleValue)
                {
                    // Wrap single value in a JArray for consistency
                    cbState.Logs = new JArray(singleValue);
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected data type: {dataToken?.GetType()}");
                }

                cbState.oSignalEvent.Set();
            }
        }

        /// <summary>
        /// Requests a filtered, sorted page of activity logs and returns them as JSON array text.
        /// The returned string also carries errors: "Agent Info not found" when no connection
        /// exists, and "JsonRPC failed" for a refused send, a 10-second timeout or an exception, so
        /// callers must compare against these strings before parsing. No tcid is sent; only the
        /// endpoint identifies the device.
        /// </summary>
        public static string GetActivityLogs(
            string id, int limit, int offset, string sortKey, bool sortAsc, string operation, string from, string to, bool download)
        {
            string ret = "";

            bool
                comError = false;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return "Agent Info not found";
            }

            try
            {
                Action<AsyncJsonRequestContext> responseCb = GetActivityLogsResponseHandler;

                var requestParams = new Dictionary<string, object>
                {
                    ["limit"] = limit,
                    ["offset"] = offset,
                    ["sortKey"] = sortKey,
                    ["sortAsc"] = sortAsc,
                    ["operation"] = operation,
                    ["from"] = from,
                    ["to"] = to,
                    ["download"] = download
                };
                GetActivityLogsResponse cbState = new GetActivityLogsResponse();
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getActivityLogs", requestParams, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000))
                    {
                        ret = ProcessActivityLogs(cbState.Logs);
                        cbState.oSignalEvent.Reset();
                    }
                    else
                    {
                        comError = true;
                    }
                }
                else
                    comError = true;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("An error occurred: " + ex.Message);
                comError = true;
            }

            if (comError)
                return "JsonRPC failed";

            return ret;

        }

        private static string ProcessActivityLogs(JArray logs)
        {
            return logs.ToString();
        }

        /// <summary>
        /// Only a single JValue is accepted, and it is wrapped in a one-element array. An array, an
        /// object or missing data is logged and throws before Set, so the caller's wait runs out.
        /// </summary>
        private static void GetAssetLogContentResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            // Ensure that the state is not null
            if (response.State is GetAssetLogContentResponse cbState)
            {
                // Parse the data as JToken to accommodate both single objects and arrays
                JToken dataToken = result["data"];
                ServerLog.LogDebug($"Data type: {dataToken?.GetType()}");

                // Check if dataToken is a single value
                if (dataToken is JValue supportBundleArray)
                {
                    cbState.SupportBundle = new JArray(supportBundleArray);
                }
                else
                {
                    ServerLog.LogError($"Unexpected data type: {dataToken?.GetType()}");
                    throw new InvalidOperationException($"Unexpected data type: {dataToken?.GetType()}");
                }

                cbState.oSignalEvent.Set();
            }
            else
            {
                ServerLog.LogError("State is null in GetAssetLogContentResponseHandler.");
            }
        }

        /// <summary>
        /// Fetches one asset's log content by assetId and returns it as JSON array text holding one
        /// value. Errors come back as the same "Agent Info not found" and "JsonRPC failed" strings
        /// used by GetActivityLogs. The wait here is 20 seconds, twice that of the other log calls.
        /// </summary>
        public static string GetAssetLogContent(string id, string assetId)
        {
            string ret = "";
            bool comError = false;

            // Retrieve thin client details using the provided id
            ThinClient tc = MgrThinClient.Instance.Get(id);
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            // Handle missing agent connection
            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return "Agent Info not found";
            }

            try
            {
                // Define the response handler
                Action<AsyncJsonRequestContext> responseCb = GetAssetLogContentResponseHandler;

                // Initialize response state and endpoint
                GetAssetLogContentResponse cbState = new GetAssetLogContentResponse();
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);
                ServerLog.LogDebug($"Sending JsonRpc request to {endPoint} with assetId {assetId}");

                // Send the JSON-RPC request
                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getAssetLogContent", new Dictionary<string, object> { ["assetId"] = assetId }, responseCb, cbState))
                {
                    ServerLog.LogDebug("Waiting for response...");

                    // Wait for the response to be processed
                    if (cbState.oSignalEvent.WaitOne(20000)) // Adjust timeout as needed
                    {
                        ret = ProcessAsset(cbState.SupportBundle);
                        cbState.oSignalEvent.Reset();
                    }
                    else
                    {
                        ServerLog.LogError("WaitOne timed out.");
                        comError = true;
                    }
                }
                else
                {
                    ServerLog.LogError("Failed to send JsonRpc request.");
                    comError = true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("An error occurred: " + ex.Message);
                comError = true;
            }

            // Handle communication errors
            if (comError)
                return "JsonRPC failed";

            return ret;
        }

        private static string ProcessAsset(JArray asset)
        {
            return asset.ToString();
        }

        /// <summary>
        /// status is read as text from the top level of the reply; if it is missing, the handler
        /// throws before Set.
        /// </summary>
        private static void DeleteSupportBundleResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            // Ensure that the state is not null
            if (response.State is DeleteSupportBundleResponse cbState)
            {
                // Retrieve the status from the JSON response
                string status = result["status"]?.ToString();

                if (status != null)
                {
                    cbState.Status = status;
                    cbState.oSignalEvent.Set();
                }
                else
                {
                    throw new InvalidOperationException("Status not found in the response.");
                }
            }
        }

        /// <summary>
        /// Asks the device to delete a support bundle by assetId and returns the device's status
        /// text unchanged, or one of the two error strings the other log calls use.
        /// </summary>
        public static string DeleteSupportBundle(string id, string assetId)
        {
            string ret = "";
            bool comError = false;

            // Retrieve thin client details using the provided id
            ThinClient tc = MgrThinClient.Instance.Get(id);
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            // Handle missing agent connection
            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return "Agent Info not found";
            }

            try
            {
                // Define the response handler
                Action<AsyncJsonRequestContext> responseCb = DeleteSupportBundleResponseHandler;

                // Initialize response state and endpoint
                DeleteSupportBundleResponse cbState = new DeleteSupportBundleResponse();
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                // Send the JSON-RPC request
                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "deleteSupportBundle", new Dictionary<string, object> { ["assetId"] = assetId }, responseCb, cbState))
                {
                    // Wait for the response to be processed
                    if (cbState.oSignalEvent.WaitOne(10000)) // Adjust timeout as needed
                    {
                        ret = cbState.Status;
                        cbState.oSignalEvent.Reset();
                    }
                    else
                    {
                        comError = true;
                    }
                }
                else
                {
                    comError = true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("An error occurred: " + ex.Message);
                comError = true;
            }

            // Handle communication errors
            if (comError)
                return "JsonRPC failed";

            return ret;
        }

        /// <summary>
        /// Only an array is accepted as data; anything else throws before Set and the caller times
        /// out.
        /// </summary>
        private static void GetSupportBundleListResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            // Ensure that the state is not null
            if (response.State is GetSupportBundleListResponse cbState)
            {
                // Parse the data as JToken to accommodate both single objects and arrays
                JToken dataToken = result["data"];

                // Check if dataToken is an array or single object
                if (dataToken is JArray supportBundleListArray)
                {
                    cbState.SupportBundleList = supportBundleListArray;
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected data type: {dataToken?.GetType()}");
                }

                cbState.oSignalEvent.Set();
            }
        }

        /// <summary>
        /// Sends getSupportBundleList with an empty parameter set and returns the list as JSON
        /// array text, or one of the shared error strings.
        /// </summary>
        public static string GetSupportBundleList(string id)
        {
            string ret = "";

            bool comError = false;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return "Agent Info not found";
            }

            try
            {
                Action<AsyncJsonRequestContext> responseCb = GetSupportBundleListResponseHandler;

                var requestParams = new Dictionary<string, object>();

                GetSupportBundleListResponse cbState = new GetSupportBundleListResponse();
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "getSupportBundleList", requestParams, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000))
                    {
                        ret = cbState.SupportBundleList.ToString();
                        cbState.oSignalEvent.Reset();
                    }
                    else
                    {
                        comError = true;
                    }
                }
                else
                    comError = true;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("An error occurred: " + ex.Message);
                comError = true;
            }

            if (comError)
                return "JsonRPC failed";

            return ret;

        }

        /// <summary>
        /// Only a JSON object is accepted as data; an array or a plain value throws before Set, so
        /// the caller times out.
        /// </summary>
        private static void GetRequestSupportBundleResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            // Ensure that the state is not null
            if (response.State is GetRequestSupportBundleResponse cbState)
            {
                // Parse the data as JToken to accommodate both single objects and arrays
                JToken dataToken = result["data"];

                // Check if dataToken is an array or single object
                if (dataToken is JObject cbResponse)
                {
                    cbState.Response = cbResponse;
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected data type: {dataToken?.GetType()}");
                }

                cbState.oSignalEvent.Set();
            }
        }

        /// <summary>
        /// Sends the caller's id as endpointId and returns the device's reply object as JSON text,
        /// or one of the shared error strings. The id is sent exactly as given, not the registry's
        /// tc.Id.
        /// </summary>
        public static string RequestSupportBundle(string id)
        {
            string ret = "";

            bool comError = false;

            ThinClient tc = MgrThinClient.Instance.Get(id);
            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogWarning("({0}, {1}) Agent Info not found.", tc.Name, tc.Id);
                return "Agent Info not found";
            }

            try
            {
                Action<AsyncJsonRequestContext> responseCb = GetRequestSupportBundleResponseHandler;

                GetRequestSupportBundleResponse cbState = new GetRequestSupportBundleResponse();
                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "requestSupportBundle", new Dictionary<string, object> { ["endpointId"] = id }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000))
                    {
                        ret = cbState.Response.ToString();
                        cbState.oSignalEvent.Reset();
                    }
                    else
                    {
                        comError = true;
                    }
                }
                else
                    comError = true;
            }
            catch (Exception ex)
            {
                ServerLog.LogError("An error occurred: " + ex.Message);
                comError = true;
            }

            if (comError)
                return "JsonRPC failed";

            return ret;

        }

        #region Asset Transfer

        /// <summary>
        /// Handles an asset request whose filepath has the form "&lt;type folder&gt;/&lt;asset
        /// id&gt;". The type "__delete__" deletes the asset on the device: "__delete__/logo.svg"
        /// calls DeleteTccFileAndTcAsset with "svg" and "logo.svg". The type "__image_store__"
        /// uploads the file of that name from the share. Any other folder name does nothing and
        /// returns false.
        /// </summary>
        public static bool HandleAsset(ConnectionInfo connInfo, string filepath, string type)
        {
            string sharePath = ShareSettings.Instance.SharePath;
            bool ret = false;
            bool isSupportBundle = false;

            string assetType = Path.GetDirectoryName(filepath);
            string assetId = Path.GetFileName(filepath);

            // Delete request is communciated by asset type of "__delete__" via Client Configuration UI
            if (assetType == "__delete__")
            {
                //Run the function to delete from TC OS
                return DeleteTccFileAndTcAsset(connInfo, "svg", assetId);
            }

            if (assetType == "__image_store__")
            {
                isSupportBundle = true;
            }

            try
            {
                if (isSupportBundle)
                {
                    if (!ShareSettings.Instance.ShareAccessible)
                    {
                        ServerLog.LogError("Unable to access share path '{0}'.", sharePath);
                        return false;
                    }

                    // All share access runs inside this impersonation scope. NetImpersonate is
                    // called only for UNC paths that are not local, and if it fails the method
                    // returns false.
                    using (WinImpersonation wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                    {
                        if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
                        {
                            try
                            {
                                wi.NetImpersonate();
                            }
                            catch (Exception iex)
                            {
                                ServerLog.LogException(iex, true);
                                return false;
                            }
                        }
                                                                        
                        // Only the file-name part of the request is kept and placed under the
                        // share, so the folder part of filepath never becomes part of the share
                        // path.
                        filepath = sharePath.AppendPath(Path.GetFileName(filepath));

                        if (File.Exists(filepath))
                        {
                            // Read the file into a byte array
                            byte[] arr = File.ReadAllBytes(filepath);

                            // Convert the byte array to base64 so it can be JSON marshalled
                            string b64 = Convert.ToBase64String(arr);

                            // The file's size and its SHA-512 hex hash travel with the base64
                            // content in the uploadasset request. The result is the device's
                            // boolean, or false when the file is missing, the wait of 10 seconds
                            // runs out, or the send fails.
                            FileInfo fi = new FileInfo(filepath);
                            string hash = FileHasher.CalculateSHA512Hash(filepath);                                

                            // Use json-rpc to write the file to the client
                            Action<AsyncJsonRequestContext> responseCb = getBoolResponseHandler;
                            try
                            {
                                GetBoolResponse cbState = new GetBoolResponse();

                                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "uploadasset", new Dictionary<string, object> { ["type"] = type, ["filename"] = assetId, ["size"] = fi.Length, ["hash"] = hash, ["asset"] = b64 }, responseCb, cbState))
                                {
                                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                                    {
                                        cbState.oSignalEvent.Reset();
                                        ret = cbState.result;
                                    }
                                }

                            }
                            catch
                            { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "TransferAsset Support Bundle: exception", Array.Empty<object>());
                ret = false;
            }

            return ret;
        }
        #endregion

        #region Actions

        /// <summary>
        /// The checks run in order: registered client, lock held elsewhere (which throws
        /// IdLockedException), then online state, and then the power command is sent. No lock is
        /// taken here. A missing connection makes building the endpoint throw inside _Shutdown's
        /// catch, which yields false.
        /// </summary>
        public static bool SystemShutdown(string id, bool reboot, int timeout = 0)
        {
            string ipString = "";

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }
            return _Shutdown(connInfo, reboot, timeout);
        }

        /// <summary>
        /// With canDefer false or acceptTimeout 0, this is a plain SystemShutdown. Otherwise it
        /// resolves the client's IP text from the connection registry, falling back to LastIP, and
        /// waits acceptTimeout + 1 seconds: 6 seconds for acceptTimeout 5, because the loop runs
        /// for 0 through 5. It then sends the power command and polls until the client is no longer
        /// alive. true means the client went offline within that window.
        /// </summary>
        public static bool DeferrableShutdown(string id, int opId, bool reboot, bool canDefer = true, int acceptTimeout = 0, int idlePeriod = 0, int maxDeferralTime = 0)
        {
            bool ret = false;
            string ipString = string.Empty;
            string ipTest = string.Empty;

            if (!canDefer || acceptTimeout == 0)
                return SystemShutdown(id, reboot);

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            else if (string.IsNullOrWhiteSpace(ipString = AgentConnections.GetIpString(tc.Id)))
            {
                ipString = tc.LastIP;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }

            try
            {
                int timeout = 0;

                while (timeout <= acceptTimeout)
                {
                    Thread.Sleep(1000);
                    timeout++;
                }

                if (SystemShutdown(id, reboot))
                {
                    timeout = 0;

                    // timeout runs from 0 through 20, so there are at most 21 one-second checks.
                    // The client is fetched again on each check so that a newer Alive value is
                    // seen.
                    while (timeout <= 20)
                    {
                        Thread.Sleep(1000);
                        timeout++;

                        tc = MgrThinClient.Instance.Get(id);

                        if (!tc.Alive)
                        {
                            ret = true;
                            break;
                        }
                    }
                }

                ServerLog.LogMessage("({0}, {1}, power command success: {2})", tc.Name, tc.Id, ret);
            }
            catch (WebException wex)
            {
                //Don't remove the connection if the error is a timeout because the op may still be running but slow
                if (wex.Message.Contains("The operation has timed out", StringComparison.OrdinalIgnoreCase))
                {
                    // A timeout is recognized by its message text. The method then waits for the
                    // client to drop offline, using the discovery timeout converted to seconds,
                    // and returns true only if the client is no longer alive. Other WebExceptions,
                    // and every other exception, remove the connection by IP text and are
                    // rethrown.
                    ServerLog.LogException(Level.Debug, wex, false, "({0})", ipString);
                    if (AgentConnections.IsAlive(ipString))
                        MgrDiscovery.WaitForOffline(ipString, MgrSettings.Instance.DiscoveryTimeout / 1000);

                    return !AgentConnections.IsAlive(ipString) ? true : false;
                }
                else
                {
                    ServerLog.LogException(wex, true, "({0})", ipString);
                    AgentConnections.Remove(ipString, true);
                    throw wex;
                }
               
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0})", ipString);
                AgentConnections.Remove(ipString, true);
                throw ex;
            }
             
            return ret;
        }

        /// <summary>
        /// Locks the client under "Factory" and sends the reset. On success it removes the
        /// configured client record and waits for the device to go offline, and the lock is
        /// released in finally. ret starts true but is overwritten with _Factory's result. _Factory
        /// describes how fullReset and reboot map to the three commands.
        /// </summary>
        public static bool Factory(string id, bool fullReset = false, bool reboot = true)
        {
            bool ret = true;
            string ipString = "";

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, ipString);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client is not online.", tc.Name, tc.Id, ipString);
                return false;
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, "Factory");

                if (ret = _Factory(connInfo, fullReset, reboot))
                {
                    MgrThinClient.Instance.DeleteConfiguredClient(tc);
                    MgrDiscovery.WaitForOffline(ipString);
                }
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, "Factory");
            }

            return ret;
        }

        /// <summary>
        /// Runs a full firmware upgrade. It reloads the settings, checks the client (registered,
        /// not locked, alive, connected), locks it under FW_UPGRADE_LOCK_TAG, sends the upgrade,
        /// then polls the status for up to 5 minutes. The operation row found at the start receives
        /// the final SUCCEEDED or FAILED text. With doFactory, a success also removes the client's
        /// configured record and its group configuration.
        /// </summary>
        public static bool FirmwareUpgrade(string id, string firmware, bool doFactory = false)
        {
            bool ret = true;

            MgrSettings settings = MgrSettings.Instance;
            settings.Load();

            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}) ID has been locked by another task.", tc.Name, tc.Id);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}) Client is not online.", tc.Name, tc.Id);
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(id);
            if (connInfo == null)
            {
                ServerLog.LogError("Client entry is not connected through TCC.");
                return false;
            }

            try
            {
                MgrThinClient.Instance.LockId(tc.Id, FW_UPGRADE_LOCK_TAG);

                // FirstOrDefault gives 0 when no in-progress update or rollback operation exists,
                // and the status updates below are then written against opId 0.
                int opId = DAOThinClientOperationBase.Find(tc.Id, ThinClientOperationStatus.IN_PROGRESS, ThinClientOperationType.FIRMWARE_UPDATE, ThinClientOperationType.FIRMWARE_ROLLBACK).FirstOrDefault();

                if (ret = _Upgrade(connInfo, opId, firmware, settings.FwUpdateTimeout, doFactory))
                {
                    // settings.FwUpdateTimeout goes to _Upgrade, while polling uses a fixed
                    // 5-minute limit.
                    FirmwareUpdateResult result = PollForFirmwareUpdateStatus(connInfo, opId, firmware, doFactory, 5);
                    ret = result.Success;

                    if (ret)
                    {
                        if (doFactory)
                        {
                            MgrThinClient.Instance.DeleteConfiguredClient(tc.Id);
                            int groupId = MgrGroupConfig.FindTcConfigId(tc.Id);
                            // -1 from FindTcConfigId means the client has no group configuration
                            // to remove.
                            if (groupId != -1)
                            {
                                MgrGroupConfig.DeleteGroup(groupId);
                            }

                            ServerLog.LogMessage("({0}, {1}) Reset to factory default and firmware update completed successfully.", tc.Name, tc.Id);
                        }
                        else
                        {
                            ServerLog.LogMessage("({0}, {1}) Firmware update completed successfully.", tc.Name, tc.Id);
                        }

                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.SUCCEEDED, "Successfully upgraded firmware upgrade on '{0}' to '{1}'.", tc.Name, firmware);
                    }
                    else
                    {
                        ServerLog.LogError("({0}, {1}) Firmware update failed during polling.", tc.Name, tc.Id);

                        // TimedOut is set only when polling ran out of time without success, so it
                        // separates an upgrade that was still running from one the device reported
                        // as failed.
                        if (result.TimedOut)
                        {
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Monitoring status has timed out. Please check the device for a 'Reboot now' prompt and proceed as needed.");
                        }
                        else
                        {
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to complete firmware upgrade on '{0}' to '{1}' during status check.", tc.Name, firmware);
                        }
                    }

                }
                else
                {
                    DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to provision firmware upgrade on '{0}' to '{1}'", tc.Name, firmware);
                }
            }
            catch (FirmwareUpdateException fwex)
            {
                // Attaches the client to the exception before it propagates; the finally block
                // still releases the upgrade lock.
                fwex.TargetClient = tc;
                throw fwex;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, FW_UPGRADE_LOCK_TAG);
            }

            return ret;
        }

        /// <summary>
        /// This method and the next return fixed values ("" and false) without contacting the
        /// device.
        /// </summary>
        public static string GetCfgComputerName(ThinClient tc)
        {
            return "";
        }

        public static bool SetCfgComputerName(ThinClient tc, string name)
        {

            return false;
        }

        /// <summary>
        /// Renames the device's host name and, on success, the stored client name. It returns false
        /// without contacting the device for a null client, a missing connection, an empty name, an
        /// offline client, or a name equal to the current one ignoring case, such as "LAB-01"
        /// against "lab-01". A client locked by another task throws IdLockedException.
        /// </summary>
        public static bool SetComputerName(ThinClient tc, string newName, bool reboot = true)
        {
            bool ret = false;

            if (tc == null)
            {
                ServerLog.LogWarning("(New Name: '{0}') Specified client is null. Client may not be registered.", newName);
                return false;
            }

            ConnectionInfo connInfo = AgentConnections.GetInfo(tc.Id);

            if (connInfo == null)
            {
                ServerLog.LogDebug("({0}, {1}) agentInfo is null", tc.Name, tc.Id);
                return false;
            }

            if (newName.IsEmpty())
            {
                ServerLog.LogDebug("({0}, {1}) New name is empty.", tc.Name, tc.Id);
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}) ID has been locked by another task.", tc.Name, tc.Id);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = tc.Id };
            }

            if (!tc.Alive)
            {
                ServerLog.LogWarning("({0}, {1}) Client is not online.", tc.Name, tc.Id);
                return false;
            }

            ServerLog.LogDebug("({0}, {1}) Renaming client to '{2}'...", tc.Name, tc.Id, newName);

            if (newName.EqualsIgnoreCase(tc.Name))
            {
                ServerLog.LogWarning("({0}, {1}) Client does not need to be renamed.", tc.Name, tc.Id);
                return false;
            }

            try
            {
                // The lock covers both the device call and the database update. The early return
                // on failure still passes through finally, so the lock is released on every path.
                MgrThinClient.Instance.LockId(tc.Id, "SetComputerName");

                if (_SetHostName(connInfo, newName))
                {
                    DAOThinClient.UpdateName(tc.Id, newName);

                    ret = true;
                }
                else
                {
                    ServerLog.LogWarning("({0}, {1}) Client host name set failed", tc.Name, tc.Id);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "({0}, {1})", tc.Name, tc.Id);
                ret = false;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, "SetComputerName");
            }

            return ret;
        }

        public static bool SetComputerName(string id, string newName, bool reboot = true)
        {
            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }

            return SetComputerName(tc, newName, reboot);
        }

        #endregion Action

        /// <summary>
        /// Builds a support bundle on the device and fetches it into the share's log_packages
        /// folder. jsonargs must hold filename, window, description and assetId; filename, window
        /// and description must be non-empty, while assetId only has to be present. After
        /// validation, the device is asked to create the bundle, and DownloadFileInChunks saves it
        /// as "&lt;filename&gt;.tar.gz" and checks its size and hash. Every failure, including
        /// validation exceptions, is logged and ends with false.
        /// </summary>
        public static bool SupportBundle(ThinClient tc, string jsonargs)
        {
            bool ret = false;
            string sharePath = ShareSettings.Instance.SharePath;
            string filePath;

            try
            {
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("(" + tc.Name + ") Unable to access share path '" + sharePath + "'.", System.Array.Empty<object>());
                    return false;
                }

                // For a remote UNC share, the ShareSettings credentials are applied before any
                // folder access, and a failure to impersonate returns false.
                using (WinImpersonation wi = new WinImpersonation(ShareSettings.Instance.FullUsername, ShareSettings.Instance.Password))
                {
                    if (NetPath.IsUnc(sharePath) && !NetPath.IsLocal(sharePath))
                    {
                        try
                        {
                            wi.NetImpersonate();
                        }
                        catch (Exception iex)
                        {
                            ServerLog.LogException(iex, true);
                            return false;
                        }
                    }

                    // Check and create log_packages directory if it doesn't exist
                    var logPackagesPath = sharePath.AppendPath("log_packages");
                    // log_packages is created on demand under the share so that the download
                    // always has its destination folder.
                    if (!Directory.Exists(logPackagesPath))
                    {
                        Directory.CreateDirectory(logPackagesPath);
                    }

                    try
                    {
                        if (string.IsNullOrEmpty(jsonargs))
                        {
                            ServerLog.LogError("JSON input cannot be null or empty.", Array.Empty<object>());
                            throw new ArgumentNullException(nameof(jsonargs), "JSON input cannot be null or empty.");
                        }

                        var sbjson = JObject.Parse(jsonargs);

                        // Check for missing keys
                        var missingKeys = new List<string>();

                        if (!sbjson.ContainsKey("filename")) missingKeys.Add("filename");
                        if (!sbjson.ContainsKey("window")) missingKeys.Add("window");
                        if (!sbjson.ContainsKey("description")) missingKeys.Add("description");
                        if (!sbjson.ContainsKey("assetId")) missingKeys.Add("assetId");

                        if (missingKeys.Any())
                        {
                            var missingKeysString = string.Join(", ", missingKeys);
                            ServerLog.LogError($"JSON input is missing the following keys: {missingKeysString}", Array.Empty<object>());
                            throw new ArgumentException($"JSON input is missing the following keys: {missingKeysString}");
                        }

                        // Extract values using the indexer directly
                        string filename = sbjson["filename"]?.ToString();
                        string window = sbjson["window"]?.ToString();
                        string description = sbjson["description"]?.ToString();
                        string assetId = sbjson["assetId"]?.ToString();

                        // Validate extracted values
                        if (string.IsNullOrEmpty(filename))
                        {
                            ServerLog.LogError("The 'filename' value is null or empty.", Array.Empty<object>());
                            throw new ArgumentNullException(nameof(filename), "The 'filename' value is null or empty.");
                        }
                        if (string.IsNullOrEmpty(window))
                        {
                            ServerLog.LogError("The 'window' value is null or empty.", Array.Empty<object>());
                            throw new ArgumentNullException(nameof(window), "The 'window' value is null or empty.");
                        }
                        if (string.IsNullOrEmpty(description))
                        {
                            ServerLog.LogError("The 'description' value is null or empty.", Array.Empty<object>());
                            throw new ArgumentNullException(nameof(description), "The 'description' value is null or empty.");
                        }

                        filePath = logPackagesPath.AppendPath(filename);

                        // The separator appended to the root stops a sibling folder such as
                        // "log_packages2" from passing the prefix test. A filename like "..\x"
                        // resolves above the folder and is rejected.
                        string logPackagesRoot = Path.GetFullPath(logPackagesPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                        if (!Path.GetFullPath(filePath).StartsWith(logPackagesRoot, StringComparison.OrdinalIgnoreCase))
                        {
                            ServerLog.LogError("The 'filename' value resolves outside the log packages folder.", Array.Empty<object>());
                            throw new ArgumentException("The 'filename' value resolves outside the log packages folder.", nameof(filename));
                        }

                        ServerLog.LogDebug("(" + tc.Name + ") Support Bundle: " + filePath, System.Array.Empty<object>());

                        // A window that is not an integer, for example "24h", falls back to 24.
                        int intWindow = 24;
                        if (!int.TryParse(window, out intWindow))
                        {
                            ServerLog.LogWarning($"Failed to parse 'window' value: {window}. Defaulting to 24.", Array.Empty<object>());
                            intWindow = 24;
                        }

                        // A missing connection makes building the endpoint throw inside
                        // _SupportBundle's own catch, which leaves result false, so this method
                        // logs and returns false.
                        var connInfo = AgentConnections.GetInfo(tc.Id);
                        SupportBundleResponse sbr = _SupportBundle(connInfo, intWindow, description, filename, assetId);
                        
                        if (sbr == null || !sbr.result)
                        {
                            ServerLog.LogError("SupportBundleResponse is null or indicates failure.", Array.Empty<object>());
                            return false;
                        }

                        // Call the method to handle the download process in chunks
                        ret = DownloadFileInChunks(connInfo, sbr.filename, sbr.size, sbr.hash, sbr.id, filePath);
                    }
                    catch (Exception e)
                    {
                        ServerLog.LogError("Exception encountered: " + e.Message, Array.Empty<object>());
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "(" + tc.Name + ") Support Bundle: exception", Array.Empty<object>());
            }

            return ret;
        }

        /// <summary>
        /// Parses secretName and secretValue from jsonargs (both must be non-empty) and sends them
        /// to the device whose connection is registered under tc. Only the name is written to the
        /// debug log. Any validation or send problem is logged and yields false.
        /// </summary>
        public static bool SetSecret(string tc, string jsonargs)
        {
            bool ret = false;

            try
            {
                if (string.IsNullOrEmpty(jsonargs))
                {
                    ServerLog.LogError("JSON input cannot be null or empty.", Array.Empty<object>());
                    throw new ArgumentNullException(nameof(jsonargs), "JSON input cannot be null or empty.");
                }

                var sbjson = JObject.Parse(jsonargs);

                // Extract values using the indexer directly
                string secretName = sbjson["secretName"]?.ToString();
                string secretValue = sbjson["secretValue"]?.ToString();

                if (string.IsNullOrEmpty(secretName))
                {
                    ServerLog.LogError("The 'secretName' value is null or empty.", Array.Empty<object>());
                    throw new ArgumentNullException(nameof(secretName), "The 'secretName' value is null or empty.");
                }
                if (string.IsNullOrEmpty(secretValue))
                {
                    ServerLog.LogError("The 'secretValue' value is null or empty.", Array.Empty<object>());
                    throw new ArgumentNullException(nameof(secretValue), "The 'secretValue' value is null or empty.");
                }
                ServerLog.LogDebug("Set Secret: " + secretName, System.Array.Empty<object>());

                SetSecretResponse sbr = _SetSecret(AgentConnections.GetInfo(tc), secretName, secretValue);
                if (sbr == null || !sbr.result)
                {
                    ServerLog.LogError("SetSecretResponse is null or indicates failure.", Array.Empty<object>());
                    return false;
                }
                ret = sbr.result;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "Set Secret: exception", Array.Empty<object>());
            }

            return ret;
        }

        /// <summary>
        /// chunk and size are read only when result is true. On false, the reused state keeps the
        /// previous chunk, but the caller stops before it uses it.
        /// </summary>
        private static void dowloadFilesInChunkResponseHandler(AsyncJsonRequestContext response)
        {
            JObject result = (JObject)response.Response.Result;

            DowloadFilesInChunkResponse cbState = (DowloadFilesInChunkResponse)response.State;
            JValue boolResult = (JValue)result["result"];
            cbState.result = (bool)boolResult.Value;
            if (cbState.result)
            {
                cbState.chunk = (string)((JValue)result["chunk"]).Value;
                cbState.size = result["size"].Value<int>();
            }

            cbState.oSignalEvent.Set();
        }

        /// <summary>
        /// Fetches the device file in requests of up to 64 KiB, moving offset forward by the byte
        /// count each reply reports. It stops when offset reaches size, or when a request fails,
        /// times out or returns result false. For size 150000 the offsets are 0, 65536 and 131072,
        /// and the last reply carries 18928 bytes. Only when the final offset, the file length and
        /// the SHA-512 all match the announced values are the device's copy and asset deleted.
        /// </summary>
        public static bool DownloadFileInChunks(ConnectionInfo connInfo, string tccfilename, int size, string hash, string id, string destfilepath)
        {
            bool downloadSuccessful = false;
            // The bundle is written to the destination path with ".tar.gz" added. The first
            // chunk replaces anything already at this path, and later chunks are appended.
            string cleanFilepath = destfilepath + ".tar.gz";
            
            Action<AsyncJsonRequestContext> responseCb = dowloadFilesInChunkResponseHandler;

            try
            {
                DowloadFilesInChunkResponse cbState = new DowloadFilesInChunkResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                int offset = 0;

                int chunksize = 1024 * 64;

                while (offset < size)
                {
                    if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "downloadfilechunk", new Dictionary<string, object> { ["filename"] = tccfilename, ["chunksize"] = chunksize, ["offset"] = offset, ["assetid"] = id }, responseCb, cbState))
                    {
                        if (cbState.oSignalEvent.WaitOne(10000 /*The int specifies the number of milliseconds to wait*/))
                        {
                            // Resetting right after the wait is required because the same state
                            // object and event serve every chunk. Without it, the next WaitOne
                            // would return at once with the previous chunk.
                            cbState.oSignalEvent.Reset();

                            // If the customer doesn't have a Support Bundle in the TC and request 'Get Log Request',
                            // TC can't find a Support Bundle and return the 'result' as false.
                            // And then, the download process must be stopped
                            if (!cbState.result)
                                break;

                            // Append the chunk data to the file
                            using (var fileStream = new FileStream(cleanFilepath, offset == 0 ? FileMode.Create : FileMode.Append))
                            {
                                byte[] data = Convert.FromBase64String(cbState.chunk);

                                using (var writer = new BinaryWriter(fileStream))
                                {
                                    // Only cbState.size bytes of the decoded chunk are written. A
                                    // reply whose size is larger than the decoded length makes
                                    // Write throw, and the outer catch turns that into false.
                                    writer.Write(data, 0, cbState.size);
                                }

                            }
                            offset += cbState.size;
                        }
                        else
                            break;
                    }
                    else
                        break;
                }

                // Validate / Post-Processing
                if (offset == size
                    && new FileInfo(cleanFilepath).Length == size
                    && FileHasher.CalculateSHA512Hash(cleanFilepath) == hash)
                {

                    // == on strings compares ordinally against FileHasher's lowercase hex, so the
                    // hash must arrive as lowercase hex to match. With size 0 nothing is requested
                    // or written, so unless an older file already sits at that path, the length
                    // check throws and false is returned.
                    DeleteTccFileAndTcAsset(connInfo, tccfilename, id);
                    downloadSuccessful = true;
                }
            }
            catch
            {
                return false;
            }
            return downloadSuccessful;
        }


        /// <summary>
        /// Asks the device to delete its copy of the file and the asset record, and returns the
        /// device's boolean, or false after a refusal, a 10-second timeout or an exception.
        /// HandleAsset's delete branch and a verified download both call it.
        /// </summary>
        public static bool DeleteTccFileAndTcAsset(ConnectionInfo connInfo, string tccfilename, string assetId)
        {
            bool ret = false;

            Action<AsyncJsonRequestContext> responseCb = getBoolResponseHandler;
            try
            {
                GetBoolResponse cbState = new GetBoolResponse();

                IPEndPoint endPoint = new IPEndPoint(connInfo.Host.Address, connInfo.HttpWsPort);

                if (MgrJsonRpcServer.Instance.SendJsonRpcRequest(endPoint, "deletefiles", new Dictionary<string, object> { ["localfile"] = tccfilename, ["assetId"] = assetId }, responseCb, cbState))
                {
                    if (cbState.oSignalEvent.WaitOne(10000/*The int specifies the number of milliseconds to wait*/))
                    {
                        cbState.oSignalEvent.Reset();
                        ret = cbState.result;
                    }
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Returns the SHA-512 of a file's contents as 128 lowercase hex characters, reading the
        /// file through a stream. A null, empty or missing path throws ArgumentException, which the
        /// catch in DownloadFileInChunks turns into false.
        /// </summary>
        public class FileHasher
        {
            public static string CalculateSHA512Hash(string filePath)
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    throw new ArgumentException("File path is invalid or the file does not exist.");
                }

                using (SHA512 sha512 = SHA512.Create())
                {
                    using (FileStream fileStream = File.OpenRead(filePath))
                    {
                        // Compute the hash of the file
                        byte[] hashBytes = sha512.ComputeHash(fileStream);

                        // Convert the hash byte array to a hexadecimal string
                        string hashStr = BitConverter.ToString(hashBytes).Replace("-", string.Empty).ToLowerInvariant();
                        return hashStr;
                    }
                }
            }
        }
    }
}
