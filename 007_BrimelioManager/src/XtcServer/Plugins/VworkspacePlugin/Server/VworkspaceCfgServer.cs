/*
 * Pushes vWorkspace server-farm settings to a remote agent host, mainly at user logon. PushConfig
 * connects to the host and checks that the client executable is installed. It builds a merged farm
 * list from the host's config-group chain through the shared local Remoting connection. It then
 * writes that list straight into the logged-on user's HKCU and also generates a reg.exe batch
 * script that loads a hive at HKLM\TempUserHive, rewrites the farm keys there and unloads it; the
 * script is copied to the remote TEMP folder and run. Both write paths take registry values from
 * FarmSettings properties that carry RegistryValueInfoAttribute.
 */
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins;
using Brimelio.Manager.Plugins.VworkspacePlugin;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using Brimelio.Manager.PelteVel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using Microsoft.Win32;

namespace Brimelio.Manager.XtcServer.Plugins.VworkspacePlugin.Server
{
    public class VworkspaceCfgServer : IXtcSrvPlugin
    {
        private const string NAME = "vWorkspaceConfigServer";
        public const string INSTALL_REG_KEY = @"HKLM\SOFTWARE\Provision Networks\Provision-IT Client";
        public const string INSTALL_PATH_REG_VALUE = @"InstallPath";
        public const string CLIENT_EXE = "pnap32.exe";

        private const string REG = @"%SystemRoot%\system32\reg.exe";

        private const string HKCU_HIVE = "HKCU";
        private const string TEMP_HIVE = @"HKLM\TempUserHive";
        public const string FARMS_KEY_PATH = @"Software\Provision Networks\Provision-IT Client\Server Farms";
        public const string FARM_PREFIX = "Farm";

        private const string OUTPUT_TO_LOG = " >>vwrkspc.log";

        private const string BATCH_HKCU_PLACEHOLDER = "REM <HKCU_REG_COMMANDS>";
        private const string BATCH_PLACEHOLDER = "REM <REG_COMMANDS>";
        private const string CURRENT_USER_PLACEHOLDER = "<CURRENT_USER>";
        private const string BATCH_FILENAME = "vwrkspc.bat";

        /// <summary>
        /// Single local remoting connection shared by BuildFarmList and RegisterClient; it stays
        /// null until the Remoting property is first read.
        /// </summary>
        private RemotingClient rem = null;
        /// <summary>
        /// Creates the connection on first use and replaces it once it is faulted, because a
        /// faulted channel can't be reused. The getter never starts the connection, so callers
        /// check Running and call Start themselves.
        /// </summary>
        private RemotingClient Remoting
        {
            get
            {
                if (null == rem)
                    rem = RemotingClient.ConnectToLocalServer();
                else if (CommunicationState.Faulted == rem.State)
                {
                    rem.Stop();
                    rem = RemotingClient.ConnectToLocalServer();
                }
                return rem;
            }
        }

        public VworkspaceCfgServer() { }

