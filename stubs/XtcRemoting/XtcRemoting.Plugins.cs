// Stand-in for the agent RPC client (XtcRemoting), continued: the members the server plug-ins
// (XtcPluginLoader's *_plg.dll) call. They act on the same device folder as XtcRemoting.cs.
// Registry keys are the names in registry.json ("HKLM\x" is stored as "HKEY_LOCAL_MACHINE\x");
// a key exists when it is named there or holds a subkey. String values are stored as their text;
// other kinds as "dword:<8 hex>", "qword:<16 hex>", "expand:<text>", "multi:<items joined by \0>"
// or "hex:<comma-separated bytes>". Wow64 views are one view here.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Brimelio.Manager.PelteVel
{
    public partial class XtcRemoting
    {
        private const string USER_ENVIRONMENT_KEY = @"HKEY_CURRENT_USER\Environment";
        private static long _nextKeyHandle;

        /// <summary>
        /// Connects to the agent at host ("ip" or "ip:port"); port 0 takes the configured agent
        /// port. Null when no agent answers.
        /// </summary>
        public static XtcRemoting ConnectTo(string host, int port = 0)
        {
            var endPoint = Toolkit.IPAddressExtensions.ParseIPEndPoint(host);
            if (endPoint == null)
                return null;
            var settings = Settings.MgrSettings.Instance;
            var agent = new XtcRemoting(new System.Net.IPEndPoint(endPoint.Address, port != 0 ? port : endPoint.Port != 0 ? endPoint.Port : settings.AgentRpcPort), settings.AgentRpcTimeout);
            return agent.Connect() ? agent : null;
        }

        public string ID => Id;

        public bool SendFile(string localPath, string remotePath, bool overwrite, bool asActiveUser)
        {
            var target = LocalPath(remotePath);
            if (target == null || !System.IO.File.Exists(localPath) || (!overwrite && System.IO.File.Exists(target)))
                return false;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
            System.IO.File.Copy(localPath, target, true);
            return true;
        }

        public bool GetFile(string remotePath, string localPath, bool asActiveUser)
        {
            var source = LocalPath(remotePath);
            if (source == null || !System.IO.File.Exists(source))
                return false;
            System.IO.File.Copy(source, localPath, true);
            return true;
        }

        public bool DeleteFile(string path)
        {
            var local = LocalPath(path);
            if (local == null || !System.IO.File.Exists(local))
                return false;
            System.IO.File.Delete(local);
            return true;
        }

        /// <summary>
        /// The active user's variable (HKCU\Environment), else the system's.
        /// </summary>
        public string GetUserEnvVar(string name)
        {
            var value = IsUserLoggedOn() ? ReadRegStringValue(USER_ENVIRONMENT_KEY, name) : "";
            return value.Length > 0 ? value : GetEnvVar(name);
        }

        public string GetUserTempPath()
        {
            return GetUserEnvVar("TEMP");
        }

        /// <summary>
        /// The file version of a file on the device; null when it has none.
        /// </summary>
        public Version GetFileVersion(string path)
        {
            var local = LocalPath(path);
            try
            {
                return local != null && System.IO.File.Exists(local) && Version.TryParse(System.Diagnostics.FileVersionInfo.GetVersionInfo(local).FileVersion ?? "", out var version) ? version : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The agent's OSVersion value, in WinClientVersion's text form.
        /// </summary>
        public Common.WinClientVersion GetOsVersionInfo()
        {
            return Common.WinClientVersion.Parse(OSVersion ?? "");
        }

        /// <summary>
        /// The 5250 (BOS) emulation is installed when the agent's BosEmul value is set and not "0".
        /// </summary>
        public bool IsBosEmulPresent()
        {
            var value = GetRegValue(AGENT_KEY, "BosEmul");
            return !string.IsNullOrEmpty(value) && value != "0";
        }

        /// <summary>
        /// A running process whose executable has the given file name (or path).
        /// </summary>
        public Common.WtsProcessInfo GetProcessInfo(string name)
        {
            return EnumProcesses().FirstOrDefault(p => p.ProcessName.Equals(name, StringComparison.OrdinalIgnoreCase)
                || p.ProcessName.Substring(p.ProcessName.LastIndexOfAny(new[] { '\\', '/' }) + 1).Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public bool ProcessExists(string name)
        {
            return GetProcessInfo(name) != null;
        }

        public bool KillProcess(int pid, bool wait, int timeout)
        {
            return KillProcess(pid);
        }

        // ---- Registry ----

        /// <summary>
        /// Opens a key; a missing key is created when create is set, else the result is null.
        /// </summary>
        public RemoteRegistryKey OpenRegKey(string keyPath, bool create, bool x64Key)
        {
            var path = KeyName(keyPath);
            lock (_sync)
            {
                var registry = ReadRegistry();
                if (registry == null || (!KeyExists(registry, path) && !create))
                    return null;
                if (!KeyExists(registry, path))
                {
                    registry[path] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    WriteRegistry(registry);
                }
            }
            return new RemoteRegistryKey(path, NewKeyHandle(), this, x64Key);
        }

        public RemoteRegistryKey CreateRegKey(string keyPath, bool x64Key)
        {
            return OpenRegKey(keyPath, true, x64Key);
        }

        public RemoteRegistryKey CreateRegSubKey(RemoteRegistryKey key, string name)
        {
            var subKey = key == null ? null : OpenRegKey(KeyName(key.Path) + "\\" + name, true, key.Wow64_64Key);
            if (subKey != null)
            {
                subKey.Parent = key;
                subKey.Name = name;
            }
            return subKey;
        }

        /// <summary>
        /// Deletes the key with its subkeys and values.
        /// </summary>
        public bool DeleteRegKey(string keyPath, bool x64Key, bool ignored)
        {
            var path = KeyName(keyPath);
            return UpdateRegistry(registry =>
            {
                var names = registry.Keys.Where(k => k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase)).ToList();
                names.ForEach(k => registry.Remove(k));
                return names.Count > 0;
            });
        }

        public bool DeleteRegKey(RemoteRegistryKey key, bool x64Key)
        {
            return key != null && DeleteRegKey(key.Path, x64Key, false);
        }

        public bool DeleteRegValue(RemoteRegistryKey key, string name)
        {
            var path = key == null ? null : KeyName(key.Path);
            return path != null && UpdateRegistry(registry => registry.TryGetValue(path, out var values) && values.Remove(name ?? ""));
        }

        public List<RemoteRegistryKey> EnumRegSubKeys(RemoteRegistryKey key)
        {
            var result = new List<RemoteRegistryKey>();
            if (key == null)
                return result;
            var prefix = KeyName(key.Path) + "\\";
            foreach (var name in GetRegKeys().Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(prefix.Length).Split('\\')[0]).Distinct(StringComparer.OrdinalIgnoreCase))
                result.Add(new RemoteRegistryKey(key, name, NewKeyHandle(), this, key.Wow64_64Key));
            return result;
        }

        public List<RemoteRegistryValue> EnumRegValues(RemoteRegistryKey key)
        {
            var result = new List<RemoteRegistryValue>();
            if (key != null)
                foreach (var entry in GetRegValues(KeyName(key.Path)))
                    result.Add(DecodeValue(key, entry.Key, entry.Value));
            return result;
        }

        /// <summary>
        /// Null when the value doesn't exist.
        /// </summary>
        public RemoteRegistryValue ReadRegValue(RemoteRegistryKey key, string name)
        {
            var data = key == null ? null : GetRegValue(KeyName(key.Path), name);
            return data == null ? null : DecodeValue(key, name, data);
        }

        public RemoteRegistryValue ReadRegValue(string keyPath, string name, bool x64Key = false)
        {
            return ReadRegValue(new RemoteRegistryKey(KeyName(keyPath), x64Key), name);
        }

        /// <summary>
        /// The text of a string value; empty when it is missing or of another kind.
        /// </summary>
        public string ReadRegStringValue(RemoteRegistryKey key, string name)
        {
            var value = ReadRegValue(key, name);
            return value != null && (value.Kind == RegistryValueKind.String || value.Kind == RegistryValueKind.ExpandString) ? value.StringValue : "";
        }

        public string ReadRegStringValue(string keyPath, string name, bool x64Key = false)
        {
            return ReadRegStringValue(new RemoteRegistryKey(KeyName(keyPath), x64Key), name);
        }

        public bool WriteRegStringValue(RemoteRegistryKey key, string name, string value)
        {
            return WriteRegValue(key, name, RegistryValueKind.String, (value ?? "").GetUniBytes());
        }

        /// <summary>
        /// Writes the value into its Parent key.
        /// </summary>
        public bool WriteRegValue(RemoteRegistryValue value)
        {
            return value != null && WriteRegValue(value.Parent, value.Name, value.Kind, value.Data);
        }

        public bool WriteRegValue(RemoteRegistryKey key, string name, RegistryValueKind kind, byte[] data)
        {
            return key != null && SetRegValue(KeyName(key.Path), name, EncodeValue(kind, data ?? new byte[0]));
        }

        /// <summary>
        /// "HKLM\a/b\" becomes "HKEY_LOCAL_MACHINE\a\b".
        /// </summary>
        private static string KeyName(string keyPath)
        {
            var path = (keyPath ?? "").Replace('/', '\\').Trim('\\');
            var hive = path.Split('\\')[0].ToUpperInvariant();
            var full = hive == "HKLM" ? "HKEY_LOCAL_MACHINE" : hive == "HKCU" ? "HKEY_CURRENT_USER"
                : hive == "HKCR" ? "HKEY_CLASSES_ROOT" : hive == "HKU" ? "HKEY_USERS" : null;
            return full == null ? path : full + path.Substring(hive.Length);
        }

        private static bool KeyExists(Dictionary<string, Dictionary<string, string>> registry, string path)
        {
            return registry.ContainsKey(path) || registry.Keys.Any(k => k.StartsWith(path + "\\", StringComparison.OrdinalIgnoreCase));
        }

        private static IntPtr NewKeyHandle()
        {
            return new IntPtr(System.Threading.Interlocked.Increment(ref _nextKeyHandle));
        }

        private bool UpdateRegistry(Func<Dictionary<string, Dictionary<string, string>>, bool> change)
        {
            lock (_sync)
            {
                var registry = ReadRegistry();
                if (registry == null || !change(registry))
                    return false;
                WriteRegistry(registry);
                return true;
            }
        }

        private void WriteRegistry(Dictionary<string, Dictionary<string, string>> registry)
        {
            System.IO.File.WriteAllText(RegistryFile, Newtonsoft.Json.JsonConvert.SerializeObject(registry, Newtonsoft.Json.Formatting.Indented));
        }

        private static string EncodeValue(RegistryValueKind kind, byte[] data)
        {
            switch (kind)
            {
                case RegistryValueKind.DWord:
                    return "dword:" + BitConverter.ToUInt32(data.Concat(new byte[4]).Take(4).ToArray(), 0).ToString("x8");
                case RegistryValueKind.QWord:
                    return "qword:" + BitConverter.ToUInt64(data.Concat(new byte[8]).Take(8).ToArray(), 0).ToString("x16");
                case RegistryValueKind.ExpandString:
                    return "expand:" + data.ToUniString().TrimEnd('\0');
                case RegistryValueKind.MultiString:
                    return "multi:" + string.Join("\0", data.ToUniStringArray());
                case RegistryValueKind.Binary:
                    return "hex:" + string.Join(",", data.Select(b => b.ToString("x2")));
                default:
                    return data.ToUniString().TrimEnd('\0');
            }
        }

        private static RemoteRegistryValue DecodeValue(RemoteRegistryKey key, string name, string text)
        {
            var value = new RemoteRegistryValue(key, name, RegistryValueKind.String, null);
            int colon = text.IndexOf(':');
            var rest = colon < 0 ? "" : text.Substring(colon + 1);
            switch (colon < 0 ? "" : text.Substring(0, colon))
            {
                case "dword": value.DWordValue = Convert.ToUInt32(rest, 16); break;
                case "qword": value.QWordValue = (long)Convert.ToUInt64(rest, 16); break;
                case "expand": value.StringValue = rest; value.Kind = RegistryValueKind.ExpandString; break;
                case "multi": value.MultiStringValue = rest.Split('\0').ToList(); break;
                case "hex":
                    value.Data = rest.Length == 0 ? new byte[0] : rest.Split(',').Select(b => Convert.ToByte(b, 16)).ToArray();
                    value.Kind = RegistryValueKind.Binary;
                    break;
                default: value.StringValue = text; break;
            }
            return value;
        }
    }
}
