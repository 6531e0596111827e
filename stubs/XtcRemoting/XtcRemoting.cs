// Stand-in for the agent RPC client (XtcRemoting) that reaches the native agent on a thin client.
// There are no devices here: a device is a folder on this machine that holds its registry file,
// and the calls act on that folder.
using System;

namespace Brimelio.Manager.PelteVel
{
    public partial class XtcRemoting
    {
        /// <summary>
        /// Closes a key that this agent opened; the key counts as closed afterwards.
        /// </summary>
        public void CloseRegKey(RemoteRegistryKey key)
        {
            if (key != null)
                key.ContextHandle = IntPtr.Zero;
        }
    }

    // ---- Members the manager server (MgrCore) calls. The device for an endpoint is the folder
    // <XTC_DEVICES_DIR or temp/xtc-devices>/<address>_<port>; it exists only for loopback
    // addresses. Its registry is registry.json there ({ "key path": { "value name": "data" } }),
    // its disk is the fs folder (C:\x\y is fs/C/x/y), and what it runs is added to exec.log. ----
    public partial class XtcRemoting : IDisposable
    {
        public const int DEFAULT_AGENT_PORT = 52510;
        public const string AGENT_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\XtcAgent";
        public const string COMPUTER_NAME_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName";
        public const string TCPIP_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        public const string ENVIRONMENT_KEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        private const string PROCESSES_KEY = AGENT_KEY + @"\Processes";
        private const string DRIVES_KEY = AGENT_KEY + @"\MappedDrives";

        private readonly object _sync = new object();
        private string _deviceDir;

        public System.Net.IPEndPoint IPEndPoint { get; private set; }

        public int Timeout { get; private set; }

        public bool IsConnected => _deviceDir != null;

        public string Address => IPEndPoint?.Address.ToString() ?? "";

        public XtcRemoting(System.Net.IPEndPoint endPoint, int timeout)
        {
            IPEndPoint = new System.Net.IPEndPoint(endPoint.Address, endPoint.Port == 0 ? DEFAULT_AGENT_PORT : endPoint.Port);
            Timeout = timeout;
        }

        public XtcRemoting(string address, int port, int timeout)
            : this(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(address), port), timeout)
        {
        }

