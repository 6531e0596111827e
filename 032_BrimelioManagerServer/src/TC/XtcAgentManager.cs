using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.DBRegistry;
using Microsoft.Win32;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc.Objects;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Static operations on Windows thin clients through the XTC agent (XtcRemoting). Each call
    /// opens its own connection and closes it. Most methods return false, null or an empty value
    /// for a missing entry, a failed connection, missing ownership or an exception, which is
    /// logged and not rethrown.
    /// </summary>
    public static class XtcAgentManager
    {
        public const int AGENT_PORT = XtcRemoting.DEFAULT_AGENT_PORT;
        private const int RPC_TIMEOUT = 30000;
        private const int DEFAULT_STATUS_TIMEOUT = 300;

        private const string WINLOGON_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";

        /// <summary>
        /// Local administrator passwords this manager set, by client id.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _adminPasswords = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        #region Connection

        public static XtcRemoting OpenConnection(string id)
        {
            return OpenConnection(id, RPC_TIMEOUT);
        }

        /// <summary>
        /// Connects to the agent of a known client at its live endpoint, or at its last IP.
        /// </summary>
        public static XtcRemoting OpenConnection(string id, int rpcTimeout)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client entry not found.", id);
                return null;
            }

            var connInfo = AgentConnections.GetInfo(tc.Id);
            var host = connInfo != null ? connInfo.Host : tc.LastIP.ParseIPEndPoint();
            if (host == null)
            {
                ServerLog.LogWarning("({0}, {1}) Client has no known address.", tc.Id, tc.Name);
                return null;
            }

            var xtc = new XtcRemoting(host, rpcTimeout);
            if (!xtc.Connect())
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Unable to connect to XTC agent.", tc.Name, tc.Id, host);
                xtc.Close();
                return null;
            }
            return xtc;
        }

        public static bool IsAuthorized(XtcRemoting xtc)
        {
            return xtc != null && xtc.Authorized;
        }

        /// <summary>
        /// Runs an action on the owned agent of a client; false when there's no connection, the
        /// manager doesn't own the client, or the action fails or throws.
        /// </summary>
        private static bool Run(string id, Func<XtcRemoting, bool> action, string operation)
        {
            using (var xtc = OpenConnection(id))
            {
                if (xtc == null)
                    return false;
                if (!xtc.Authorized)
                {
                    ServerLog.LogWarning("({0}, {1}) {2}: client is not owned by this manager.", xtc.Name, id, operation);
                    return false;
                }
                try
                {
                    if (action(xtc))
                        return true;
                    ServerLog.LogError("({0}, {1}) {2} failed.", xtc.Name, id, operation);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "({0}, {1}) {2} failed.", xtc.Name, id, operation);
                }
            }
            return false;
        }

        private static T Read<T>(string id, Func<XtcRemoting, T> read, T fallback)
        {
            using (var xtc = OpenConnection(id))
            {
                if (xtc == null || !xtc.Authorized)
                    return fallback;
                try
                {
                    return read(xtc);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "({0}, {1})", xtc.Name, id);
                    return fallback;
                }
            }
        }

        private static void ThrowIfLocked(string id)
        {
            if (MgrThinClient.Instance.IsLocked(id))
            {
                ServerLog.LogWarning("({0}) ID has been locked by another task.", id);
                throw new IdLockedException("ID has been locked by another task.") { ClientId = id };
            }
        }

        #endregion

        #region Registration

        public static string Register(string host, bool onlyRefresh)
        {
            var endPoint = host.ParseIPEndPoint();
            return endPoint != null ? Register(endPoint.Address, onlyRefresh) : "";
        }

        /// <summary>
        /// Reads the identity of the agent at host and records the client: connection entry,
        /// client row, logical client. A new client (or onlyRefresh false) also gets its
        /// configuration synchronized. Returns the client id, or "" on failure.
        /// </summary>
        public static string Register(IPAddress host, bool onlyRefresh)
        {
            if (!DBConnection.Instance.Connected)
            {
                ServerLog.LogError("({0}) Unable to register client. Database connection not established.", host);
                return "";
            }

            using (var xtc = new XtcRemoting(new IPEndPoint(host, AGENT_PORT), RPC_TIMEOUT))
            {
                if (!xtc.Connect())
                {
                    ServerLog.LogError("({0}) Unable to register client. XTC agent not reachable.", host);
                    return "";
                }

                var id = (xtc.Id ?? xtc.MAC ?? "").CleanUpMAC();
                if (id.IsEmpty())
                {
                    ServerLog.LogError("({0}) Unable to register client. Invalid product info received.", host);
                    return "";
                }

                AgentConnections.Register(id, host, AgentType.XTC, true);
                if (MgrThinClient.Instance.IsLocked(id))
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Unable to register XTC client, the ID has been locked by another task.", xtc.Name, host, id);
                    return id;
                }

                var existing = DAOThinClient.Get(id);
                if (existing == null)
                    DAOThinClient.Insert(id, ClientPlatform.Windows, AgentType.XTC);
                else if (existing.AgentType != AgentType.XTC || existing.Platform != ClientPlatform.Windows)
                    DAOThinClient.UpdatePlatform(id, ClientPlatform.Windows, AgentType.XTC);

                DAOThinClient.UpdateLastIP(id, host.ToString());
                // `vers` holds the agent's own version, which the callers compare with agent versions;
                // ThinClient.WindowsVersion is read from the info's OSVersion value, the agent's whole
                // OS version record (WinClientVersion's text form).
                DAOThinClient.UpdateGeneralInfo(id, xtc.Name, xtc.Model, xtc.AgentVersion ?? "");
                var info = existing?.Info ?? new ClientInfo();
                info[ThinClient.OSVERSION_VALUENAME] = xtc.OSVersion;
                DAOThinClient.UpdateInfo(id, info.ToString(), false);
                if (!xtc.MAC.IsEmpty())
                    DAOThinClient.UpdatePreferredNIC(id, xtc.MAC.CleanUpMAC(), false);
                DAOThinClient.UpdateAuthorized(id, xtc.Authorized);
                DAOThinClient.UpdateEWFState(id, (int)xtc.GetEwfDriveState());
                DAOThinClient.UpdateTimestamp(id, DateTime.Now.ToFileTime());
                MgrThinClient.Instance.AddLogicalClient(id);

                if (existing == null || !onlyRefresh)
                    ConfigSyncQueue.Instance.Add(id);

                ServerLog.LogMessage("Registered XTC client: {0}, {1}, {2}", xtc.Name, id, host);
                return id;
            }
        }

        /// <summary>
        /// Registers a client that connected through the WebSocket relay: its relay connection is
        /// recorded, then the client is registered through its agent.
        /// </summary>
        public static string RegisterWsClient(IPEndPoint host, SysInfo sysinfo, AccessInfo access, WsInfo wsinfo, CancellationToken? token = null)
        {
            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
            if (host == null || sysinfo == null || wsinfo == null || sysinfo.Id.IsEmpty())
            {
                ServerLog.LogWarning("({0}) Unable to register client. Invalid product info received.", host);
                return "";
            }

            IPAddress privateIp = null;
            IPAddress.TryParse(!sysinfo.NetIp.IsEmpty() ? sysinfo.NetIp : sysinfo.InetAddr ?? "", out privateIp);
            var connInfo = new ConnectionInfo(sysinfo.Id, host, AgentType.XTC, true, host, privateIp)
            {
                HttpWsPort = wsinfo.HttpWsPort,
                MsRpcWsPort = wsinfo.MsRpcWsPort,
                VncWsPort = wsinfo.VncWsPort,
                RdpWsPort = wsinfo.RdpWsPort,
                RegistrationCode = access?.RegistrationCode
            };
            Version.TryParse(sysinfo.AgentVersion ?? "", out var agentVersion);
            connInfo.AgentVersion = agentVersion;
            AgentConnections.RegisterWsRelay(connInfo);

            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
            var id = Register(host.Address, false);
            return id.IsEmpty() ? "" : id;
        }

        #endregion

        #region Ownership and power

        public static bool TakeOwnership(string id, string password = "", bool rebootOk = true, bool setPassword = false)
        {
            ThrowIfLocked(id);
            using (var xtc = OpenConnection(id))
            {
                if (xtc == null)
                    return false;
                try
                {
                    MgrThinClient.Instance.LockId(id);
                    if (!xtc.TakeOwnership(password))
                    {
                        ServerLog.LogError("({0}, {1}) Failed to take ownership of XTC agent.", xtc.Name, id);
                        return false;
                    }
                    DAOThinClient.UpdateAuthorized(id, true);

                    if (setPassword && !password.IsEmpty() && xtc.SetAdminPassword(password))
                        StoreAdminPassword(id, password);

                    if (!rebootOk)
                        return true;
                    bool success = xtc.SystemShutdown(true);
                    AgentConnections.Remove(id, true);
                    return success;
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, true, "({0}, {1}) Failed to take ownership.", xtc.Name, id);
                    return false;
                }
                finally
                {
                    MgrThinClient.Instance.UnlockId(id);
                }
            }
        }

        public static bool SystemShutdown(string id, bool reboot, int timeout = 0, bool force = false)
        {
            return Run(id, xtc => xtc.SystemShutdown(reboot, timeout), reboot ? "Restart" : "Shut down");
        }

        /// <summary>
        /// Shuts down or restarts, then waits up to statusTimeout seconds for the agent to answer
        /// again after a restart; optionally takes ownership again.
        /// </summary>
        public static bool SystemShutdownAndWait(string id, bool reboot, int statusTimeout, bool retakeOwnership = false)
        {
            if (!SystemShutdown(id, reboot))
                return false;
            if (!reboot)
                return true;

            var until = DateTime.UtcNow.AddSeconds(statusTimeout > 0 ? statusTimeout : DEFAULT_STATUS_TIMEOUT);
            do
            {
                using (var xtc = OpenConnection(id))
                {
                    if (xtc != null)
                        return !retakeOwnership || xtc.Authorized || xtc.TakeOwnership("");
                }
                Thread.Sleep(1000);
            } while (DateTime.UtcNow < until);

            ServerLog.LogWarning("({0}) Client did not come back online after restart.", id);
            return false;
        }

        public static bool CancelShutdown(string id)
        {
            return Run(id, xtc => xtc.CancelShutdown(), "Cancel shutdown");
        }

        public static bool LogOffActiveUser(string id, bool wait = false)
        {
            return Run(id, xtc => !xtc.IsUserLoggedOn() || xtc.LogoffActiveUser(wait), "Log off");
        }

        public static string GetActiveUser(string id)
        {
            return Read(id, xtc => xtc.GetActiveUserName(), "");
        }

        /// <summary>
        /// Reseals the Windows image (the system then starts as new); restarts when asked.
        /// </summary>
        public static bool Reseal(string id, bool reboot, int timeout)
        {
            ThrowIfLocked(id);
            return Run(id, xtc =>
            {
                int exitCode = 0;
                return xtc.ExecProcEx(false, true, ref exitCode, null, @"C:\Windows\System32\fbreseal.exe" + (reboot ? "" : " -noreboot")) && exitCode == 0
                    && (!reboot || xtc.SystemShutdown(true, timeout));
            }, "Reseal");
        }

        /// <summary>
        /// Marks the client to boot into recovery (PXE) next time; restarts when asked.
        /// </summary>
        public static bool SetForRecovery(string id, bool reboot = true)
        {
            ThrowIfLocked(id);
            if (!Run(id, xtc => xtc.SetRegValue(XtcRemoting.AGENT_KEY, "BootToRecovery", "1"), "Set for recovery"))
                return false;
            return !reboot || SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT);
        }

        #endregion

        #region Write filter

        public static EWFState GetEWFState(string id)
        {
            return Read(id, xtc => xtc.GetEwfDriveState(), EWFState.NotAvailable);
        }

        /// <summary>
        /// Requests the EWF state for the next start. Disabling can first commit the overlay;
        /// flushReboot or reboot restarts the client so the state takes effect.
        /// </summary>
        public static bool SetEWFState(string id, bool enable, bool flushReboot = false, bool commitOnDisable = false, bool reboot = false)
        {
            bool ok = Run(id, xtc =>
            {
                if (!enable && commitOnDisable && xtc.GetEwfDriveState() == EWFState.Enabled && !xtc.CommitEwfOverlay())
                    return false;
                return xtc.SetEwfDriveState(enable);
            }, "Set EWF state");
            if (ok)
                DAOThinClient.UpdateEWFState(id, (int)(enable ? EWFState.Enabled : EWFState.Disabled));
            return ok && (!(flushReboot || reboot) || SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT));
        }

        /// <summary>
        /// Unified write filter: recorded by the agent, effective at the next start.
        /// </summary>
        public static bool SetUWFState(string id, bool enable, bool reboot = false, bool flushReboot = false)
        {
            bool ok = Run(id, xtc => xtc.SetRegValue(XtcRemoting.AGENT_KEY, "UwfPendingState", enable ? "1" : "0"), "Set UWF state");
            return ok && (!(reboot || flushReboot) || SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT));
        }

        public static bool CommitEWF(string id, bool reboot = false)
        {
            bool ok = Run(id, xtc => xtc.GetEwfDriveState() != EWFState.Enabled || xtc.CommitEwfOverlay(), "Commit EWF");
            return ok && (!reboot || SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT));
        }

        /// <summary>
        /// Commits the overlay and restarts the client.
        /// </summary>
        public static bool EWFFlushReboot(string id)
        {
            return CommitEWF(id, true);
        }

        #endregion

        #region Identity, domain and accounts

        public static bool SetComputerName(string id, string newName, bool reboot = false)
        {
            if (!Run(id, xtc => xtc.SetComputerName(newName), "Rename"))
                return false;
            DAOThinClient.UpdateName(id, newName);
            return !reboot || SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT);
        }

        public static bool JoinDomainOrWorkgroup(string id, string domainOrWorkgroup, string username, string password, bool joiningDomain, bool replaceExisting = false)
        {
            return Run(id, xtc => xtc.JoinDomainOrWorkgroup(domainOrWorkgroup, username, password, joiningDomain),
                joiningDomain ? "Join domain" : "Join workgroup");
        }

        public static bool UnjoinDomainOrWorkgroup(string id, string username, string password, bool removeAccount = false)
        {
            return Run(id, xtc => xtc.UnjoinDomainOrWorkgroup(username, password), "Leave domain");
        }

        public static bool RenameInDomain(string id, string newName, string username, string password)
        {
            return SetComputerName(id, newName);
        }

        public static bool RenameAndJoinDomain(string id, string newName, string domain, string username, string password)
        {
            return SetComputerName(id, newName) && JoinDomainOrWorkgroup(id, domain, username, password, true);
        }

        public static bool SetAdminPassword(string id, string password)
        {
            if (!Run(id, xtc => xtc.SetAdminPassword(password), "Set administrator password"))
                return false;
            StoreAdminPassword(id, password);
            return true;
        }

        public static void StoreAdminPassword(string id, string password)
        {
            if (!id.IsEmpty())
                _adminPasswords[id] = password ?? "";
        }

        /// <summary>
        /// The administrator password this manager last set on the client; "" when none.
        /// </summary>
        public static string RetrieveAdminPassword(string id)
        {
            return !id.IsEmpty() && _adminPasswords.TryGetValue(id, out var password) ? password : "";
        }

        public static bool GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto, ref string domain, ref string username, ref string password)
        {
            var values = Read(id, xtc => xtc.GetRegValues(WINLOGON_KEY), null);
            if (values == null)
                return false;
            values.TryGetValue("AutoAdminLogon", out var enabled);
            values.TryGetValue("ForceAutoLogon", out var force);
            values.TryGetValue("DefaultDomainName", out domain);
            values.TryGetValue("DefaultUserName", out username);
            values.TryGetValue("DefaultPassword", out password);
            bEnabled = enabled == "1";
            bForceAuto = force == "1";
            domain = domain ?? "";
            username = username ?? "";
            password = password ?? "";
            return true;
        }

        public static bool SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto, string domain, string username, string password)
        {
            return Run(id, xtc =>
                xtc.SetRegValue(WINLOGON_KEY, "AutoAdminLogon", bEnable ? "1" : "0") &&
                xtc.SetRegValue(WINLOGON_KEY, "ForceAutoLogon", bForceAuto ? "1" : "0") &&
                xtc.SetRegValue(WINLOGON_KEY, "DefaultDomainName", domain ?? "") &&
                xtc.SetRegValue(WINLOGON_KEY, "DefaultUserName", username ?? "") &&
                xtc.SetRegValue(WINLOGON_KEY, "DefaultPassword", bEnable ? password ?? "" : null), "Set auto logon");
        }

        /// <summary>
        /// Runs Sysprep with the given answer file under the given local account.
        /// </summary>
        public static bool Sysprep(string id, string xmlSettings, string username, string password)
        {
            const string answerFile = @"C:\Windows\Temp\sysprep.xml";
            return Run(id, xtc =>
            {
                int exitCode = 0;
                return xtc.WriteFile(answerFile, xmlSettings)
                    && xtc.ExecProcWithLogon(".", username, password, true, ref exitCode, @"C:\Windows\System32\Sysprep",
                        @"C:\Windows\System32\Sysprep\sysprep.exe /generalize /oobe /quit /unattend:" + answerFile)
                    && exitCode == 0;
            }, "Sysprep");
        }

        /// <summary>
        /// Applies the client's explicit auto-naming rule (new name, domain join).
        /// </summary>
        public static bool ProcessAutoNaming(string id)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
                return false;
            var settings = DAOAutoNamingSettings.Get(tc.MAC);
            if (settings == null || (settings.NewName.IsEmpty() && !settings.JoinDomain))
                return false;

            bool success = true;
            if (!settings.NewName.IsEmpty() && !settings.NewName.EqualsIgnoreCase(tc.Name))
                success = SetComputerName(id, settings.NewName);
            if (success && settings.JoinDomain)
                success = JoinDomainOrWorkgroup(id, settings.DomainName, settings.Username, settings.Password, true);
            return success;
        }

        #endregion

        #region Agent options and processes

        public static bool IsVncPromptEnabled(string id)
        {
            return Read(id, xtc => xtc.GetRegValue(XtcRemoting.AGENT_KEY, "VncPrompt") == "1", false);
        }

        public static bool EnableVncPrompt(string id, bool bEnable)
        {
            return Run(id, xtc => xtc.SetRegValue(XtcRemoting.AGENT_KEY, "VncPrompt", bEnable ? "1" : "0"), "Set VNC prompt");
        }

        public static bool IsPxeRelayEnabled(string id)
        {
            return Read(id, xtc => xtc.GetRegValue(XtcRemoting.AGENT_KEY, "PxeRelay") == "1", false);
        }

        public static bool EnablePxeRelay(string id, bool bEnable)
        {
            return Run(id, xtc => xtc.SetRegValue(XtcRemoting.AGENT_KEY, "PxeRelay", bEnable ? "1" : "0"), "Set PXE relay");
        }

        public static WtsProcessInfo[] EnumProcesses(string id)
        {
            return Read(id, xtc => xtc.EnumProcesses(), new WtsProcessInfo[0]);
        }

        public static bool KillProcess(string id, int pid)
        {
            return Run(id, xtc => xtc.KillProcess(pid), "Kill process " + pid);
        }

        #endregion

        #region Configuration

        /// <summary>
        /// Reads the client's registry into its stored client configuration, whose entry is made
        /// under the thin clients root when the client has none.
        /// </summary>
        public static bool PullConfig(string id)
        {
            return Run(id, xtc =>
            {
                int cfgId = MgrGroupConfig.FindTcConfigId(id);
                if (cfgId <= 0)
                    cfgId = MgrGroupConfig.InsertGroup(MgrGroupConfig.GetRootId(ConfigGroupType.ThinClientsRoot), ClientPlatform.Windows,
                        ConfigGroupType.ThinClient, xtc.Name, id, "Local Machine", "Thin client " + xtc.Model);
                int root = MgrRegistry.OpenOrCreateRoot(cfgId, true);
                if (root <= 0)
                    return false;
                foreach (var keyPath in xtc.GetRegKeys())
                {
                    int keyId = MgrRegistry.OpenOrCreateKey(root, keyPath, true);
                    foreach (var value in xtc.GetRegValues(keyPath))
                        MgrRegistry.SetValue(keyId, RegistryValueKind.String, value.Key, value.Value);
                }
                return true;
            }, "Retrieve configuration");
        }

        /// <summary>
        /// Writes the stored client configuration to the client's registry.
        /// </summary>
        public static bool PushConfig(string id)
        {
            int cfgId = MgrGroupConfig.FindTcConfigId(id);
            if (cfgId <= 0)
                return false;
            return Run(id, xtc =>
            {
                int root = MgrRegistry.OpenOrCreateRoot(cfgId, false);
                if (root <= 0)
                    return false;
                foreach (var key in MgrRegistry.GetSubKeyMap(root))
                    foreach (var name in MgrRegistry.EnumerateValues(key.Key))
                        if (!xtc.SetRegValue(key.Value, name, MgrRegistry.GetValue(key.Key, name)?.Value))
                            return false;
                return true;
            }, "Send configuration");
        }

        #endregion
    }
}