        /// <summary>
        /// Reads InstallPath from the agent's registry and returns true only if pnap32.exe exists
        /// in that folder. An empty path or a missing file gives false, and PushConfig and
        /// RegisterClient stop early in that case.
        /// </summary>
        public bool HasQuestClient(XtcRemoting agent)
        {
            string installPath = agent.ReadRegStringValue(INSTALL_REG_KEY, INSTALL_PATH_REG_VALUE, false);
            if (!installPath.IsEmpty())
            {
                installPath = Path.Combine(installPath, CLIENT_EXE);
                if (agent.PathExists(installPath))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The %2 is left as it is so that, when the script runs, reg.exe LOAD takes the hive file
        /// from the batch file's second argument.
        /// </summary>
        private static string FormatRegLoadUserHive(string hive)
        {
            return string.Format(REG + @" LOAD {0} %2", hive);
        }

        private static string FormatRegUnloadUserHive(string hive)
        {
            return string.Format(REG + @" UNLOAD {0}", hive);
        }

        private static string FormatRegDeleteKey(string hive, string keyPath)
        {
            // 2>&1 merges reg.exe's error output into standard output, so the OUTPUT_TO_LOG
            // redirect that callers append also records failures. Path.Combine joins hive and key
            // with a backslash, giving HKLM\TempUserHive\Software\... .
            return string.Format(REG + @" DELETE ""{0}"" /f 2>&1", Path.Combine(hive, keyPath));
        }

        private static string FormatRegAddKey(string hive, string keyPath)
        {
            return string.Format(REG + @" ADD ""{0}"" /f 2>&1", Path.Combine(hive, keyPath));
        }

        /// <summary>
        /// Builds one reg.exe ADD /v /d /t /f line. Each kind converts only the value types it
        /// recognises. For example, byte[] {0x0A, 0xFF} with Binary gives "0aff", and a string list
        /// ["a","b"] with MultiString gives a\0b\0\0 written with the literal two-character \0
        /// sequence.
        /// </summary>
        private static string FormatRegAddValue(string hive, string keyPath, string valueName, object value, RegistryValueKind type)
        {
            // Stays REG_NONE for any kind the switch doesn't list.
            string type_string = "REG_NONE";
            bool formatted = false;
            StringBuilder valueBuilder = new StringBuilder();
            switch (type)
            {
                case RegistryValueKind.Binary:
                    type_string = "REG_BINARY";
                    if ((value is List<Byte>) || (value is Byte[]))
                    {
                        foreach (Byte b in (IEnumerable<Byte>)value)
                            valueBuilder.Append(b.ToString("x2"));
                        formatted = true;
                    }
                    break;
                case RegistryValueKind.DWord:
                    type_string = "REG_DWORD";
                    if ((value is Int32) || (value.GetType().BaseType == typeof(Enum)))
                    {
                        valueBuilder.Append((Int32)value);
                        formatted = true;
                    }
                    else if (value is Boolean)
                    {
                        valueBuilder.Append(ConfigBool.ToIntString((Boolean)value));
                        formatted = true;
                    }
                    break;
                case RegistryValueKind.ExpandString:
                    type_string = "REG_EXPAND_SZ";
                    break;
                case RegistryValueKind.MultiString:
                    type_string = "REG_MULTI_SZ";
                    if ((value is List<String>) || (value is String[]))
                    {
                        foreach (String s in (IEnumerable<String>)value)
                            valueBuilder.AppendFormat("{0}\\0", s);
                        valueBuilder.Append("\\0");
                        formatted = true;
                    }
                    break;
                case RegistryValueKind.QWord:
                    type_string = "REG_QWORD";
                    if (value is Int64)
                    {
                        valueBuilder.Append((Int64)value);
                        formatted = true;
                    }
                    break;
                case RegistryValueKind.String:
                    type_string = "REG_SZ";
                    if (value is Boolean)
                    {
                        valueBuilder.Append(ConfigBool.ToLowerString((Boolean)value));
                        formatted = true;
                    }
                    break;
            }
            // Fallback for ExpandString and for any value whose type didn't match its kind: the
            // value's own ToString text is written, so a string passed as DWord goes through
            // unchanged.
            if (!formatted)
            {
                valueBuilder.Append(value);
            }
            return string.Format(REG + @" ADD ""{0}"" /v ""{1}"" /d ""{2}"" /t ""{3}"" /f 2>&1", Path.Combine(hive, keyPath), valueName, valueBuilder, type_string);
        }

        /// <summary>
        /// Byte-level counterpart of FormatRegAddValue, used by the direct registry write path,
        /// with the same type cases. DWord and QWord come from BitConverter in machine byte order.
        /// Strings are encoded as UTF-16 with Encoding.Unicode, with no terminating null added.
        /// </summary>
        private static Byte[] GetValueByteArray(Object value, RegistryValueInfoAttribute regValueInfo)
        {
            switch (regValueInfo.ValueKind)
            {
                case RegistryValueKind.Binary:
                    if (value is Byte[])
                        return (Byte[])value;
                    else if (value is List<Byte>)
                        return ((List<Byte>)value).ToArray();
                    break;
                case RegistryValueKind.DWord:
                    if ((value is Int32) || (value.GetType().BaseType == typeof(Enum)))
                        return BitConverter.GetBytes((Int32)value);
                    else if (value is Boolean)
                        return BitConverter.GetBytes(((Boolean)value ? 1 :0));
                    break;
                case RegistryValueKind.MultiString:
                    if ((value is List<String>) || (value is String[]))
                    {
                        // Each string's AddUnicodeBytes output is followed by two zero bytes as a
                        // separator, and two more zero bytes end the whole list.
                        ByteBuffer buff = new ByteBuffer();
                        foreach (String s in (IEnumerable<String>)value)
                        {
                            buff.AddUnicodeBytes(s);
                            ((List<Byte>)buff).Add(0);
                            ((List<Byte>)buff).Add(0);
                        }
                        ((List<Byte>)buff).Add(0);
                        ((List<Byte>)buff).Add(0);
                        return buff.ToArray(false);
                    }
                    break;
                case RegistryValueKind.QWord:
                    if (value is Int64)
                        return BitConverter.GetBytes((Int64)value);
                    break;
                case RegistryValueKind.String:
                    if (value is Boolean)
                        return Encoding.Unicode.GetBytes(ConfigBool.ToLowerString((Boolean)value));
                    break;
            }
            // Fallback for every unmatched kind and type: the UTF-16 bytes of the value's ToString
            // text.
            return Encoding.Unicode.GetBytes(value.ToString());
        }

        /// <summary>
        /// Walks from the host/user's config group up through its parents; each id is inserted at
        /// the front, so the list ends up ordered root first. Farm settings are then enumerated in
        /// that order, so settings from a deeper group override those from its ancestors. If
        /// FindGroupId returns a negative id, the result is an empty list.
        /// </summary>
        private List<FarmSettings> BuildFarmList(string xtcId, string hostname, string username)
        {
            int groupId = -1;
            int existing = -1;
            List<int> parents = new List<int>();
            List<FarmSettings> connList = new List<FarmSettings>();

            if (!Remoting.Running)
                Remoting.Start(true);

            groupId = Remoting.ConfigGroup_FindGroupId(xtcId, hostname, username);

            while (groupId >= 0)
            {
                parents.Insert(0, groupId);
                groupId = Remoting.ConfigGroup_GetParent(groupId);
            }

            foreach (int id in parents)
            {
                List<FarmSettings> settingList = FarmSettings.EnumerateFarmSettings(id);
                foreach (FarmSettings settings in settingList)
                {
                    // Same farm name already present: the later, more specific settings replace
                    // the earlier ones but keep the earlier FarmID, so the key name Farm<N> stays
                    // stable. For example, root has "A" with id 1 and child has "A" with id 3; the
                    // result is "A" with id 1 and the child's values.
                    if (0 <= (existing = connList.FindIndex(x => { return x.Name == settings.Name; })))
                    {
                        settings.FarmID = connList[existing].FarmID;
                        connList[existing] = settings;
                    }
                    else
                    {
                        // New name whose FarmID is already used: the id is raised until it is
                        // free. For example, with ids 1 and 2 taken, a farm with id 1 becomes 3.
                        // The FarmSettings objects returned by EnumerateFarmSettings are changed
                        // in place.
                        while (0 <= connList.FindIndex(x => { return x.FarmID == settings.FarmID; }))
                        {
                            settings.FarmID++;
                        }
                        connList.Add(settings);
                    }
                }
            }

            return connList;
        }

        /// <summary>
        /// Writes a batch file to the local temp folder and returns its path in outFile. Returns
        /// false for a null agent, an empty list or an exception. If writing the file throws,
        /// outFile may already hold the path, which is why PushConfig deletes it in its finally
        /// block.
        /// </summary>
        public bool BuildFarmSettingsBatch(XtcRemoting agent, List<FarmSettings> connList, bool deleteOld, out string outFile)
        {
            outFile = "";
            if (agent == null)
                return false;

            string agentId = string.Format("({0}, {1})", agent.Name, agent.Address);
            string username = "";
            try
            {
                if (agent.IsUserLoggedOn())
                    username = agent.GetActiveUserName();

                if (connList.Count > 0)
                {
                    string output = (string)Brimelio.Manager.Plugins.VworkspacePlugin.Properties.Resources.vw_settings_template.Clone();
                    StringBuilder batchBuilder = new StringBuilder();
                    if (!username.IsEmpty())
                    {
                        if (username.Contains("\\") || username.Contains("/"))
                        {
                            String[] parts = username.Split(new Char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            output = output.Replace(CURRENT_USER_PLACEHOLDER, parts.Length > 1 ? parts[parts.Length - 1] : parts[0]);
                        }
                        else
                            output = output.Replace(CURRENT_USER_PLACEHOLDER, username);
                    }

                    // Order matters: load the hive, optionally delete the whole Server Farms key
                    // to drop farms that are no longer configured, recreate it, add one subkey
                    // with values per farm, then unload. Every write must happen between LOAD and
                    // UNLOAD to land in the loaded hive.
                    batchBuilder.AppendLine(FormatRegLoadUserHive(TEMP_HIVE) + OUTPUT_TO_LOG);
                    batchBuilder.AppendLine();
                    if (deleteOld)
                    {
                        batchBuilder.AppendLine(FormatRegDeleteKey(TEMP_HIVE, FARMS_KEY_PATH) + OUTPUT_TO_LOG);
                        batchBuilder.AppendLine();
                    }
                    batchBuilder.AppendLine(FormatRegAddKey(TEMP_HIVE, FARMS_KEY_PATH) + OUTPUT_TO_LOG);

                    foreach (FarmSettings settings in connList)
                    {
                        String farmKeyPath = Path.Combine(FARMS_KEY_PATH, FARM_PREFIX + settings.FarmID.ToString());
                        batchBuilder.AppendLine();
                        batchBuilder.AppendLine(FormatRegAddKey(TEMP_HIVE, farmKeyPath) + OUTPUT_TO_LOG);
                        foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(settings))
                        {
                            Object value = null;
                            RegistryValueInfoAttribute regValueInfo = (RegistryValueInfoAttribute)propertyDescriptor.Attributes[typeof(RegistryValueInfoAttribute)];
                            // Properties without the attribute, or with a null value, are skipped,
                            // so no registry value is written for them.
                            if (regValueInfo != null && (value = propertyDescriptor.GetValue(settings)) != null)
                            {
                                // With EnumAsInt32, the enum value is first turned into its
                                // integer text, e.g. a value of 2 is written as "2". Otherwise the
                                // raw object goes to FormatRegAddValue.
                                batchBuilder.AppendLine(FormatRegAddValue(TEMP_HIVE, farmKeyPath, regValueInfo.ValueName,
                                    (regValueInfo.EnumAsInt32 ? ((int)value).ToString() : value), regValueInfo.ValueKind) + OUTPUT_TO_LOG);
                            }
                        }
                    }
                    batchBuilder.AppendLine();

                    batchBuilder.Append(FormatRegUnloadUserHive(TEMP_HIVE) + OUTPUT_TO_LOG);

                    // A random file name in the local temp folder; the caller is responsible for
                    // deleting it.
                    outFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    using (StreamWriter sw = File.CreateText(outFile))
                    {
                        sw.Write(output.Replace(BATCH_PLACEHOLDER, batchBuilder.ToString()));
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, "{0} Failed to build registry script.", agentId);
            }
            return false;
        }

        /// <summary>
        /// Direct path: writes the farms into HKCU on the agent through remote registry calls.
        /// Returns false for a null or empty list, a null agent, a key that can't be created, or an
        /// exception. A failure partway through leaves earlier farms already written.
        /// </summary>
        public bool UpdateCurrentUserFarmSettings(XtcRemoting agent, List<FarmSettings> connList, bool deleteOld)
        {
            if (null == connList || connList.Count < 1 || null == agent)
                return false;

            string agentId = string.Format("({0}, {1})", agent.Name, agent.Address);
            try
            {
                // Deleting first removes farms that are no longer configured, since the farm keys
                // are then rebuilt from connList alone.
                if (deleteOld)
                    agent.DeleteRegKey(Path.Combine(HKCU_HIVE, FARMS_KEY_PATH), false, false);

                using (RemoteRegistryKey key = agent.CreateRegKey(Path.Combine(HKCU_HIVE, FARMS_KEY_PATH), false))
                {
                    // Returning inside the using block still disposes the key.
                    if (null == key)
                        return false;
                    foreach (FarmSettings settings in connList)
                    {
                        using (RemoteRegistryKey subKey = agent.CreateRegSubKey(key, FARM_PREFIX + settings.FarmID.ToString()))
                        {
                            if (null == subKey)
                                return false;
                            foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties(settings))
                            {
                                Object value = null;
                                RegistryValueInfoAttribute regValueInfo = (RegistryValueInfoAttribute)propertyDescriptor.Attributes[typeof(RegistryValueInfoAttribute)];
                                if (regValueInfo != null && (value = propertyDescriptor.GetValue(settings)) != null)
                                {
                                    agent.WriteRegValue(subKey, regValueInfo.ValueName,
                                        regValueInfo.ValueKind, GetValueByteArray(value, regValueInfo));
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true, "{0} Failed to update vWorkspace registry values for current user.", agentId);
            }
            return false;
        }

        #region IXtcSrvPlugin Members

        public string GetName()
        {
            return NAME;
        }

        /// <summary>
        /// Hooks with nothing to do return true so the caller sees success.
        /// </summary>
        public bool PullConfig(string host)
        {
            return true;
        }

        /// <summary>
        /// Connects to the host, builds the farm list, updates HKCU directly if a user is logged
        /// on, then sends and runs the batch script. ret is the HKCU result ANDed with the script
        /// outcome. Only a failed execution sets it to false; a missing TEMP folder or a failed
        /// SendFile leaves ret unchanged.
        /// </summary>
        public bool PushConfig(string host)
        {
            bool ret = true;
            int ignored = 0;
            List<FarmSettings> connList = new List<FarmSettings>();
            string tmpFile = "";
            string remoteTemp = "";
            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (null == agent)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return false;
                }
                string agentId = string.Format("({0}, {1})", agent.Name, agent.Address);
                try
                {
                    if (!HasQuestClient(agent))
                        return false;
                    // The active user name is fetched even when no one is logged on, because
                    // BuildFarmList always uses it for the group lookup.
                    string username = agent.GetActiveUserName();
                    connList = BuildFarmList(agent.ID, agent.Name, username);
                    if (agent.IsUserLoggedOn())
                        ret &= UpdateCurrentUserFarmSettings(agent, connList, true);
                    if (BuildFarmSettingsBatch(agent, connList, true, out tmpFile) && !tmpFile.IsEmpty())
                    {
                        // The remote TEMP folder comes from the agent's environment. The script
                        // always gets the same name there, so a later push writes over the earlier
                        // file.
                        if (string.IsNullOrWhiteSpace(remoteTemp = agent.GetEnvVar("TEMP")))
                            ServerLog.LogWarning("{0} Failed to obtain remote temp path.", agentId);
                        else
                        {
                            remoteTemp = Path.Combine(remoteTemp, BATCH_FILENAME);
                            if (agent.SendFile(tmpFile, remoteTemp, true, false))
                            {
                                if (agent.ExecProcEx(false, true, ref ignored, "", remoteTemp))
                                {
                                    // Leaves ret unchanged. The remote script is deleted only
                                    // after it has run successfully.
                                    ret &= true;
                                    agent.DeleteFile(remoteTemp);
                                }
                                else
                                    ret = false;
                            }
                        }
                    }
                    return ret;
                }
                catch (Exception e)
                {
                    ServerLog.LogException(e, true, agentId);
                    return false;
                }
                finally
                {
                    // Cleanup errors are swallowed so that a failed delete can't replace the
                    // method's result with an exception. This runs on every exit, including the
                    // early returns.
                    try
                    {
                        if (File.Exists(tmpFile))
                            File.Delete(tmpFile);
                    }
                    catch { }
                }
            }
        }

        public bool ProcessLogoff(string host)
        {
            return true;
        }

        /// <summary>
        /// A logon triggers a full configuration push to that host.
        /// </summary>
        public bool ProcessLogon(string host)
        {
            return PushConfig(host);
        }

        public bool ProcessShutdown(string host)
        {
            return true;
        }

        public bool ProcessStartup(string host)
        {
            return true;
        }

        /// <summary>
        /// Finds the agent's thin-client group, opens its registry root and creates the client
        /// registration key under it. Any id of zero or below counts as failure, and the method
        /// only logs a warning.
        /// </summary>
        public void RegisterClient(string host)
        {
            int groupId = -1;
            int rootId = -1;
            int regId = -1;
            using (XtcRemoting agent = XtcRemoting.ConnectTo(host, 0))
            {
                if (null == agent)
                {
                    ServerLog.LogError("({0}) RPC connection failed.", host);
                    return;
                }
                string agentId = string.Format("({0}, {1})", agent.Name, agent.Address);
                if (!HasQuestClient(agent))
                    return;
                if (!Remoting.Running)
                    Remoting.Start(true);
                if (0 >= (groupId = Remoting.ConfigGroup_FindThinClientGroupId(agent.ID)) || 0 >= (rootId = Remoting.Reg_OpenRoot(groupId, true)))
                {
                    ServerLog.LogWarning("{0} Failed to find client ID.", agentId);
                    return;
                }
                if (0 >= (regId = Remoting.Reg_CreateKey(rootId, Brimelio.Manager.Plugins.VworkspacePlugin.Properties.Resources.ClientRegistrationKey)))
                    ServerLog.LogWarning("{0} Failed to register client plugin.", agentId);
            }
        }

        #endregion
    }
}