        /// <summary>
        /// Folder that holds the devices of this machine.
        /// </summary>
        public static string DevicesRoot
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("XTC_DEVICES_DIR");
                return string.IsNullOrEmpty(dir) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xtc-devices") : dir;
            }
        }

        public static string GetDeviceDir(System.Net.IPEndPoint endPoint)
        {
            return System.IO.Path.Combine(DevicesRoot, endPoint.Address + "_" + endPoint.Port);
        }

        /// <summary>
        /// True when an agent answers at the endpoint: a loopback address whose device folder
        /// exists.
        /// </summary>
        public bool Connect()
        {
            var dir = GetDeviceDir(IPEndPoint);
            _deviceDir = System.Net.IPAddress.IsLoopback(IPEndPoint.Address) && System.IO.Directory.Exists(dir) ? dir : null;
            return _deviceDir != null;
        }

        public void Close()
        {
            _deviceDir = null;
        }

        public void Dispose()
        {
            Close();
        }

        public string Id => GetRegValue(AGENT_KEY, "Id");

        public string Name => GetRegValue(COMPUTER_NAME_KEY, "ComputerName");

        public string Model => GetRegValue(AGENT_KEY, "Model");

        public string MAC => GetRegValue(AGENT_KEY, "MAC");

        /// <summary>
        /// The agent's OS version record, as WinClientVersion writes it ("PlatformId"=Win32NT;"WinVer"=6.1.7601;...).
        /// </summary>
        public string OSVersion => GetRegValue(AGENT_KEY, "OSVersion");

        /// <summary>
        /// The agent's own version (e.g. 2.0.1.2), its AgentVersion value.
        /// </summary>
        public string AgentVersion => GetRegValue(AGENT_KEY, "AgentVersion");

        /// <summary>
        /// The manager id an agent records as its owner.
        /// </summary>
        public static string ManagerName => Settings.MgrSettings.Instance.Id.ToString();

        public bool Authorized => IsConnected && string.Equals(GetRegValue(AGENT_KEY, "Owner"), ManagerName, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Makes this manager the owner; the password must match the device's owner password
        /// when it has one.
        /// </summary>
        public bool TakeOwnership(string password)
        {
            var ownerPassword = GetRegValue(AGENT_KEY, "OwnerPassword");
            if (!string.IsNullOrEmpty(ownerPassword) && ownerPassword != (password ?? ""))
                return false;
            return SetRegValue(AGENT_KEY, "Owner", ManagerName);
        }

        public string GetRegValue(string keyPath, string valueName)
        {
            lock (_sync)
            {
                var registry = ReadRegistry();
                return registry != null && registry.TryGetValue(keyPath ?? "", out var key) && key.TryGetValue(valueName ?? "", out var data) ? data : null;
            }
        }

        /// <summary>
        /// Sets a value; a null data deletes it.
        /// </summary>
        public bool SetRegValue(string keyPath, string valueName, string data)
        {
            lock (_sync)
            {
                var registry = ReadRegistry();
                if (registry == null)
                    return false;
                if (!registry.TryGetValue(keyPath ?? "", out var key))
                    registry[keyPath ?? ""] = key = new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (data == null)
                    key.Remove(valueName ?? "");
                else
                    key[valueName ?? ""] = data;
                System.IO.File.WriteAllText(RegistryFile, Newtonsoft.Json.JsonConvert.SerializeObject(registry, Newtonsoft.Json.Formatting.Indented));
                return true;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> GetRegValues(string keyPath)
        {
            lock (_sync)
            {
                var registry = ReadRegistry();
                return registry != null && registry.TryGetValue(keyPath ?? "", out var key)
                    ? new System.Collections.Generic.Dictionary<string, string>(key, StringComparer.OrdinalIgnoreCase)
                    : new System.Collections.Generic.Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Paths of all registry keys that hold values.
        /// </summary>
        public string[] GetRegKeys()
        {
            lock (_sync)
            {
                var registry = ReadRegistry();
                return registry == null ? new string[0] : new System.Collections.Generic.List<string>(registry.Keys).ToArray();
            }
        }

        public string GetActiveUserName()
        {
            return GetRegValue(AGENT_KEY, "ActiveUser") ?? "";
        }

        public bool IsUserLoggedOn()
        {
            return GetActiveUserName().Length > 0;
        }

        public bool LogoffActiveUser(bool wait)
        {
            return IsConnected && SetRegValue(AGENT_KEY, "ActiveUser", null);
        }

        public string GetEnvVar(string name)
        {
            var value = GetRegValue(ENVIRONMENT_KEY, name);
            if (value == null && string.Equals(name, "TEMP", StringComparison.OrdinalIgnoreCase))
                value = @"C:\Windows\Temp";
            return value ?? "";
        }

        public bool PathExists(string path)
        {
            var local = LocalPath(path);
            return local != null && (System.IO.File.Exists(local) || System.IO.Directory.Exists(local));
        }

        public bool MakeDir(string path, bool failIfExists = false)
        {
            var local = LocalPath(path);
            if (local == null || (failIfExists && System.IO.Directory.Exists(local)))
                return false;
            System.IO.Directory.CreateDirectory(local);
            return true;
        }

        public bool RemoveDir(string path)
        {
            var local = LocalPath(path);
            if (local == null || !System.IO.Directory.Exists(local))
                return false;
            System.IO.Directory.Delete(local, true);
            return true;
        }

        /// <summary>
        /// Copies a file on the device; the source may be on a drive mapped to a share of this
        /// machine.
        /// </summary>
        public bool CopyFile(string source, string destination)
        {
            var from = LocalPath(source);
            var to = LocalPath(destination);
            if (from == null || to == null || !System.IO.File.Exists(from))
                return false;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(to));
            System.IO.File.Copy(from, to, true);
            return true;
        }

        public bool WriteFile(string path, string content)
        {
            var local = LocalPath(path);
            if (local == null)
                return false;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(local));
            System.IO.File.WriteAllText(local, content ?? "");
            return true;
        }

        /// <summary>
        /// Maps the next free drive letter (from Z: down) to a UNC path whose share is a folder of
        /// this machine.
        /// </summary>
        public bool MapNetworkDrive(string uncPath, string username, string password, bool asActiveUser, out string drive)
        {
            drive = null;
            var target = Toolkit.NetPath.IsLocal(uncPath) ? Toolkit.NetPath.GetLocalPath(uncPath) : null;
            if (!IsConnected || target == null || !System.IO.Directory.Exists(target))
                return false;
            var mapped = GetRegValues(DRIVES_KEY);
            for (char letter = 'Z'; letter > 'D'; letter--)
            {
                if (!mapped.ContainsKey(letter + ":"))
                {
                    drive = letter + @":\";
                    return SetRegValue(DRIVES_KEY, letter + ":", target);
                }
            }
            return false;
        }

        public bool DisconnectNetworkDrive(string drive, bool force, bool asActiveUser)
        {
            var name = (drive ?? "").TrimEnd('\\', '/');
            return GetRegValue(DRIVES_KEY, name) != null && SetRegValue(DRIVES_KEY, name, null);
        }

        public bool ExecProc(bool asActiveUser, string path, params string[] args)
        {
            int exitCode = 0;
            return ExecProcEx(asActiveUser, false, ref exitCode, null, "\"" + path + "\"" + (args != null && args.Length > 0 ? " " + string.Join(" ", args) : ""));
        }

        public bool ExecProcEx(bool asActiveUser, bool waitForExit, ref int exitCode, string workingDir, string commandLine)
        {
            return Exec(asActiveUser ? GetActiveUserName() : "SYSTEM", waitForExit, ref exitCode, workingDir, commandLine);
        }

        public bool ExecProcWithLogon(string domain, string username, string password, bool waitForExit, ref int exitCode, string workingDir, string commandLine)
        {
            if (string.IsNullOrEmpty(username))
                return false;
            return Exec((string.IsNullOrEmpty(domain) ? "." : domain) + "\\" + username, waitForExit, ref exitCode, workingDir, commandLine);
        }

        /// <summary>
        /// Processes started on the device that are still running (not waited for, not killed).
        /// </summary>
        public Common.WtsProcessInfo[] EnumProcesses()
        {
            var list = new System.Collections.Generic.List<Common.WtsProcessInfo>();
            foreach (var entry in GetRegValues(PROCESSES_KEY))
            {
                var parts = entry.Value.Split('|');
                if (int.TryParse(entry.Key, out var pid))
                    list.Add(new Common.WtsProcessInfo(1, pid, parts[0], parts.Length > 1 ? parts[1] : ""));
            }
            return list.ToArray();
        }

        public bool KillProcess(int pid)
        {
            var key = pid.ToString();
            return GetRegValue(PROCESSES_KEY, key) != null && SetRegValue(PROCESSES_KEY, key, null);
        }

        /// <summary>
        /// Shuts the device down or restarts it: the user is logged off, processes end, mapped
        /// drives go, and an EWF overlay that wasn't committed is dropped; the manager is told that
        /// the device went offline.
        /// </summary>
        public bool SystemShutdown(bool reboot, int timeout = 0)
        {
            if (!IsConnected)
                return false;
            SetRegValue(AGENT_KEY, "ActiveUser", null);
            ClearKey(PROCESSES_KEY);
            ClearKey(DRIVES_KEY);
            SetRegValue(AGENT_KEY, "EwfOverlayDirty", null);
            var pending = GetRegValue(AGENT_KEY, "EwfPendingState");
            if (pending != null)
            {
                SetRegValue(AGENT_KEY, "EwfState", pending);
                SetRegValue(AGENT_KEY, "EwfPendingState", null);
            }
            AppendLog((reboot ? "REBOOT" : "SHUTDOWN") + " timeout=" + timeout);
            bool done = SetRegValue(AGENT_KEY, "LastShutdown", (reboot ? "reboot " : "shutdown ") + DateTime.UtcNow.ToString("o"));
            // Going down, the agent tells the manager with the discovery notice "OF".
            XtcDiscoveryResponder.SendOffline(IPEndPoint.Address, Settings.MgrSettings.Instance.BroadcastDiscoveryPort);
            return done;
        }

        public bool CancelShutdown()
        {
            if (!IsConnected)
                return false;
            AppendLog("CANCEL SHUTDOWN");
            return true;
        }

        public Common.EWFState GetEwfDriveState()
        {
            var value = GetRegValue(AGENT_KEY, "EwfState");
            return value == null ? Common.EWFState.NotAvailable
                : value == "1" ? Common.EWFState.Enabled : Common.EWFState.Disabled;
        }

        /// <summary>
        /// The new state takes effect at the next restart.
        /// </summary>
        public bool SetEwfDriveState(bool enable)
        {
            if (GetEwfDriveState() == Common.EWFState.NotAvailable)
                return false;
            return SetRegValue(AGENT_KEY, "EwfPendingState", enable ? "1" : "0");
        }

        public bool CommitEwfOverlay()
        {
            if (GetEwfDriveState() != Common.EWFState.Enabled)
                return false;
            return SetRegValue(AGENT_KEY, "EwfOverlayDirty", null);
        }

        public bool SetComputerName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && SetRegValue(COMPUTER_NAME_KEY, "ComputerName", name);
        }

        public bool JoinDomainOrWorkgroup(string name, string username, string password, bool joinDomain)
        {
            if (string.IsNullOrWhiteSpace(name) || (joinDomain && string.IsNullOrEmpty(username)))
                return false;
            SetRegValue(TCPIP_KEY, "Domain", joinDomain ? name : null);
            return SetRegValue(TCPIP_KEY, "Workgroup", joinDomain ? null : name);
        }

        public bool UnjoinDomainOrWorkgroup(string username, string password)
        {
            SetRegValue(TCPIP_KEY, "Domain", null);
            return SetRegValue(TCPIP_KEY, "Workgroup", "WORKGROUP");
        }

        public bool SetAdminPassword(string password)
        {
            return IsConnected && SetRegValue(AGENT_KEY, "AdminPasswordSet", DateTime.UtcNow.ToString("o"));
        }

        private string RegistryFile => System.IO.Path.Combine(_deviceDir, "registry.json");

        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> ReadRegistry()
        {
            if (_deviceDir == null)
                return null;
            var registry = System.IO.File.Exists(RegistryFile)
                ? Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>>(System.IO.File.ReadAllText(RegistryFile))
                : null;
            var result = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (registry != null)
                foreach (var key in registry)
                    result[key.Key] = new System.Collections.Generic.Dictionary<string, string>(key.Value ?? new System.Collections.Generic.Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            return result;
        }

        private void ClearKey(string keyPath)
        {
            foreach (var name in GetRegValues(keyPath).Keys)
                SetRegValue(keyPath, name, null);
        }

        /// <summary>
        /// The file on this machine for a device path: a mapped drive goes to its share folder, any
        /// other drive path into the fs folder.
        /// </summary>
        private string LocalPath(string path)
        {
            if (_deviceDir == null || string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
                return null;
            var rest = path.Substring(2).Replace('\\', System.IO.Path.DirectorySeparatorChar).Replace('/', System.IO.Path.DirectorySeparatorChar).TrimStart(System.IO.Path.DirectorySeparatorChar);
            var share = GetRegValue(DRIVES_KEY, char.ToUpperInvariant(path[0]) + ":");
            return share != null ? System.IO.Path.Combine(share, rest)
                : System.IO.Path.Combine(_deviceDir, "fs", char.ToUpperInvariant(path[0]).ToString(), rest);
        }

        private bool Exec(string account, bool waitForExit, ref int exitCode, string workingDir, string commandLine)
        {
            if (!IsConnected || string.IsNullOrWhiteSpace(commandLine))
                return false;
            var processes = GetRegValues(PROCESSES_KEY);
            int pid = 1000 + processes.Count * 4;
            while (processes.ContainsKey(pid.ToString()))
                pid += 4;
            AppendLog(string.Format("RUN pid={0} account={1} dir={2} wait={3}: {4}", pid, account, workingDir, waitForExit, commandLine));
            if (!waitForExit)
                SetRegValue(PROCESSES_KEY, pid.ToString(), commandLine.Trim().Split(' ')[0].Trim('"') + "|" + account);
            exitCode = 0;
            return true;
        }

        private void AppendLog(string line)
        {
            if (_deviceDir != null)
                System.IO.File.AppendAllText(System.IO.Path.Combine(_deviceDir, "exec.log"), DateTime.UtcNow.ToString("o") + " " + line + Environment.NewLine);
        }
    }
}
