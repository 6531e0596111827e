/*
 * Manages Windows thin clients through a remote agent API. It resolves client IDs to connections,
 * registers clients that arrive through a WebSocket relay, and runs power, UWF, registry, service,
 * file, domain, Sysprep, update and auto-naming operations on them. Most public methods follow one
 * pattern: look up the client in MgrThinClient, refuse or throw IdLockedException when another
 * task holds its ID lock, open a GaldaVioApiClient through OpenConnection, require Authorized,
 * block on the async agent call, then log any exception and return false, null or an empty value.
 * Long operations take the ID lock themselves and release it in finally, so any nested call that
 * checks the lock has to run after UnlockId. After a reboot the code waits with
 * MgrDiscovery.WaitForOffline and then drops the stale record with AgentConnections.Remove. The
 * only shared state is the static timeouts loaded from MgrSettings and the list of IDs whose
 * registration is in progress.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Sysprep;
using Brimelio.Manager.Toolkit;
using Brimelio.SecureAgent;
using Brimelio.SecureAgent.Entities;
using Brimelio.Manager.Common.WinClientUpdate;
using TzSaInfo = Brimelio.Manager.Server.TC.MelmeRenInfo;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Every member is static. Each operation opens and disposes its own agent connection, so calls
    /// for different clients share nothing but the static fields below.
    /// </summary>
    public class GaldaVioAgentManager
    {
        /// <summary>
        /// Pairs each action with a rule string that covers the whole IPv4 range and ends in the
        /// action's own numeric value (0, 1 or 2).
        /// </summary>
        private enum TVNC_ACTION : short
        {
            [Description("0.0.0.0-255.255.255.255:0")]
            Allow = 0x0,
            [Description("0.0.0.0-255.255.255.255:1")]
            Deny = 0x1,
            [Description("0.0.0.0-255.255.255.255:2")]
            Query = 0x2
        }

        /// <summary>
        /// When true, RegisterWsClient returns an empty ID right after the cancellation check,
        /// before it validates input or opens any connection.
        /// </summary>
        private static bool EXCLUDE_TZSA = false;
        /// <summary>
        /// Both timeouts are in milliseconds and start at 30000. The static constructor replaces
        /// them with MgrSettings values. DISCOVERY_TIMEOUT bounds the connection opened during
        /// registration, and RPC_TIMEOUT bounds every OpenConnection(id) call that gives no
        /// explicit timeout.
        /// </summary>
        private static int DISCOVERY_TIMEOUT = 30000;
        private static int RPC_TIMEOUT = 30000;
        /// <summary>
        /// Passed to MgrDiscovery.WaitForOffline after reboots. SystemShutdownAndWait also uses it
        /// whenever its caller passes zero or a negative timeout.
        /// </summary>
        public const int DEFAULT_STATUS_TIMEOUT = 300;
        /// <summary>
        /// Offline wait that ExecuteWinUpdate uses after rebooting a client when an update asks for
        /// it.
        /// </summary>
        private const int DEFAULT_WAIT_TIMEOUT = 180;

        // Registry / system constants used by this class
        private const string CURRENT_VERSION_REGKEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string VERSION_REGVALUE = "CurrentVersion";
        private const string BUILD_NUMBER_REGVALUE = "CurrentBuildNumber";
        private const string CSD_VERSION_REGVALUE = "CSDVersion";

        private const string PRODUCT_OPTIONS_REGKEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\ProductOptions";
        private const string SUITE_REGVALUE = "ProductSuite";
        private const string PRODUCT_TYPE_REGVALUE = "ProductType";

        private const string ENVIRONMENT_REGKEY = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        private const string ARCHITECTURE_REGVALUE = "PROCESSOR_ARCHITECTURE";

        private const string OEMINFO_MODEL_REGKEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation";
        private const string OEMINFO_MODEL_REGVALUE = "Model";

        /// <summary>
        /// Winlogon values read and written by the auto-logon helpers. AutoAdminLogon and
        /// ForceAutoLogon count as enabled only when they hold the exact string "1".
        /// </summary>
        private const string WINLOGON_REG_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
        private const string AUTO_LOGON_VALUE = "AutoAdminLogon";
        private const string FORCE_AUTO_LOGON_VALUE = "ForceAutoLogon";
        private const string AUTO_DOMAIN_VALUE = "DefaultDomainName";
        private const string AUTO_USERNAME_VALUE = "DefaultUserName";
        private const string AUTO_PASSWORD_VALUE = "DefaultPassword";

        private const string HIDDEN_USERLIST_REGKEY = WINLOGON_REG_PATH + @"\SpecialAccounts\UserList";
        private const string REMOTE_ADMIN_USER = "telveniaManager";

        /// <summary>
        /// EnsureAgentReadyForRename reads ImageState and refuses a rename while it holds any
        /// non-blank value other than IMAGE_STATE_COMPLETE.
        /// </summary>
        private const string SYSPREP_STATE_REGKEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State";
        private const string SYSPREP_STATE_REGVALUE = "ImageState";
        private const string SYSPREP_COMPLETE_STATE = "IMAGE_STATE_COMPLETE";

        private const string RVNC_REGKEY = @"HKLM\SOFTWARE\RealVNC\WinVNC4";
        private const string RVNC_PROMPT_REGVALUE = "QueryConnect";

        private const string TVNC_REGKEY = @"HKLM\SOFTWARE\TightVNC\Server";
        private const string TVNC_IPAC_REGVALUE = "IpAccessControl";
        private const string TVNC_ACCEPT_ON_TIMEOUT_REGVALUE = "QueryAcceptOnTimeout";
        private const string TVNC_QUERY_TIMEOUT_REGVALUE = "QueryTimeout";

        private const string PXE_RELAY_REGPATH = @"HKLM\SOFTWARE\telveNia\XTC Agent";
        private const string PXE_RELAY_VALUE = "EnablePXERelay";

        /// <summary>
        /// Sysprep reads KeyNumber from the WOW6432Node path. A positive value there overrides the
        /// key number parsed from the settings XML.
        /// </summary>
        private const string AGENT_MODEL_REGPATH = @"HKLM\SOFTWARE\telveNia\Model";
        private const string AGENT_MODEL_REGPATH_X86 = @"HKLM\SOFTWARE\WOW6432Node\telveNia\Model";
        private const string KEY_NUMBER_VALUE = "KeyNumber";

        /// <summary>
        /// These sub-paths are combined with the client's WinDir and SystemDrive. The answer file
        /// goes to &lt;SystemDrive&gt;\setup, and the cached Panther unattend.xml is deleted first
        /// so an older answer file is not picked up.
        /// </summary>
        private const string SYSPREP_EXE_SUBPATH = @"System32\sysprep\sysprep.exe";
        private const string SYSPREP_EXE_SUBPATH_32BIT_ON_X64 = @"Sysnative\sysprep\sysprep.exe";
        private const string CACHED_UNATTEND_FILE_SUBPATH = @"Panther\unattend.xml";
        private const string SYSPREP_ANSWER_REMOTE_SUBPATH = @"setup";

        /// <summary>
        /// IDs whose registration is in progress. RegisterWsClient adds an ID before it connects
        /// and removes it in finally, so a second registration for the same ID that arrives
        /// meanwhile returns an empty string at once.
        /// </summary>
        private static ArrayList g_registering = new ArrayList();
        /// <summary>
        /// Longest time a group auto-naming thread waits for another thread holding the same
        /// group's mutex. On timeout the client is left unrenamed and the method returns false.
        /// </summary>
        private static readonly TimeSpan GroupAutoNamingMutexTimeout = TimeSpan.FromMinutes(5.0);

        /// <summary>
        /// Runs once before the class is first used, so every connection made here already sees the
        /// configured timeouts rather than the 30000 ms defaults.
        /// </summary>
        static GaldaVioAgentManager()
        {
            DISCOVERY_TIMEOUT = MgrSettings.Instance.DiscoveryTimeout;
            RPC_TIMEOUT = MgrSettings.Instance.AgentRpcTimeout;
        }

        /// <summary>
        /// Opens an agent connection to a host string with up to three attempts, pausing one second
        /// between them. A null connection and an exception both count as a failed attempt. Returns
        /// null after the third failure, so with 30 s timeouts the worst case is about 3 × 30 s
        /// plus 2 s of sleeps.
        /// </summary>
        private static GaldaVioApiClient OpenHostConnection(string methodName, string host, int rpcTimeout, string id)
        {
            var hosts = IPAddressExtensions.ParseIPEndPoint(host);
            if (hosts != null && hosts.Port == 65535)
            {
                hosts.Port = AgentConnections.GetOnDemandPort(id, "tzsa", hosts);
                host = IPAddressExtensions.ToSimpleString(hosts);
            }

            const int maxAttempts = 3;
            const int delayBetweenAttemptsMs = 1000;

            for (int attempt = 0; attempt < maxAttempts; attempt++)
            {
                try
                {
                    // The timeout is kept in milliseconds but the client takes whole seconds, so
                    // integer division is used: 30000 becomes 30, and anything under 1000 becomes
                    // 0.
                    var conn = GaldaVioApiClient.OpenConnection(host, 0, rpcTimeout / 1000);
                    if (conn != null)
                    {
                        ServerLog.LogDebug($"({methodName}, {host}) GaldaVioApiClient connection established.", Array.Empty<object>());
                        return conn;
                    }
                }
                catch (Exception e)
                {
                    ServerLog.LogDebug($"({methodName}, {host}) GaldaVioApiClient connection attempt {attempt + 1} failed: {e.Message}", Array.Empty<object>());
                }

                // No sleep follows the last attempt, so failure is reported without an extra
                // one-second delay.
                if (attempt < maxAttempts - 1)
                {
                    Thread.Sleep(delayBetweenAttemptsMs);
                }
            }

            ServerLog.LogError($"({methodName}, {host}) Failed to establish GaldaVioApiClient connection after {maxAttempts} attempts.", Array.Empty<object>());
            return null;
        }

        /// <summary>
        /// Connects to a host string directly, without the client lookup and Alive check in
        /// OpenConnection. RegisterWsClient uses it because it works from a relay endpoint. The
        /// caller is logged as "Unknown".
        /// </summary>
        private static GaldaVioApiClient OpenHostConnection(string host, int rpcTimeout, string id)
        {
            return OpenHostConnection("Unknown", host, rpcTimeout, id);
        }

        /// <summary>
        /// Resolves a client ID to a host and opens a connection. Returns null when the client
        /// entry is missing or the client is not marked Alive. A non-null result belongs to the
        /// caller, which must dispose it; every caller here does so with a using block.
        /// </summary>
        public static GaldaVioApiClient OpenConnection(string id, int rpcTimeout)
        {
            // Get the name of calling method (used for debugging logs)
            StackTrace stackTrace = new StackTrace();
            StackFrame stackFrame = null;
            string callingMethod = "";
            string hostStr = "";

            try
            {
                // Frame 0 is this method. The walk skips every frame whose method name contains
                // this method's name, so a call through the OpenConnection(id) overload is
                // attributed to that overload's caller. For example, a call from TakeOwnership
                // logs as "GaldaVioAgentManager::TakeOwnership".
                for (int i = 1; i < stackTrace.FrameCount; i++)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    if (!stackFrame.GetMethod().Name.Contains(MethodBase.GetCurrentMethod().Name))
                    {
                        break;
                    }
                }
                // If no other frame was found, the last frame examined is used. If the frame has
                // no ReflectedType, the exception lands in the catch and the caller name stays
                // empty, which affects only the log text.
                callingMethod = stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name;
            }
            catch
            {
                callingMethod = "";
            }

            // Thin client ID trying to connect to?
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return null;
            }

            // Host and DB record for that thin client
            var connInfo = AgentConnections.GetInfo(tc.Id);
            // A stored connection record wins over the client's LastIP, so a client registered
            // through the relay is reached at the endpoint recorded at registration rather than at
            // its LAN address.
            if (connInfo != null)
            {
                hostStr = connInfo.HostString;
                var _ = connInfo.UsingWsRelay;
            }
            else
            {
                hostStr = tc.LastIP;
            }

            // If thin client is not alive, don't bother trying to connect
            if (!tc.Alive)
            {
                ServerLog.LogWarning($"({hostStr}, {tc.Id}, {tc.Name}) Client may not be online.");
                return null;
            }
            
            // callingMethod only labels the log lines of the connection attempts. It plays no part
            // in choosing the host.
            return OpenHostConnection(callingMethod, hostStr, rpcTimeout, id);
        }
        /// <summary>
        /// Uses RPC_TIMEOUT, which the static constructor loads from MgrSettings.AgentRpcTimeout.
        /// </summary>
        public static GaldaVioApiClient OpenConnection(string id)
		{
			return OpenConnection(id, RPC_TIMEOUT);
        }

        /// <summary>
        /// Authenticates this server with the client's agent, disables UWF, can reset the local
        /// Administrator password, and can reboot the client. With rebootOk true the result is
        /// whether the client went offline after the reboot. With rebootOk false, a successful
        /// authentication alone returns true. It throws IdLockedException when another task holds
        /// the ID and returns false when the entry or the connection is missing.
        /// </summary>
        public static bool TakeOwnership(string id, string password = "",
                                         bool rebootOk = true, bool setPassword = false)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            // The lock check comes before the connection is opened, so a busy ID fails fast
            // without network traffic. Callers that hold the lock themselves must release it
            // before calling here.
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} ID has been locked by another task.");
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            var success = false;

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null)
                {
                    try
                    {
                        // The lock is taken only after a connection exists. The finally below
                        // releases it on every path out of the try, including the early return
                        // after a failed authentication.
                        MgrThinClient.Instance.LockId(id);

                        if (!tzclient.AuthenticateAsync(password, password).ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Failed to authenticate with GaldaVioAgent.");
                            return false;
                        }

                        // A failed UWF disable is only logged. Ownership still counts as taken,
                        // and any changes made on the client while UWF stays on may not persist.
                        if (tzclient.IsUwfEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            if (!tzclient.DisableUwfAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Failed to disable UWF.");
                            }
                        }

                        // Runs only when asked and the password is non-empty. The Administrator
                        // account is added or re-enabled as an admin with this password. A failure
                        // is logged and does not change the result.
                        if (setPassword && !string.IsNullOrEmpty(password))
                        {
                            // Explicitly update the admin account password
                            var addReq = new AddUserRequest { Username = "Administrator", Password = password, AddAsAdmin = true };
                            try
                            {
                                var result = tzclient.AddOrEnableLocalUserAsync(addReq).ConfigureAwait(false).GetAwaiter().GetResult();
                                ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Set local admin password result: {result}");
                            }
                            catch (Exception exptn)
                            {
                                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Failed to set local admin password: {exptn.Message}");
                            }
                        }

                        // success takes the WaitForOffline result, not the reboot reply, so a
                        // reboot the agent accepts but that never takes the client offline still
                        // reports false. The connection record is removed once the wait ends.
                        if (rebootOk)
                        {
                            try
                            {
                                var rebooted = tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                                ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} System reboot initiated: {rebooted}");
                                success = MgrDiscovery.WaitForOffline(AgentConnections.GetIpString(id), DEFAULT_STATUS_TIMEOUT);
                                AgentConnections.Remove(id, true);
                            }
                            catch (Exception exptn)
                            {
                                ServerLog.LogException(exptn, showCallStack: true, $"{TzSaInfo.BaseInfo(tc)} Failed to reboot system.");
                            }
                        }
                        else
                        {
                            success = true;
                        }
                        return success;
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, $"{TzSaInfo.BaseInfo(tc)} Failed to take ownership.");
                        return false;
                    }
                    finally
                    {
                        MgrThinClient.Instance.UnlockId(id);
                    }
                }
            }

            // Reached only when no connection could be opened, so success still holds false.
            return success;
        }

        /// <summary>
        /// Sends a reboot or shutdown and returns at once without waiting for the client to go
        /// offline. Unlike SystemShutdownAndWait it does not check Authorized on this side, so the
        /// agent's own reply decides the result.
        /// </summary>
        public static bool SystemShutdown(string id, bool reboot)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} ID has been locked by another task.");
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null)
                {
                    try
                    {
                        bool success;
                        if (reboot)
                        {
                            success = tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            success = tzclient.SystemShutdownAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        }

                        // The cached connection record is dropped only after the agent accepts the
                        // command. A false reply falls through and returns false with the record
                        // kept.
                        if (success)
                        {
                            AgentConnections.Remove(id, true);
                            return true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reboots or shuts down the client and waits for it to go offline. Returns true only when
        /// the wait succeeds. When this session is not authorized it can first retake ownership,
        /// but only if the database already marks the client Authorized and the caller passed
        /// retakeOwnership.
        /// </summary>
        public static bool SystemShutdownAndWait(string id, bool reboot, int statusTimeout, bool retakeOwnership = false)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} ID has been locked by another task.");
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            var success = false;

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null)
                {
                    if (!tzclient.Authorized)
                    {
                        if (tc.Authorized && retakeOwnership)
                        {
                            // rebootOk is false here, so TakeOwnership only authenticates and
                            // disables UWF, then returns. It locks and unlocks the ID itself and
                            // throws if the ID is already locked, which is why this method never
                            // holds the lock. After it succeeds, the same connection object is
                            // used for the power command.
                            if (!TakeOwnership(id, "", false, false))
                            {
                                ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Cannot shutdown client because this manager server does not have ownership.");
                                return false;
                            }
                        }
                        else
                        {
                            ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Cannot shutdown client because this manager server does not have ownership.");
                            return false;
                        }
                    }

                    try
                    {
                        bool rebooted;
                        if (reboot)
                        {
                            rebooted = tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            rebooted = tzclient.SystemShutdownAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        }

                        if (rebooted)
                        {
                            // A non-positive timeout picks the default. For example, 0 becomes
                            // DEFAULT_STATUS_TIMEOUT (300), while 120 is passed through unchanged.
                            success = MgrDiscovery.WaitForOffline(AgentConnections.GetIpString(id), statusTimeout > 0 ? statusTimeout : DEFAULT_STATUS_TIMEOUT);
                            AgentConnections.Remove(id, true);
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// No agent call sits behind this method. For every ID it logs a warning and returns false.
        /// </summary>
        public static bool CancelShutdown(string id)
        {
            ServerLog.LogWarning($"({id}) CancelShutdown not supported by GaldaVioAgent.");
            return false;
        }

        /// <summary>
        /// Prepares an authorized client by turning UWF off. If UWF is on and the disable succeeds,
        /// it reboots and waits when reboot is true, or returns true right away when reboot is
        /// false. If UWF is already off it returns true without rebooting. A failed disable returns
        /// false. The timeout parameter is not read. Throws IdLockedException when the ID is busy.
        /// </summary>
        public static bool Reseal(string id, bool reboot, int timeout)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} ID has been locked by another task.");
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            var success = false;

            using (var tzclient = OpenConnection(id))
            {
                // An unauthorized session returns false. Unlike SystemShutdownAndWait, no
                // ownership retake is tried.
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        MgrThinClient.Instance.LockId(id);

                        if (tzclient.IsUwfEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            if (tzclient.DisableUwfAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                            {
                                if (reboot)
                                {
                                    success = tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                                    if (success)
                                    {
                                        success = MgrDiscovery.WaitForOffline(AgentConnections.GetIpString(id), DEFAULT_STATUS_TIMEOUT);
                                        AgentConnections.Remove(id, true);
                                    }
                                }
                                else
                                {
                                    success = true;
                                }
                            }
                        }
                        else
                        {
                            success = true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                    finally
                    {
                        MgrThinClient.Instance.UnlockId(id);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Fills tc.Info with the client's OS version string and, when it can find one, the OEM
        /// model. Returns true once the version is recorded, even if no model was found. Returns
        /// false for a null agent or on any exception, which is logged. The result is used on tc
        /// through the ref parameter.
        /// </summary>
        private static bool GetOemOsInfo(GaldaVioApiClient agent, ref ThinClient tc)
        {
            string data = "";

            if (agent != null)
            {
                try
                {
                    var v = agent.GetOsVersionAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    // Builds the version from the agent's OSVERSIONINFOEX fields. SuiteMask is
                    // narrowed to ushort and the architecture to short so they can be cast to the
                    // Common enums.
                    var ver = new WinClientVersion(
                        v.OsVersionInfoEx.PlatformId,
                        (int)v.OsVersionInfoEx.MajorVersion,
                        (int)v.OsVersionInfoEx.MinorVersion,
                        (int)v.OsVersionInfoEx.BuildNumber,
                        v.OsVersionInfoEx.CSDVersion,
                        (Common.ProductSuite)(ushort)v.OsVersionInfoEx.SuiteMask,
                        (Common.ProductType)(int)v.OsVersionInfoEx.ProductType,
                        (int)v.OsVersionInfoEx.ServicePackMajor,
                        (int)v.OsVersionInfoEx.ServicePackMinor,
                        (Common.Architecture)(short)(int)v.OsArchitecture,
                        v.Is64BitOS);

                    if (ver != null)
                    {
                        tc.Info["OSVersion"] = ver.ToString();

                        // On a WOW64 client only the registry value is tried. Otherwise, when the
                        // registry has no model and the session is authorized, the code falls back
                        // to downloading the client's OEMINFO.INI.
                        if (ver.IsWow64)
                        {
                            if (!string.IsNullOrWhiteSpace(data = agent.GetRegStringAsync(OEMINFO_MODEL_REGKEY, OEMINFO_MODEL_REGVALUE).ConfigureAwait(false).GetAwaiter().GetResult()))
                            {
                                tc.Info[OEMINFO_MODEL_REGVALUE] = data.Trim();
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(data = agent.GetRegStringAsync(OEMINFO_MODEL_REGKEY, OEMINFO_MODEL_REGVALUE).ConfigureAwait(false).GetAwaiter().GetResult()))
                            {
                                tc.Info[OEMINFO_MODEL_REGVALUE] = data.Trim();
                            }
                            else if (agent.Authorized)
                            {
                                // Path.GetTempFileName creates an empty file, so the Length > 0
                                // check is what proves the download wrote something. The file is
                                // deleted afterwards whether or not a model line was found.
                                var tmpfile = new FileInfo(Path.GetTempFileName());
                                if (agent.DownloadFileAsync(@"C:\Windows\system32\OEMINFO.INI", tmpfile.FullName).ConfigureAwait(false).GetAwaiter().GetResult() && tmpfile.Exists && tmpfile.Length > 0)
                                {
                                    using (var reader = tmpfile.OpenText())
                                    {
                                        while (reader != null && !reader.EndOfStream)
                                        {
                                            data = reader.ReadLine();
                                            if (!string.IsNullOrWhiteSpace(data) && data.StartsWith(OEMINFO_MODEL_REGVALUE, StringComparison.OrdinalIgnoreCase))
                                            {
                                                // The whole line is stored, for example "Model=XYZ
                                                // 100", and AddValueString is left to split it. Only
                                                // the first line that starts with "Model" (any case)
                                                // is used.
                                                tc.Info.AddValueString(data);
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (tmpfile.Exists)
                                {
                                    tmpfile.Delete();
                                }
                            }
                        }
                        return true;
                    }
                }
                catch (Exception exptn)
                {
                    ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                }
            }
            return false;
        }

        /// <summary>
        /// Registers, or refreshes, a client that announced itself through the WebSocket relay. It
        /// builds a relay ConnectionInfo, connects to the agent, writes the client, logical client,
        /// WS connection, local users and group node to the database, then queues a config sync.
        /// Returns the client ID that was stored, or an empty string when registration is skipped,
        /// cancelled or fails. The token is checked between database steps, so a cancellation can
        /// leave some records written.
        /// </summary>
        public static string RegisterWsClient(IPEndPoint host, Server.JsonRpc.Objects.SysInfo sysinfo,
                                              Server.JsonRpc.Objects.AccessInfo access, Server.JsonRpc.Objects.WsInfo wsinfo,
                                              CancellationToken? token = null)
        {
            // Cancellation is checked before anything else, so a cancelled request returns through
            // OperationCanceledException handling only once inside the try. This first check
            // throws straight to the caller.
            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
			if (EXCLUDE_TZSA) return "";

			#region Initialize variables
			int groupId = 0;
            bool generatedId = false;
            ConnectionInfo connInfo;
            IPAddress addr;
            Version agentVersion, wsAgentVersion;
            ThinClient tcsaved;
            bool addedRegistering = false;
            #endregion

            // Both payloads are needed to build the record: sysinfo supplies the ID and hardware
            // data, and wsinfo the relay ports.
            if (sysinfo == null || wsinfo == null)
            {
                ServerLog.LogWarning($"({host}) Unable to register client. Invalid product info received.");
                return "";
            }

            if (sysinfo.Id.IsEmpty())
            {
                ServerLog.LogDebug(Level.Debug, $"RegisterWsClient sysinfo.Id.IsEmpty()");
                return "";
            }

            // A live direct (non-relay) connection for the same ID normally wins and the relay
            // registration is dropped. When CloudConnectionSupersedes is set, the direct record is
            // removed and the relay takes over.
            connInfo = AgentConnections.GetInfo(sysinfo.Id);
            if (connInfo != null && !connInfo.UsingWsRelay)
            {
                if (!MgrSettings.Instance.CloudConnectionSupersedes)
                {
                    return "";
                }
                AgentConnections.Remove(sysinfo.Id, true);
            }

            // NetIp is preferred over InetAddr. An unparseable value leaves addr null, and then
            // the record gets no secondary endpoint.
            addr = null;
            if (!sysinfo.NetIp.IsEmpty())
            {
                if (!IPAddress.TryParse(sysinfo.NetIp, out addr))
                {
                    addr = null;
                }
            }
            else if (!sysinfo.InetAddr.IsEmpty())
            {
                if (!IPAddress.TryParse(sysinfo.InetAddr, out addr))
                {
                    addr = null;
                }
            }

            // The primary endpoint is the relay host's address with the client's HTTP WS port.
            // MsRpcWsPort reuses the HTTP WS port, and a zero or negative port is stored as 0.
            connInfo = new ConnectionInfo(sysinfo.Id, new IPEndPoint(host.Address, wsinfo.HttpWsPort),
                AgentType.WsAgent, true, addr != null ? new IPEndPoint(addr, 52520) : null, addr, true)
            {
                HttpWsPort = wsinfo.HttpWsPort > 0 ? wsinfo.HttpWsPort : 0,
                MsRpcWsPort = wsinfo.HttpWsPort > 0 ? wsinfo.HttpWsPort : 0,
                VncWsPort = wsinfo.VncWsPort,
                RdpWsPort = wsinfo.RdpWsPort,
                RegistrationCode = access.RegistrationCode
            };

            // Both versions are optional, and a string that does not parse leaves its variable
            // null. When both parse, connInfo ends up with the WS agent version, while the client
            // record below takes agentVersion first.
            agentVersion = null;
            if (Version.TryParse(sysinfo.AgentVersion, out agentVersion))
            {
                connInfo.AgentVersion = agentVersion;
            }

            wsAgentVersion = null;
            if (Version.TryParse(sysinfo.WsAgentVersion, out wsAgentVersion))
            {
                connInfo.AgentVersion = wsAgentVersion;
            }

            tcsaved = null;
            var id = new ThinClient(sysinfo.Id);
            id.UsingWsRelay = true;

			try
			{
				if (host == null || host.Equals(IPAddress.Any) || host.Equals(IPAddress.None))
				{
					ServerLog.LogWarning($"Invalid IP address specified" + (host != null ? $" ({host})" : "") + ".");
					return "";
				}

				if (!DBConnection.Instance.Connected)
				{
					ServerLog.LogError($"({host}) Unable to register client. Database connection not established.");
					return "";
				}

				// Blocks a second concurrent registration of the same ID. addedRegistering records
				// that this call owns the entry, so finally removes it only in that case.
				if (ArrayList.Synchronized(g_registering).Contains(sysinfo.Id))
				{
					return "";
				}

				ArrayList.Synchronized(g_registering).Add(sysinfo.Id);
				addedRegistering = true;

                // Uses the discovery timeout and connects by host string, because the client may
                // not yet have an entry that OpenConnection could look up.
                using (var agent = OpenHostConnection(connInfo.HostString, DISCOVERY_TIMEOUT, sysinfo.Id))
                {
                    if (agent == null)
                    {
                        return "";
                    }

                    id.Id = agent.Id;
                    id.Name = agent.Name;
                    id.IpEndPoint = connInfo.Host;
                    id.LastIP = id.IP = agent.Address;
                    id.Authorized = agent.Authorized;
                    id.Platform = ClientPlatform.WindowsEmbedded;
                    id.AgentType = AgentType.WsAgent;
                    id.Version = agentVersion ?? wsAgentVersion;
                    id.Model = sysinfo.Model;
                    id.MAC = NetUtils.CleanUpMAC(sysinfo.MAC);

                    // The agent's ID is kept only if it has at least 12 characters and parses as a
                    // MAC address. Otherwise the computer name becomes the ID and generatedId is
                    // set, which also skips the rekeying step below.
                    if (id.Id.IsEmpty() || id.Id.Length < 12 || NetUtils.ParseMAC(id.Id) == PhysicalAddress.None)
                    {
                        id.Id = id.Name;
                        generatedId = true;
                    }

                    if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                    if (!id.Id.IsEmpty())
                    {
                        // We have a valid ID value. Proceed...
                        ServerLog.LogDebug(Level.Debug, $"Registering Windows Embedded device " + TzSaInfo.BaseInfo(id) + " ...");

                        // Handles a client that was stored under its name and now reports a
                        // MAC-based ID. Any row already under the new ID is deleted, and the
                        // name-keyed client and logical-client rows are rekeyed to that ID. This
                        // happens only when the stored name matches and no live connection uses
                        // the old key. The config group node is then updated so its label and
                        // platform match.
                        if (!generatedId &&
                        DAOThinClient.Exists(id.Name) &&
                        !AgentConnections.IsAlive(id.Name) &&
                        DAOThinClient.GetName(id.Name).EqualsIgnoreCase(id.Name))
                        {
                            // Remove old XTC entries
                            DAOThinClient.Delete(id.Id);
                            DAOThinClient.UpdateId(id.Name, id.Id);
                            DAOLogicalThinClient.Delete(id.Id);
                            DAOLogicalThinClient.UpdateId(id.Name, id.Id);
                            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                            if (0 < (groupId = DAOConfigGroup.FindThinClient(id.Id)))
                            {
                                DAOConfigGroup.UpdateInfo(groupId, ConfigGroupType.ThinClient, id.Name,
                                    id.Id, "Local Machine", $"Thin client {id.Model}", ClientPlatform.WindowsEmbedded);
                            }
                        }

                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                        // Get existing client info from db, so we can update only the needed entries
                        tcsaved = DAOThinClient.Get(id.Id);
                        if (tcsaved != null)
                        {
                            // The stored InfoString is copied first, so the keys set below
                            // (OSVersion, Model, VNCPromptEnabled) replace only themselves and
                            // every other saved key survives InsertOrUpdate.
                            id.InfoString = tcsaved.InfoString;
                        }
                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                        // Link the WS connection record to the relay-assigned ID
                        AgentConnections.RegisterWsRelay(connInfo, true);

                        // Blank name, MAC and model are stored as "unknown" so the database row
                        // never holds empty identifying fields.
                        if (id.Name.IsEmpty()) id.Name = "unknown";

                        if (id.MAC.IsEmpty()) id.MAC = "unknown";

                        if (id.Model.IsEmpty()) id.Model = "unknown";
                        
                        // Disk sizes arrive as MB strings and are stored in GB. For example,
                        // "512000" becomes 500, and a value that does not parse becomes 0. RAM
                        // capacity arrives in MB and is stored in bytes, so 4096 becomes
                        // 4294967296. RAMFree is already in bytes.
                        id.HDDCap = (double.TryParse(sysinfo.HDCapacity, out double hdCap) ? hdCap : 0) / 1024; // MB -> GB
                        id.HDDFree = (double.TryParse(sysinfo.HDFree, out double hdFree) ? hdFree : 0) / 1024; // MB -> GB
                        id.RAMCap = sysinfo.RAMCap * 1024d * 1024d; // MB -> Bytes
                        id.RAMFree = sysinfo.RAMFree; // Bytes
                        id.EWFState = agent.IsUwfEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult() ? EWFState.Enabled : EWFState.Disabled;
                        GetOemOsInfo(agent, ref id);

                        // Query for the domain membership of the tc
				        var dmInfo = agent.GetDomainMembershipAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        // A domain member stores its domain name. A workgroup machine stores its
                        // workgroup name in the same DomainName field.
                        id.DomainMembership = dmInfo.IsDomainMember ? DomainMembership.Domain : DomainMembership.Workgroup;
                        id.DomainName = !string.IsNullOrWhiteSpace(dmInfo.DomainName) ? dmInfo.DomainName : dmInfo.WorkgroupName;

                        // Get client info/settings
                        if (agent.Authorized)
                        {
                            // Only an authorized session can read this setting, so an unauthorized
                            // client keeps whatever value the copied InfoString already held.
                            id.Info["VNCPromptEnabled"] = ConfigBool.ToLowerString(agent.IsVncPromptEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult());
                        }

                        id.Timestamp = DateTime.Now;
                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                        // Write/update entry in database
                        DAOThinClient.InsertOrUpdate(id, false);
                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                        // Add logical device
                        MgrThinClient.Instance.AddLogicalClient(id.Id);
                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                        // Write/update WS connection record
                        DAOWsClient.InsertOrUpdate(connInfo);

                        if (agent.Authorized)
                        {
                            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                            // Add/update local user accounts
                            var users = agent.GetLocalUsersAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                            // Stored users are replaced only when the agent returns at least one
                            // user, so an empty or failed query keeps the previous rows. A user
                            // without a role is stored with role -1.
                            if (users != null && users.Count > 0)
                            {
                                DAOLocalUser.DeleteUsers(id.Id);
                                foreach (var user in users)
                                {
                                    DAOLocalUser.SetLocalUser(id.Id, user.Role.HasValue ? (int)user.Role.Value : -1, user.Name, user.SID);
                                }
                            }

                            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }

                            // Add group tree node
                            if (!DAOConfigGroup.ThinClientExist(id.Id))
                            {
                                // A new node goes under the manager root. A client already in the
                                // tree keeps its current place and group.
                                DAOConfigGroup.Insert(DAOConfigGroup.GetRootId(ConfigGroupType.ManagerRoot),
                                        ConfigGroupType.ThinClient, id.Name, id.Id, "Local Machine", $"Thin client {id.Model}", ClientPlatform.WindowsEmbedded);
                            }

                            // RDP not supported/used for WS-enabled TzSA 
                            var rdpep = id.IpEndPoint;
                            var connStr = IPAddressExtensions.ToSimpleString(id.IpEndPoint);
                            if (rdpep.Port == 65535)
                            {
                                rdpep.Port = AgentConnections.GetOnDemandPort(id.Id, "tzsa", null);
                                connStr = IPAddressExtensions.ToSimpleString(rdpep);
                            }

                            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
                        }

                        if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
                        // The ID is queued for config sync only after every database write
                        // succeeded. The returned ID may be the computer name when the agent's ID
                        // was rejected above.
                        ConfigSyncQueue.Instance.Add(id.Id);

                        ServerLog.LogMessage($"Registered Windows device: " + TzSaInfo.BaseInfo(id));
                        return id.Id;
                    }
                    else
                    {
                        ServerLog.LogWarning($"({host}) Received an empty ID string.");
                    }
                }
			}
            catch (OperationCanceledException)
            {
                ServerLog.LogWarning($"({host}) Registration cancelled.");
                return String.Empty;
            }
            catch (Exception exptn)
			{
				// When the on-demand port lookup failed with its no-port error, the relay endpoint
				// is disconnected under the "wregister" tag so the next announcement starts fresh.
				ServerLog.LogException(exptn, showCallStack: true, TzSaInfo.BaseInfo(id) ?? "");
				if (exptn.Message.IndexOf("GetOnDemandPortNoPort") != -1)
				{
					var connectEp = IPAddressExtensions.ParseIPEndPoint(connInfo.HostString);
					AgentConnections.DisconnectEndPoint(sysinfo.Id, "wregister", connectEp);
				}
			}
			finally
			{
                // Runs on every exit from the try, including the early returns after the entry was
                // added, so the ID never stays blocked.
                if (addedRegistering && !string.IsNullOrWhiteSpace(sysinfo.Id))
                {
				    ArrayList.Synchronized(g_registering).Remove(sysinfo.Id);
                }
			}
			return "";
        }

        /// <summary>
        /// Maps the agent's process list, sorted by ascending process ID, to WtsProcessInfo. Any
        /// failure or an empty list gives an empty array rather than null. Unlike most operations
        /// here, an unauthorized session may still list processes.
        /// </summary>
        public static WtsProcessInfo[] EnumProcesses(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null)
                {
                    try
                    {
                        var procs = tzclient.GetProcessesAsync(ProcessSortOrder.IdAscending).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (procs != null && procs.Count > 0)
                        {
                            return procs.Select(p => new WtsProcessInfo
                            {
                                ProcessId = p.Id,
                                SessionId = p.SessionId,
                                ProcessName = p.ProcessName
                            }).ToArray();
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return new WtsProcessInfo[] { };
        }

        /// <summary>
        /// Needs an authorized session. Returns the agent's reply to killing the process ID, or
        /// false when the connection is missing or the call throws.
        /// </summary>
        public static bool KillProcess(string id, int pid)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        bool result = tzclient.KillProcessByIdAsync(pid).ConfigureAwait(false).GetAwaiter().GetResult();

                        return result;
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs Sysprep on the client with an answer file built from xmlSettings. In order, it
        /// clears auto logon, builds and uploads the answer file, enables PXE boot, and runs
        /// sysprep.exe, waiting for it to exit. When reboot is true it also reboots the client.
        /// Returns true only when Sysprep exited with code 0. The reboot result is logged and does
        /// not change the return value. Throws IdLockedException when the ID is busy.
        /// </summary>
        public static bool Sysprep(string id, string xmlSettings, string username, string password, bool reboot)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} ID has been locked by another task.");
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            var success = false;
            SysprepSettings sysprepSettings;

            string localUnattendPath = "";
            string remoteUnattendPath = "";
            bool isAdminUser = false;
            bool autoLogonEnabled = false;
            bool forceAutoLogon = false;
            string savedAutoLogonDomain = "";
            string savedAutoLogonUsername = "";
            string savedAutoLogonPassword = "";
            int sysprepExitCode = 0;

            using (var tzclient = OpenConnection(tc.Id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        MgrThinClient.Instance.LockId(tc.Id);

                        ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Running sysprep on client...");

                        // Disable HRM auto logon
                        if (GetAutoLogonInfo(tzclient, ref autoLogonEnabled, ref forceAutoLogon, ref savedAutoLogonDomain, ref savedAutoLogonUsername, ref savedAutoLogonPassword) && autoLogonEnabled)
                        {
                            SetAutoLogonInfo(tzclient, false, false, savedAutoLogonDomain, savedAutoLogonUsername, savedAutoLogonPassword);
                        }

                        var osv = tzclient.GetOsVersionAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        if (osv == null)
                        {
                            throw new InvalidOperationException("Failed to retrieve client OS version for sysprep.");
                        }
                        var version = osv.GetVersion();
                        // Only two architectures are told apart: a 64-bit client is treated as
                        // Amd64 and anything else as X86.
                        var arch = (ProcessorArchitecture)(tzclient.Is64Bit() ? ProcessorArchitecture.Amd64 : ProcessorArchitecture.X86);

                        // Settings are parsed for this client's OS version and architecture, then
                        // adjusted by PrepareForClient once the registry key number is known, so
                        // the order of these calls matters.
                        sysprepSettings = SysprepSettings.Parse(xmlSettings, version, arch);

                        var keyNumber = tzclient.GetRegDwordAsync(AGENT_MODEL_REGPATH_X86, KEY_NUMBER_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (keyNumber > 0)
                        {
                            sysprepSettings.KeyNumber = keyNumber;
                        }

                        sysprepSettings.PrepareForClient(version, arch);

                        ServerLog.LogDebug($"{TzSaInfo.BaseInfo(tc)} License key number: '{sysprepSettings.KeyNumber}', arch: '{arch}', os: '{version}'...");

                        // A random subfolder keeps concurrent Sysprep runs for different clients
                        // from overwriting each other's local answer file.
                        var tempUnattendDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                        Directory.CreateDirectory(tempUnattendDir);
                        localUnattendPath = Path.Combine(tempUnattendDir, "sysprep_unattend.xml");

                        sysprepSettings.WriteFile(localUnattendPath);

                        // Send sysprep answer file to thin client
                        var sysDrive = tzclient.GetEnvVarAsync("SystemDrive").ConfigureAwait(false).GetAwaiter().GetResult();
                        var winDir = tzclient.GetEnvVarAsync("WinDir").ConfigureAwait(false).GetAwaiter().GetResult();
                        // A bare drive gets a trailing backslash before combining, because
                        // Path.Combine("C:", "setup") would give the relative "C:setup". For
                        // example, "C:" gives "C:\setup", and the remote file becomes
                        // "C:\setup\sysprep_unattend.xml".
                        var tempSetupPath = Path.Combine(sysDrive.EndsWith(":") ? sysDrive + "\\" : sysDrive, SYSPREP_ANSWER_REMOTE_SUBPATH);

                        remoteUnattendPath = Path.Combine(tempSetupPath, "sysprep_unattend.xml");
                        // Make sure any previous sysprep_unattend.xml is deleted
                        tzclient.DeleteFileAsync(remoteUnattendPath).ConfigureAwait(false).GetAwaiter().GetResult();
                        // Sysprep also reads a cached answer file under WinDir\Panther, so it is
                        // removed to keep only the uploaded file in effect.
                        tzclient.DeleteFileAsync(Path.Combine(winDir, CACHED_UNATTEND_FILE_SUBPATH)).ConfigureAwait(false).GetAwaiter().GetResult();

                        ServerLog.LogDebug($"{TzSaInfo.BaseInfo(tc)} Sending sysprep answer file '{localUnattendPath}'...");

                        // The upload targets the directory, and the file keeps its local name.
                        // That is why the local file carries the same name as remoteUnattendPath.
                        // A failed upload leaves success false and skips the run.
                        if (success = tzclient.UploadFileAsync(localUnattendPath, tempSetupPath).ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            // Ensure boot mode is not forced to local disk for next boot
                            tzclient.EnablePxeBootAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                            // Run Sysprep
                            var sysprepPath = Path.Combine(winDir, SYSPREP_EXE_SUBPATH);

                            // /quit makes Sysprep exit without restarting, so the reboot stays
                            // under this method's control. The answer file path is quoted so
                            // spaces in it are safe on the command line.
                            var sysprepArgs = @"/generalize /oobe /quiet /quit /unattend:" + remoteUnattendPath.Quote();
                            var sysprepCmdLine = sysprepPath.Quote() + " " + sysprepArgs;

                            ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Launching sysprep. Path='{sysprepPath}', Unattend='{remoteUnattendPath}', Cmd={sysprepCmdLine}");

                            isAdminUser = tzclient.IsActiveUserAdminAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                            ServerLog.LogDebug($"{TzSaInfo.BaseInfo(tc)} Active user is admin: {isAdminUser}");

                            ProcessInfo result;

                            // Sysprep must be run as admin user
                            if (isAdminUser)
                            {
                                result = tzclient.RunProcessAsLoggedInUserAsync(new ProcessStartRequest
                                {
                                    CommandLine = sysprepCmdLine,
                                    WaitForExit = true
                                }).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            else
                            {
                                ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Active user is not admin; logging off and running sysprep as '{username}'.");

                                // A non-admin session is logged off first, then Sysprep runs under
                                // the supplied credentials as a local account (domain ".").
                                tzclient.LogoffUserAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                                result = tzclient.RunProcessAsUserAsync(new ProcessStartWithLogonRequest
                                {
                                    CommandLine = sysprepCmdLine,
                                    Domain = ".",
                                    UserName = username,
                                    Password = password,
                                    WaitForExit = true
                                }).ConfigureAwait(false).GetAwaiter().GetResult();
                            }

                            // A null result means the agent call itself failed. Otherwise exit
                            // code 0 alone decides success, and any StdOut or StdErr is logged.
                            if (result == null)
                            {
                                success = false;
                                ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Sysprep process launch returned no result (agent call failed).");
                            }
                            else
                            {
                                sysprepExitCode = result.ExitCode;
                                success = sysprepExitCode == 0;
                                if (!string.IsNullOrWhiteSpace(result.StdOut)) ServerLog.LogDebug($"{TzSaInfo.BaseInfo(tc)} Sysprep StdOut: {result.StdOut}");
                                if (!string.IsNullOrWhiteSpace(result.StdErr)) ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Sysprep StdErr: {result.StdErr}");
                            }

                            // Delete sysprep_unattend.xml
                            tzclient.DeleteFileAsync(remoteUnattendPath).ConfigureAwait(false).GetAwaiter().GetResult();

                            if (!success)
                            {
                                ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Sysprep failed.");
                            }
                            else if (sysprepExitCode == 0)
                            {
                                ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Sysprep completed successfully.");
                                if (reboot)
                                {
                                    // The lock must be released first, because
                                    // SystemShutdownAndWait throws IdLockedException when the ID
                                    // is locked. retakeOwnership is true, so a lost authorization
                                    // is regained before the reboot.
                                    MgrThinClient.Instance.UnlockId(id);
                                    ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Rebooting client...");
                                    if (!SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT, true))
                                    {
                                        ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Timed out waiting for client to reboot.");
                                    }
                                    else
                                    {
                                        ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} Client shut down successfully.");
                                    }
                                    AgentConnections.Remove(id, true);
                                }
                            }
                            else
                            {
                                ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Sysprep returned code: {sysprepExitCode}.");
                                success = false;
                            }
                        }
                        else
                        {
                            ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Failed to send sysprep answer file.");
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, TzSaInfo.BaseInfo(tc) ?? "");
                    }
                    finally
                    {
                        // The local answer file is deleted even after a failure. File.Exists
                        // returns false for the initial empty path, so a run that never wrote a
                        // file does not fail here.
                        if (File.Exists(localUnattendPath)) File.Delete(localUnattendPath);
                        MgrThinClient.Instance.UnlockId(tc.Id);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Reads a registry value through an authorized session. Returns true with the value, or an
        /// empty string for a null value, when the agent returns a result. In every other case it
        /// returns false and value stays empty.
        /// </summary>
        public static bool GetRegistryValue(string id, string keyPath, string valueName, out string value)
        {
            value = "";

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var regVal = tzclient.GetRegValueAsync(keyPath, valueName).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (regVal != null)
                        {
                            value = regVal.Value ?? "";
                            return true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// RegistryValueKind is converted to the agent's RegValueKind by numeric value. The write
        /// counts as successful when the agent returns any non-null result.
        /// </summary>
        public static bool SetRegistryValue(string id, string keyPath, string valueName,
                                            string value, Microsoft.Win32.RegistryValueKind valueKind)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var regVal = new RegValue
                        {
                            KeyPath = keyPath,
                            Name = valueName,
                            Value = value,
                            Kind = (RegValueKind)valueKind
                        };
                        return tzclient.SetRegValueAsync(regVal).ConfigureAwait(false).GetAwaiter().GetResult() != null;
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// On failure status is left as Stopped, so the caller must check the return value before
        /// trusting status.
        /// </summary>
        public static bool GetServiceStatus(string id, string serviceName, out ServiceControllerStatus status)
        {
            status = ServiceControllerStatus.Stopped;

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var svcStatus = tzclient.GetServiceStatusAsync(serviceName).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (svcStatus.HasValue)
                        {
                            status = svcStatus.Value;
                            return true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a service through an authorized session and returns the agent's reply. The
        /// timeout is passed through in seconds, with 30 as the default.
        /// </summary>
        public static bool StartService(string id, string serviceName, int timeoutSeconds = 30)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.StartServiceAsync(serviceName, timeoutSeconds).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern as StartService for stopping a service, also with a 30-second default
        /// timeout.
        /// </summary>
        public static bool StopService(string id, string serviceName, int timeoutSeconds = 30)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.StopServiceAsync(serviceName, timeoutSeconds).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same pattern for restarting a service, with a longer 60-second default, presumably to
        /// cover a stop followed by a start.
        /// </summary>
        public static bool RestartService(string id, string serviceName, int timeoutSeconds = 60)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.RestartServiceAsync(serviceName, timeoutSeconds).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A false result stands for both "UWF disabled" and "could not ask". Only the log tells
        /// them apart.
        /// </summary>
        public static bool IsUwfEnabled(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.IsUwfEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Routes to EnableUwf or DisableUwf with the given reboot flag.
        /// </summary>
        public static bool SetUWFState(string id, bool enable, bool reboot = false, bool flushReboot = false)
        {
            ServerLog.LogDebug("SetUWFState called for id: {0}, enable: {1}, reboot: {2}, flushReboot: {3}", id, enable, reboot, flushReboot);

            if (enable)
            {
                return EnableUwf(id, reboot);
            }
            else
            {
                return DisableUwf(id, reboot);
            }
        }

        /// <summary>
        /// Enables UWF. When reboot is true (the default) the result is the reboot reply, so a
        /// successful enable followed by a refused reboot returns false.
        /// </summary>
        public static bool EnableUwf(string id, bool reboot = true)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        if (tzclient.EnableUwfAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            if (reboot)
                            {
                                return tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            return true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirror of EnableUwf: disables UWF, then returns either true or the reboot reply.
        /// </summary>
        public static bool DisableUwf(string id, bool reboot = true)
        {            
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        if (tzclient.DisableUwfAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            if (reboot)
                            {
                                return tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            return true;
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Like IsUwfEnabled, false covers both "prompt disabled" and a failed query.
        /// </summary>
        public static bool IsVncPromptEnabled(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.IsVncPromptEnabledAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Changes the VNC prompt setting on the client and mirrors it into the stored client info.
        /// It returns the agent's reply to the change. A failure while saving is logged and does
        /// not change the result.
        /// </summary>
        public static bool SetVncPromptEnabled(string id, bool enable)
        {
            var success = false;

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        success = tzclient.SetVncPromptEnabledAsync(enable).ConfigureAwait(false).GetAwaiter().GetResult();

                        // Save to DB info
                        if (success)
                        {
                            // The stored info is loaded first so other keys are kept. The value
                            // saved is re-read from the client through a second connection rather
                            // than taken from enable, so the database shows what the client now
                            // reports.
                            var info = new ClientInfo(DAOThinClient.GetInfo(id));
                            info["VNCPromptEnabled"] = ConfigBool.ToLowerString(IsVncPromptEnabled(id));
                            DAOThinClient.UpdateInfo(id, info.ToString(), true);
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Opens the connection with a 10-minute RPC timeout (600000 ms, so 600 s) to allow for
        /// large transfers.
        /// </summary>
        public static bool UploadFile(string id, string localFilePath, string targetPath)
        {
            using (var tzclient = OpenConnection(id, (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        // The agent's reply decides the result.
                        return tzclient.UploadFileAsync(localFilePath, targetPath).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same 10-minute connection timeout as UploadFile. The return value is the agent
        /// client's report of the download.
        /// </summary>
        public static bool DownloadFile(string id, string remoteFilePath, string localFilePath)
        {
            using (var tzclient = OpenConnection(id, (int)TimeSpan.FromMinutes(10.0).TotalMilliseconds))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.DownloadFileAsync(remoteFilePath, localFilePath).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes a file on the client using the default RPC timeout.
        /// TryCleanupRemoteUpdateWorkDir also passes a directory path to the same agent call.
        /// </summary>
        public static bool DeleteFile(string id, string filePath)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.DeleteFileAsync(filePath).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the agent's directory listing as an untyped object, or null on any failure. An
        /// empty directory argument is passed through unchanged.
        /// </summary>
        public static object ListDirectory(string id, string directory = "")
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.ListDirectoryContentsAsync(directory).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the agent's active user name, or an empty string when the connection or the call
        /// fails.
        /// </summary>
        public static string GetActiveUser(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.GetActiveUserAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Logs off the current user session on the client and returns the agent's reply.
        /// </summary>
        public static bool LogOffActiveUser(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.LogoffUserAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes or clears the Winlogon auto-logon values through an already open agent. Every
        /// write's result is ANDed into success, so one failed write gives false while the
        /// remaining writes are still attempted. Returns false for a null or unauthorized agent and
        /// on exceptions.
        /// </summary>
        private static bool SetAutoLogonInfo(GaldaVioApiClient agent, bool bEnable, bool bForceAuto,
                                               string domain, string username, string password)
        {
            var success = false;
            if (agent != null && agent.Authorized)
            {
                try
                {
                    var ver = agent.GetOsVersionAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    if (bEnable)
                    {
                        // Booleans are stored as "1" or "0". For example, bForceAuto false writes
                        // ForceAutoLogon = "0".
                        success = agent.SetRegStringAsync(WINLOGON_REG_PATH, AUTO_LOGON_VALUE, Convert.ToInt32(bEnable).ToString()).ConfigureAwait(false).GetAwaiter().GetResult();
                        success &= agent.SetRegStringAsync(WINLOGON_REG_PATH, FORCE_AUTO_LOGON_VALUE, Convert.ToInt32(bForceAuto).ToString()).ConfigureAwait(false).GetAwaiter().GetResult();

                        if (!string.IsNullOrWhiteSpace(domain))
                        {
                            success &= agent.SetRegStringAsync(WINLOGON_REG_PATH, AUTO_DOMAIN_VALUE, domain).ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            // A blank domain deletes DefaultDomainName rather than storing an
                            // empty string.
                            success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_DOMAIN_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        }

                        success &= agent.SetRegStringAsync(WINLOGON_REG_PATH, AUTO_USERNAME_VALUE, username).ConfigureAwait(false).GetAwaiter().GetResult();
                        // The password value is deleted, then rewritten, with an empty string when
                        // no password was given, so DefaultPassword always exists after enabling.
                        success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_PASSWORD_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (!password.IsEmpty())
                        {
                            success &= agent.SetRegStringAsync(WINLOGON_REG_PATH, AUTO_PASSWORD_VALUE, password).ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                        else
                        {
                            success &= agent.SetRegStringAsync(WINLOGON_REG_PATH, AUTO_PASSWORD_VALUE, "").ConfigureAwait(false).GetAwaiter().GetResult();
                        }
                    }
                    else
                    {
                        // Disabling deletes all five values, not just AutoAdminLogon, so no stored
                        // credentials remain.
                        success = agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_LOGON_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, FORCE_AUTO_LOGON_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_DOMAIN_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_USERNAME_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                        success &= agent.DeleteRegValueAsync(WINLOGON_REG_PATH, AUTO_PASSWORD_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    return success;
                }
                catch (Exception exptn)
                {
                    ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the database entry, then hands the connection (possibly null) to the private
        /// overload, which returns false for a null or unauthorized connection.
        /// </summary>
        public static bool SetAutoLogonInfo(string id, bool bEnable, bool bForceAuto, string domain, string username, string password)
        {
            var info = DAOThinClient.Get(id);
            if (info == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            using (var tzclient = OpenConnection(id))
            {
                return SetAutoLogonInfo(tzclient, bEnable, bForceAuto, domain, username, password);
            }
        }

        /// <summary>
        /// Sends the whole settings object to the agent in one call instead of writing Winlogon
        /// values one by one.
        /// </summary>
        public static bool SetAutoLogonInfo(string id, AutoLogonSettings settings)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.SetAutoLogonSettingsAsync(settings).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the five Winlogon values through an open agent. Strings that are missing come back
        /// as "". When it returns false, the ref arguments are left as the caller passed them.
        /// </summary>
        private static bool GetAutoLogonInfo(GaldaVioApiClient agent, ref bool bEnabled, ref bool bForceAuto,
                                               ref string domain, ref string username, ref string password)
        {
            if (agent != null && agent.Authorized)
            {
                try
                {
                    string data = agent.GetRegStringAsync(WINLOGON_REG_PATH, AUTO_LOGON_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                    // Only the exact string "1" counts as enabled, so "0", "true" or a missing
                    // value all read as false.
                    bEnabled = "1".Equals(data);

                    data = agent.GetRegStringAsync(WINLOGON_REG_PATH, FORCE_AUTO_LOGON_VALUE).ConfigureAwait(false).GetAwaiter().GetResult();
                    bForceAuto = "1".Equals(data);

                    domain = agent.GetRegStringAsync(WINLOGON_REG_PATH, AUTO_DOMAIN_VALUE).ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                    username = agent.GetRegStringAsync(WINLOGON_REG_PATH, AUTO_USERNAME_VALUE).ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                    password = agent.GetRegStringAsync(WINLOGON_REG_PATH, AUTO_PASSWORD_VALUE).ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                    return true;
                }
                catch (Exception exptn)
                {
                    ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                }
            }
            return false;
        }

        /// <summary>
        /// Public wrapper that checks the database entry, then reads through its own connection.
        /// </summary>
        public static bool GetAutoLogonInfo(string id, ref bool bEnabled, ref bool bForceAuto,
                                              ref string domain, ref string username, ref string password)
        {
            var info = DAOThinClient.Get(id);
            if (info == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            using (var tzclient = OpenConnection(id))
            {
                return GetAutoLogonInfo(tzclient, ref bEnabled, ref bForceAuto,
                                        ref domain, ref username, ref password);
            }
        }

        /// <summary>
        /// Copies the agent's auto-logon settings into the caller's object. Null strings become
        /// empty. When settings is null the call still returns true, but nothing is copied.
        /// </summary>
        public static bool GetAutoLogonInfo(string id, ref AutoLogonSettings settings)
        {
            ServerLog.LogDebug($"GetAutoLogonInfo called for id: {id}");

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var result = tzclient.GetAutoLogonSettingsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        if (settings != null)
                        {
                            settings.Enabled = result.Enabled;
                            settings.Domain = result.Domain ?? string.Empty;
                            settings.UserName = result.UserName ?? string.Empty;
                            settings.Password = result.Password ?? string.Empty;
                        }
                        return true;
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, $"({tzclient.BaseInfo})");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the local Administrator password. The password is also stored through
        /// XtcAgentManager.StoreAdminPassword, but only after the agent reports success and only
        /// when it is non-empty, so a blank password is never stored.
        /// </summary>
        public static bool SetAdminPassword(string id, string password)
        {
            bool success = false;

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        success = tzclient.SetLocalUserPasswordAsync(new UserCredsRequest { Username = @"\Administrator", Password = password }).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (success && !password.IsEmpty())
                        {
                            XtcAgentManager.StoreAdminPassword(id, password);
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Renames the computer through the agent and returns its reply. RenameAndJoinDomain builds
        /// on this call.
        /// </summary>
        public static bool SetComputerName(string id, string newComputerName)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.SetComputerNameAsync(newComputerName).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the agent's domain membership object untyped, or null on failure.
        /// </summary>
        public static object GetDomainMembership(string id)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        return tzclient.GetDomainMembershipAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Joins the client to a domain with the given domain credentials and returns the agent's
        /// reply.
        /// </summary>
        public static bool JoinDomain(string id, string domainName, string username, string password)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var request = new JoinDomainRequest
                        {
                            DomainName = domainName,
                            DomainUserName = username,
                            DomainPassword = password
                        };
                        return tzclient.JoinDomainAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Renames a domain-joined client, using domain credentials so the computer account can be
        /// renamed too.
        /// </summary>
        public static bool RenameInDomain(string id, string newName, string username, string password)
        {
            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var request = new RenameRequest
                        {
                            NewName = newName,
                            DomainUserName = username,
                            DomainPassword = password
                        };
                        return tzclient.RenameInDomainAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Two separate calls, each with its own connection. The join is attempted only after the
        /// rename succeeds, so a failed rename never leaves a half-joined client.
        /// </summary>
        public static bool RenameAndJoinDomain(string id, string newName, string domainName, string username, string password)
        {
            if (!SetComputerName(id, newName))
            {
                return false;
            }

            return JoinDomain(id, domainName, username, password);
        }

        /// <summary>
        /// Checks membership first and refuses with false when the client is not in a domain, so
        /// the unjoin request is sent only to domain members.
        /// </summary>
        public static bool UnjoinDomain(string id, string username, string password)
        {
            string domainName = "";

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        var domainStatus = GetClientDomainMembership(tzclient, ref domainName);
                        if (domainStatus != DomainMembership.Domain)
                        {
                            ServerLog.LogWarning($"({id}) Client is not joined to a domain.");
                            return false;
                        }

                        var request = new UnjoinDomainRequest
                        {
                            DomainUserName = username,
                            DomainPassword = password
                        };
                        return tzclient.UnjoinDomainAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies an update package from the share to the client, builds its command line, and runs
        /// it at the update's execution level. When the update waits for exit, the method cleans up
        /// the copied files and can reboot afterwards. Returns true on success. Holds the ID lock
        /// for the whole run and releases it in finally only if this call took it. A locked ID
        /// returns false instead of throwing.
        /// </summary>
        public static bool ExecuteWinUpdate(string id, WinUpdate update)
        {
            if (update == null) throw new ArgumentNullException(nameof(update));

            string targetDir = ShareSettings.Instance.SharePath;
            ThinClient tc = null;
            bool lockedId = false;
            bool success = false;

            ServerLog.LogDebug("ExecuteWinUpdate called for id: " + id + ", update: " + update.Name);

            try
            {
                if (!ShareSettings.Instance.ShareAccessible)
                {
                    ServerLog.LogError("'" + update.Name + "' failed because unable to access share path \"" + targetDir + "\".");
                    return false;
                }

                // Unlike most operations here, a busy ID gives false rather than
                // IdLockedException.
                if (MgrThinClient.Instance.IsLocked(id))
                {
                    ServerLog.LogWarning("ID is locked. (" + id + ")");
                    return false;
                }
                else if (null == (tc = MgrThinClient.Instance.Get(id)))
                {
                    ServerLog.LogError("'" + update.Name + "' Failed to load thin client entry '" + id + "'. The entry does not exist or the specified ID is invalid.");
                    return false;
                }

                MgrThinClient.Instance.LockId(tc.Id);
                lockedId = true;

                using (var tzclient = OpenConnection(id))
                {
                    if (tzclient != null && tzclient.Authorized)
                    {
                        // The package source is <share>\WinUpdates\<update name>. It may not
                        // exist; external updates carry their file elsewhere and skip the upload
                        // below.
                        string updateSrc = Path.Combine(targetDir, "WinUpdates", update.Name);
                        string updatePkgFile = Path.GetFileName(update.UpdateFile ?? "");

                        // Rejects an UpdateFile that has no file-name part. For example, "pkg\"
                        // gives an empty file name and fails here, while "pkg\setup.exe" gives
                        // "setup.exe".
                        if (!update.UpdateFile.IsEmpty() && updatePkgFile.IsEmpty())
                        {
                            ServerLog.LogError("({0}, {1}) '{2}' Invalid update file: '{3}'.", tc.Name, tc.LastIP, update.Name, update.UpdateFile);
                            return false;
                        }

                        // The client's TEMP is used, with C:\Windows\Temp as the fallback. Files
                        // go into a fixed subfolder named after the update, which is also the
                        // folder deleted after success.
                        string tempDir = tzclient.GetEnvVarAsync(@"TEMP").ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                        if (tempDir.IsEmpty())
                        {
                            tempDir = @"C:\Windows\Temp";
                        }

                        string updateDest = Path.Combine(tempDir, "telveNia", update.Name);

                        try
                        {
                            if (Directory.Exists(updateSrc))
                            {
                                string[] updateFiles = Directory.GetFiles(updateSrc, "*", SearchOption.AllDirectories);
                                if (updateFiles.Length == 0)
                                {
                                    ServerLog.LogError("({0}, {1}) '{2}' Update package directory is empty ({3}).", tc.Name, tc.LastIP, update.Name, updateSrc);
                                    return false;
                                }
                                else if (updateFiles.Length == 1)
                                {
                                    // Single-file update: preserve any extra path below the package root
                                    var header = updateFiles[0];
                                    // A single file keeps its sub-folder below the package root.
                                    // For example, <src>\wesrdr\foo.exe is uploaded into
                                    // <dest>\wesrdr, and a file at the root goes straight into
                                    // <dest>.
                                    var relativeDir = Path.GetDirectoryName(WinClientUpdate.GetPackageRelativePath(updateSrc, header));
                                    var uploadDest = relativeDir.IsEmpty() ? updateDest : Path.Combine(updateDest, relativeDir);

                                    ServerLog.LogDebug("({0}, {1}) '{2}' Uploading update file '{3}' to '{4}'...", tc.Name, tc.LastIP, update.Name, header, uploadDest);
                                    if (!tzclient.UploadFileAsync(header, uploadDest).ConfigureAwait(false).GetAwaiter().GetResult())
                                    {
                                        ServerLog.LogError("({0}, {1}) '{2}' Failed to upload file ({3}).", tc.Name, tc.LastIP, update.Name, header);
                                        return false;
                                    }
                                }
                                else
                                {
                                    ServerLog.LogDebug("({0}, {1}) '{2}' Uploading update package '{3}' to '{4}'...", tc.Name, tc.LastIP, update.Name, updateSrc, updateDest);
                                    if (!tzclient.UploadDirectoryAsync(updateSrc, updateDest).ConfigureAwait(false).GetAwaiter().GetResult())
                                    {
                                        ServerLog.LogError("({0}, {1}) '{2}' Failed to upload package directory ({3}).", tc.Name, tc.LastIP, update.Name, updateSrc);
                                        return false;
                                    }
                                }
                            }
                        }
                        catch (Exception exptn)
                        {
                            ServerLog.LogException(exptn, showCallStack: true, "({0}, {1}) '{2}' Failed to upload update payload.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        string remoteUpdateFile = "";

                        UpdateFileType updateFileType = UpdateFileType.Unknown;
                        // The remote path of the update file is worked out from where the file
                        // sits in the local package, so nested folders line up with what was
                        // uploaded.
                        if (!update.UpdateFile.IsEmpty())
                        {
                            // Locate the update file relative to the remote package root so nested
                            // source directories are preserved (ex: "wesrdr\foo.exe").
                            string remoteFileHeader = null;
                            if (Directory.Exists(updateSrc))
                            {
                                string[] matches = Directory.GetFiles(updateSrc, updatePkgFile, SearchOption.AllDirectories);
                                if (matches.Length > 0)
                                {
                                    remoteFileHeader = matches[0];
                                }
                            }

                            if (!remoteFileHeader.IsEmpty())
                            {
                                remoteUpdateFile = Path.Combine(updateDest, WinClientUpdate.GetPackageRelativePath(updateSrc, remoteFileHeader));
                            }
                            else
                            {
                                // Mainly used with external updates (including chained updates), because files will not be in the same folder and not in the 'WinUpdates\Name' folder
                                remoteUpdateFile = Path.Combine(updateDest, updatePkgFile);
                            }

                            // The file type comes from the file name. An unrecognised extension
                            // leaves it Unknown, which decides which command-line branch below
                            // applies.
                            WinClientUpdate.TryParseUpdateFileType(updatePkgFile, out updateFileType);
                        }

                        // The type's tag string is a format template taking the remote file path
                        // as {0}. A .reg file with no custom command uses the template. Any type
                        // at or above Exe in the enum order uses it too, as does any type without
                        // a custom command. A non-executable type that has a custom command skips
                        // the template here.
                        string cmdLine = "";
                        if (!remoteUpdateFile.IsEmpty())
                        {
                            if (updateFileType == UpdateFileType.RegFile
                                && update.CommandLine.IsEmpty())
                            {
                                cmdLine = string.Format(updateFileType.GetTagString(), remoteUpdateFile);
                            }
                            else if ((int)updateFileType >= (int)UpdateFileType.Exe
                                || update.CommandLine.IsEmpty())
                            {
                                cmdLine = string.Format(updateFileType.GetTagString(), remoteUpdateFile);
                            }
                        }

                        // For executable types the custom command is appended as arguments, with
                        // "<update_file>" replaced by the quoted path. With no update file the
                        // custom command runs alone. For other types it replaces the command line
                        // entirely, again with the placeholder substituted.
                        if (!update.CommandLine.IsEmpty())
                        {
                            if ((int)updateFileType >= (int)UpdateFileType.Exe)
                            {
                                cmdLine += " " + update.CommandLine.Replace("<update_file>", remoteUpdateFile.Quote()).Trim();
                            }
                            else if (remoteUpdateFile.IsEmpty())
                            {
                                cmdLine = update.CommandLine.Trim();
                            }
                            else
                            {
                                cmdLine = update.CommandLine.Replace("<update_file>", remoteUpdateFile.Quote()).Trim();
                            }
                        }

                        // Nothing to run means neither an update file nor a command was usable, so
                        // the update fails before anything is launched.
                        if (cmdLine.IsEmpty())
                        {
                            ServerLog.LogError("({0}, {1}) '{2}' No command line to execute.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        ServerLog.LogDebug("({0}, {1}) '{2}' Command Line: {3}", tc.Name, tc.LastIP, update.Name, cmdLine);

                        ProcessInfo result = null;

                        // Run update
                        try
                        {
                            // A specified account runs with the update's credentials, and an empty domain
                            // becomes "." for a local account. Admin runs in the logged-in user's
                            // session. Any other level runs as System.
                            if (update.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
                            {
                                result = tzclient.RunProcessAsUserAsync(new ProcessStartWithLogonRequest
                                {
                                    CommandLine = cmdLine,
                                    Domain = update.DomainName.IsEmpty() ? "." : update.DomainName,
                                    UserName = update.Username,
                                    Password = update.Password,
                                    WaitForExit = update.WaitForExit
                                }).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            else if (update.ExecutionLevel == ExecutionLevel.Admin)
                            {
                                result = tzclient.RunProcessAsLoggedInUserAsync(new ProcessStartRequest
                                {
                                    CommandLine = cmdLine,
                                    WaitForExit = update.WaitForExit
                                }).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                            else // default to System
                            {
                                result = tzclient.RunProcessAsSystemAsync(new ProcessStartRequest
                                {
                                    CommandLine = cmdLine,
                                    WaitForExit = update.WaitForExit
                                }).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                        }
                        catch (Exception exptn)
                        {
                            ServerLog.LogException(exptn, showCallStack: true, "({0}, {1}) '{2}' Failed to start update process.", tc.Name, tc.LastIP, update.Name);
                            return false;
                        }

                        // Without waiting there is no exit code, so launching alone counts as
                        // success. This path returns straight away, skipping cleanup and any
                        // reboot, because the process may still be using the files.
                        if (!update.WaitForExit)
                        {
                            success = result != null;
                            if (success)
                            {
                                ServerLog.LogMessage("({0}, {1}) '{2}' Successfully launched '{3}'.", tc.Name, tc.LastIP, update.Name, cmdLine);
                            }
                            else
                            {
                                ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'.", tc.Name, tc.LastIP, update.Name, cmdLine);
                            }
                            return success;
                        }

                        // With waiting, success requires a result and exit code 0. Failures log
                        // the full process result and keep the uploaded files.
                        success = result != null && result.ExitCode == 0;

                        if (success)
                        {
                            ServerLog.LogMessage("({0}, {1}) '{2}' Successfully executed '{3}'.", tc.Name, tc.LastIP, update.Name, cmdLine);
                        }
                        else
                        {
                            ServerLog.LogError("({0}, {1}) '{2}' Failed to execute '{3}'. ExitCode: {4}", tc.Name, tc.LastIP, update.Name, cmdLine, result?.ExitCode);
                            LogProcessResult(result);
                            return false;
                        }

                        // Remove uploaded update files after successful execution
                        TryCleanupRemoteUpdateWorkDir(tzclient, updateDest);

                        // No reboot is done here when EnableEWFAfter is set. Only the agent's
                        // refusal by exception stops the method; a false reply is ignored, and the
                        // offline wait decides.
                        if (update.RebootAfter && !update.EnableEWFAfter)
                        {
                            try
                            {
                                tzclient.SystemRebootAsync().ConfigureAwait(false).GetAwaiter().GetResult(); // Ignore result
                            }
                            catch (Exception exptn)
                            {
                                ServerLog.LogException(exptn, showCallStack: true, "({0}, {1}) '{2}' Failed to reboot client.", tc.Name, tc.LastIP, update.Name);
                                return false;
                            }

                            success = MgrDiscovery.WaitForOffline(tc.LastIP, DEFAULT_WAIT_TIMEOUT);
                            if (!success)
                            {
                                ServerLog.LogError("({0}, {1}) '{2}' Failed waiting for client to reboot.", tc.Name, tc.LastIP, update.Name);
                                return false;
                            }
                            AgentConnections.Remove(id, true);
                        }
                    }
                    else
                    {
                        ServerLog.LogError($"{TzSaInfo.BaseInfo(tc)} Unable to connect/authenticate with GaldaVioAgent.");
                        return false;
                    }
                }
                ServerLog.LogMessage($"{TzSaInfo.BaseInfo(tc)} '{update.Name}' Completed successfully.");
                return true;
            }
            catch(Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, $"{TzSaInfo.BaseInfo(tc)} '{update.Name}' Failed.", tc?.Name, tc?.LastIP, update?.Name);
                return false;
            }
            finally
            {
                if (lockedId)
                {
                    MgrThinClient.Instance.UnlockId(id);
                }
            }
        }

        /// <summary>
        /// Runs an update's command line through an open agent at the update's execution level.
        /// Returns true only when a result came back with exit code 0 and no exception text. Unlike
        /// the other methods here, it rethrows exceptions after logging them, so callers must
        /// handle them.
        /// </summary>
        public static bool RunWindowsUpdateCommand(GaldaVioApiClient agent, WinUpdate update)
        {
            ServerLog.LogDebug("Running Windows update command " + update.CommandLine + " for id: " + agent.BaseAddress);

            string cmdLine = "";
            // The update file is referenced by a path relative to the agent's working directory
            // under "Uploads\", followed by the update's arguments. For example, "kb.msu" with
            // "/quiet" gives "Uploads\kb.msu /quiet".
            if (!string.IsNullOrEmpty(update.UpdateFile))
            {
                cmdLine = @"Uploads\" + update.UpdateFile + " " + update.CommandLine;
            }
            else
            {
                cmdLine = update.CommandLine;
            }

            try
            {
                if (update.ExecutionLevel == ExecutionLevel.AsLocalSystem)
                {
                    var req = new ProcessStartRequest
                    {
                        CommandLine = cmdLine,
                        WaitForExit = update.WaitForExit
                    };

                    var result = agent.RunProcessAsSystemAsync(req).ConfigureAwait(false).GetAwaiter().GetResult();
                    if (result == null)
                    {
                        ServerLog.LogError("Failed to run process as system: " + cmdLine);
                        return false;
                    }
                    else if (result.ExitCode != 0 || !string.IsNullOrEmpty(result.Exception))
                    {
                        ServerLog.LogError("Failed to run process as system: " + cmdLine);
                        LogProcessResult(result);
                        return false;
                    }
                }
                else if (update.ExecutionLevel == ExecutionLevel.Admin)
                {
                    var req = new ProcessStartRequest
                    {
                        CommandLine = cmdLine,
                        WaitForExit = update.WaitForExit
                    };

                    var result = agent.RunProcessAsLoggedInUserAsync(req).ConfigureAwait(false).GetAwaiter().GetResult();
                    if (result == null)
                    {
                        ServerLog.LogError("Failed to run process as logged-in user: " + cmdLine);
                        return false;
                    }
                    else if (result.ExitCode != 0 || !string.IsNullOrEmpty(result.Exception))
                    {
                        ServerLog.LogError("Failed to run process as logged-in user: " + cmdLine);
                        LogProcessResult(result);
                        return false;
                    }
                }
                else if (update.ExecutionLevel == ExecutionLevel.AsSpecifiedAccount)
                {
                    // Unlike ExecuteWinUpdate, an empty DomainName is passed through as is rather
                    // than turned into ".".
                    var req = new ProcessStartWithLogonRequest
                    {
                        CommandLine = cmdLine,
                        Domain = update.DomainName,
                        UserName = update.Username,
                        Password = update.Password,
                        WaitForExit = update.WaitForExit
                    };

                    var result = agent.RunProcessAsUserAsync(req).ConfigureAwait(false).GetAwaiter().GetResult();
                    if (result == null)
                    {
                        ServerLog.LogError("Failed to run process as user " + update.Username + "@" + update.DomainName + ": " + cmdLine);
                        return false;
                    }
                    else if (result.ExitCode != 0 || !string.IsNullOrEmpty(result.Exception))
                    {
                        ServerLog.LogError("Failed to run process as user " + update.Username + "@" + update.DomainName + ": " + cmdLine);
                        LogProcessResult(result);
                        return false;
                    }
                }
                else
                {
                    ServerLog.LogError(string.Format("Invalid execution level: {0}", update.ExecutionLevel));
                    return false;
                }

                return true;
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, "(" + agent.BaseAddress + ", " + cmdLine + ")");
                throw;
            }
        }

        /// <summary>
        /// Uploads an agent installer to the client's TEMP subfolder and starts it silently as
        /// System with a reboot flag, without waiting. It treats the client going offline within 3
        /// minutes as proof the installer took over. Progress and failures are written to the
        /// operation record opId. Returns true only when the client went offline.
        /// </summary>
        public static bool InstallAgentPackage(int opId, string id, string packageFilename)
        {
            if (string.IsNullOrWhiteSpace(packageFilename))
            {
                ServerLog.LogError($"(id: {id}) Package filename is null or empty.");
                return false;
            }

            var filename = Path.GetFileName(packageFilename);

            // The connection uses a 3-minute RPC timeout, so 180000 ms becomes 180 s.
            using (var agent = OpenConnection(id, (int)TimeSpan.FromMinutes(3).TotalMilliseconds))
            {
                if (agent != null && agent.Authorized)
                {
                    ServerLog.LogDebug($"{agent.BaseInfo} Running Windows agent update {packageFilename}...");

                    try
                    {
                        // Determine temp work directory on remote host
                        string tempDir = agent.GetEnvVarAsync(@"TEMP").ConfigureAwait(false).GetAwaiter().GetResult() ?? "";
                        if (tempDir.IsEmpty())
                        {
                            tempDir = @"C:\Windows\Temp";
                        }

                        string workDir = Path.Combine(tempDir, "telveNia");
                        ServerLog.LogDebug($"{agent.BaseInfo} Uploading Agent package '{packageFilename}' to '{workDir}'...");
                        DAOThinClientOperation.UpdateMessage(opId, $"Uploading agent package \"{filename}\"...");
                        if (agent.UploadFileAsync(packageFilename, workDir).ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            ServerLog.LogMessage($"{agent.BaseInfo} Agent package '{packageFilename}' uploaded. Starting installation...");
                            DAOThinClientOperation.UpdateMessage(opId, "Agent package upload completed. Starting installation...");
                        }
                        else
                        {
                            ServerLog.LogWarning($"{agent.BaseInfo} Failed to upload agent package '{packageFilename}'.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to upload agent package.");
                            return false;
                        }

                        // Launch package as system, and wait until client goes offline (should mean set up has launched)
                        var req = new ProcessStartRequest
                        {
                            CommandLine = Path.Combine(workDir, filename) + " /S /reboot=true",
                            WaitForExit = false
                        };
                        var result = agent.RunProcessAsSystemAsync(req).ConfigureAwait(false).GetAwaiter().GetResult();
                        if (result != null)
                        {
                            ServerLog.LogMessage($"{agent.BaseInfo} Started agent package installation. PID: {result.Id}");
                            DAOThinClientOperation.UpdateMessage(opId, $"Started agent package installation.");
                            // The 3-minute offline wait is given in seconds (180). If the client
                            // stays online, the method falls through and returns false.
                            if (MgrDiscovery.WaitForClientOffline(agent.Id, (int)TimeSpan.FromMinutes(3).TotalSeconds))
                            {
                                ServerLog.LogMessage($"{agent.BaseInfo} Agent went offline. Assuming installation completed.");
                                DAOThinClientOperation.UpdateMessage(opId, $"Client went offline, assuming installation competed.");
                                return true;
                            }
                        }
                        else
                        {
                            ServerLog.LogWarning($"{agent.BaseInfo} Failed to start agent package installation.");
                            DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Failed to start agent package installation.");
                            return false;
                        }
                    }
                    catch(Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                        DAOThinClientOperation.UpdateStatus(opId, ThinClientOperationStatus.FAILED, "Exception occurred during agent package installation. (" + exptn.Message + ")");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Best-effort removal of a remote work directory. A null agent or an empty path does
        /// nothing, and failures are only logged, so cleanup never changes the result of the update
        /// that called it.
        /// </summary>
        internal static void TryCleanupRemoteUpdateWorkDir(GaldaVioApiClient agent, string remoteWorkDir)
        {
            if (agent == null || remoteWorkDir.IsEmpty()) return;

            try
            {
                ServerLog.LogDebug(agent.BaseInfo + " Removing uploaded update package '" + remoteWorkDir + "'...");
                if (!agent.DeleteFileAsync(remoteWorkDir).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    ServerLog.LogWarning(agent.BaseInfo + " Update succeeded but failed to remove '" + remoteWorkDir + "'.");
                }
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, true, agent.BaseInfo + " Cleanup of '" + remoteWorkDir + "' failed.");
            }
        }

        /// <summary>
        /// Logs every field of a process result at error level so a failed command's output can be
        /// examined. A null result is ignored.
        /// </summary>
        internal static void LogProcessResult(ProcessInfo result)
        {
            if (result == null) return; 
            
            ServerLog.LogError("Exception: " + result.Exception);
            ServerLog.LogError("Exit code: " + result.ExitCode);
            ServerLog.LogError("StdOut: " + result.StdOut);
            ServerLog.LogError("StdErr: " + result.StdErr);
        }

        /// <summary>
        /// Enables PXE boot on the client. If that fails it returns false; otherwise it returns
        /// true at once when reboot is false, or reboots and waits for the client to go offline.
        /// Throws IdLockedException when the ID is busy.
        /// </summary>
        public static bool SetForRecovery(string id, bool reboot = true)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client entry not found.", id);
                return false;
            }
            
            if (MgrThinClient.Instance.IsLocked(tc.Id))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
                throw new IdLockedException("ID has been locked by another task.")
                {
                    ClientId = tc.Id
                };
            }

            using (var tzclient = OpenConnection(id))
            {
                if (tzclient != null && tzclient.Authorized)
                {
                    try
                    {
                        // Ensure boot mode is not forced to local disk for next boot
                        if (!tzclient.EnablePxeBootAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            return false;
                        }

                        if (!reboot)
                        {
                            return true;
                        }

                        // Brief pause before shutdown
                        System.Threading.Thread.Sleep(3000);
                        // The outer connection stays open while SystemShutdownAndWait opens its
                        // own. retakeOwnership is left false, and the session is already known to
                        // be authorized.
                        return SystemShutdownAndWait(id, true, DEFAULT_STATUS_TIMEOUT);
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, showCallStack: true, tzclient.BaseInfo ?? "");
                    }
                }
            }
            return false;
        }

        public static bool IsPxeRelayEnabled(string id)
        {
            ServerLog.LogDebug("IsPxeRelayEnabled called for id: {0}", id);
            return false;
        }

        public static bool EnablePxeRelay(string id, bool bEnable)
        {
            ServerLog.LogDebug("EnablePxeRelay called for id: {0}, enable: {1}", id, bEnable);
            return true;
        }

        public static bool PullConfig(string id)
        {
            ServerLog.LogDebug("PullConfig called for id: {0}", id);
            return true;
        }

        public static bool PushConfig(string id)
        {
            ServerLog.LogDebug("PushConfig called for id: {0}", id);
            return true;
        }

        /// <summary>
        /// Looks up the explicit auto-naming rule by the client's MAC address and applies it.
        /// Returns false when the client or the rule is missing, when nothing needs to change, or
        /// on errors.
        /// </summary>
        public static bool ProcessExplicitAutoNaming(string id)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning($"({id}) Client entry not found.");
                return false;
            }

            try
            {
                AutoNamingSettings settings = DAOAutoNamingSettings.Get(tc.MAC);
                if (settings == null)
                {
                    return false;
                }

                return ProcessExplicitAutoNaming(tc, settings);
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, TzSaInfo.BaseInfo(tc) ?? "");
            }
            return false;
        }

        /// <summary>
        /// Strips surrounding whitespace and one pair of enclosing double quotes. For example, "
        /// \"WORKGROUP\" " becomes "WORKGROUP". A lone quote character stays unchanged, and a null
        /// or blank value becomes "".
        /// </summary>
        private static string UnquoteApiString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            value = value.Trim();
            if (value.Length >= 2 && value.First() == '"' && value.Last() == '"')
            {
                return value.Substring(1, value.Length - 2).Trim();
            }

            return value;
        }

        /// <summary>
        /// Brings a domain name to a comparable form: outer dots trimmed, backslashes turned into
        /// dots, underscores into hyphens, lower case, IDN-to-ASCII, and repeated dots collapsed.
        /// For example, "Corp\\Sales_Dept." becomes "corp.sales-dept".
        /// </summary>
        private static string NormalizeDomainName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            string normalized = value.Trim()
                .Trim('.')
                .Replace('\\', '.')
                .Replace('_', '-')
                .ToLowerInvariant();

            // Labels outside plain ASCII are converted to their ASCII form. If IdnMapping rejects
            // the value, the un-mapped string is kept rather than failing the comparison.
            try
            {
                normalized = new IdnMapping().GetAscii(normalized);
            }
            catch
            {
            }

            while (normalized.Contains(".."))
            {
                normalized = normalized.Replace("..", ".");
            }

            return normalized;
        }

        /// <summary>
        /// Treats two names as the same domain when their normalized forms are equal, or when one
        /// is a single label matching the other's first label. For example, "sales" and
        /// "sales.corp.lan" match, while "sales.a" and "sales.b" do not. Any empty name never
        /// matches.
        /// </summary>
        private static bool AreSameDomain(string domain1, string domain2)
        {
            string normalized1 = NormalizeDomainName(domain1);
            string normalized2 = NormalizeDomainName(domain2);

            if (normalized1.Length == 0 || normalized2.Length == 0)
            {
                return false;
            }

            if (normalized1.Equals(normalized2, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!normalized1.Contains('.') && normalized2.StartsWith(normalized1 + ".", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return !normalized2.Contains('.') && normalized1.StartsWith(normalized2 + ".", StringComparison.OrdinalIgnoreCase);
        }

        private static string FormatDomainUsername(string domainName, string username)
        {
            if (username.IsEmpty())
            {
                return username;
            }

            if (username.Contains("\\") || username.Contains('@'))
            {
                return username;
            }

            if (domainName.IsEmpty())
            {
                return username;
            }

            return domainName.Contains('.') ? username + "@" + domainName : domainName + "\\" + username;
        }

        /// <summary>
        /// Checks the process list for a name, with or without its extension, since the agent may
        /// report either "Setup.exe" or "Setup". If the query throws it returns true, so a failed
        /// check blocks the rename instead of allowing it.
        /// </summary>
        private static bool ProcessExists(GaldaVioApiClient agent, string processName)
        {
            try
            {
                var procs = agent.GetProcessesAsync(ProcessSortOrder.IdAscending).ConfigureAwait(false).GetAwaiter().GetResult();
                if (procs == null || procs.Count == 0)
                {
                    return false;
                }

                var bare = Path.GetFileNameWithoutExtension(processName);
                return procs.Any(p => !string.IsNullOrWhiteSpace(p.ProcessName) &&
                    (p.ProcessName.Equals(processName, StringComparison.OrdinalIgnoreCase) ||
                     p.ProcessName.Equals(bare, StringComparison.OrdinalIgnoreCase)));
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                return true;
            }
        }

        /// <summary>
        /// Returns Domain with the unquoted domain name, Workgroup with the workgroup name, or
        /// Unjoined when neither is set. A null reply or an exception gives Unknown with an empty
        /// name.
        /// </summary>
        private static DomainMembership GetClientDomainMembership(GaldaVioApiClient agent, ref string domainName)
        {
            try
            {
                var info = agent.GetDomainMembershipAsync().ConfigureAwait(false).GetAwaiter().GetResult();
		        if(info == null)
                {
                    domainName = "";
			        return DomainMembership.Unknown;
                }

                if (info.IsDomainMember)
                {
                    domainName = UnquoteApiString(info.DomainName);
                    return DomainMembership.Domain;
                }
                if (!string.IsNullOrWhiteSpace(info.WorkgroupName))
                {
                    domainName = UnquoteApiString(info.WorkgroupName);
                    return DomainMembership.Workgroup;
                }

                domainName = "";
                return DomainMembership.Unjoined;
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, agent.BaseInfo ?? "");
                domainName = "";
            }

            return DomainMembership.Unknown;
        }

        /// <summary>
        /// An empty name passes through. Any other name is expanded by ADHelper, so a short name
        /// can be compared with the client's full domain.
        /// </summary>
        private static string ExpandConfiguredDomainName(string domainName)
        {
            if (domainName.IsEmpty())
            {
                return domainName;
            }
            return ADHelper.GetFullDomainName(domainName);
        }

        /// <summary>
        /// Fills blank domain fields of the rule from the manager's domain defaults, then expands
        /// the domain name. It does nothing unless the rule asks to join or the client is already
        /// in a domain. The settings object is changed in place for the rest of the auto-naming
        /// run.
        /// </summary>
        private static void ApplyDefaultDomainSettings(IAutoNamingSettings settings, ThinClient tc)
        {
            if (!settings.JoinDomain && tc.DomainMembership != DomainMembership.Domain)
            {
                return;
            }

            var mgrSettings = MgrSettings.Instance;
            mgrSettings.LoadDomainSettings();

            if (settings.DomainName.IsEmpty() && !mgrSettings.DomainName.IsEmpty())
            {
                settings.DomainName = mgrSettings.DomainName;
            }
            if (settings.DomainOu.IsEmpty() && !mgrSettings.DomainOu.IsEmpty())
            {
                settings.DomainOu = mgrSettings.DomainOu;
            }
            if (settings.Username.IsEmpty() && !mgrSettings.DAUsername.IsEmpty())
            {
                settings.Username = mgrSettings.DAUsername;
            }
            if (settings.Password.IsEmpty() && !mgrSettings.DAPassword.IsEmpty())
            {
                settings.Password = mgrSettings.DAPassword;
            }
            settings.DomainName = ExpandConfiguredDomainName(settings.DomainName);
        }

        /// <summary>
        /// An unknown Windows version is assumed to support a combined rename and join. Otherwise
        /// WES7 or later, or Windows 10 or later, is required.
        /// </summary>
        private static bool SupportsDomainRenameAndJoin(ThinClient tc)
        {
            return tc.WindowsVersion == null ||
                tc.WindowsVersion.IsWes7OrLater ||
                tc.WindowsVersion.IsWin10OrLater;
        }

        /// <summary>
        /// Refuses a rename while this server lacks ownership it cannot retake, while a Setup.exe
        /// process is running, or while the Sysprep image state is incomplete. Ownership is retaken
        /// only when the database marks the client Authorized. TakeOwnership throws if the ID is
        /// locked, which is why callers check the lock before getting here.
        /// </summary>
        private static bool EnsureAgentReadyForRename(ThinClient tc, GaldaVioApiClient agent)
        {
            if (!agent.Authorized)
            {
                if (tc.Authorized)
                {
                    if (!TakeOwnership(tc.Id, "", false, false))
                    {
                        ServerLog.LogError("({0}, {1}, {2}) Client cannot be renamed because this manager server does not have ownership.", tc.Name, tc.LastIP, tc.Id);
                        return false;
                    }
                }
                else
                {
                    ServerLog.LogError("({0}, {1}, {2}) Client cannot be renamed because this manager server does not have ownership.", tc.Name, tc.LastIP, tc.Id);
                    return false;
                }
            }

            if (ProcessExists(agent, "Setup.exe"))
            {
                ServerLog.LogWarning("({0}, {1}, {2}) Client cannot be renamed because a setup process is still active.", tc.Name, tc.LastIP, tc.Id);
                return false;
            }

            // The image-state check applies only to embedded Windows clients or clients with a
            // known Windows version. A blank ImageState is accepted.
            if (tc.Platform == ClientPlatform.WindowsEmbedded || tc.WindowsVersion != null)
            {
                string imageState = UnquoteApiString(agent.GetRegStringAsync(SYSPREP_STATE_REGKEY, SYSPREP_STATE_REGVALUE).ConfigureAwait(false).GetAwaiter().GetResult());
                ServerLog.LogDebug("({0}, {1}, {2}) ImageState: {3}", tc.Name, tc.Id, tc.LastIP, imageState);
                if (!string.IsNullOrWhiteSpace(imageState) && !imageState.Equals(SYSPREP_COMPLETE_STATE, StringComparison.OrdinalIgnoreCase))
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) Client cannot be renamed because a Sysprep process has not completed.", tc.Name, tc.LastIP, tc.Id);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens a connection, makes sure the client is ready for a rename, and reads the current
        /// computer name and domain status. Returns false, with empty or Unknown outputs, when any
        /// step fails.
        /// </summary>
        private static bool TryGetLiveRenameContext(ThinClient tc, out string currentName, out DomainMembership domainStatus, out string currentDomain)
        {
            currentName = string.Empty;
            domainStatus = DomainMembership.Unknown;
            currentDomain = string.Empty;

            using (var agent = OpenConnection(tc.Id))
            {
                if (agent == null)
                {
                    return false;
                }

                if (!EnsureAgentReadyForRename(tc, agent))
                {
                    return false;
                }

                GaldaVioApiClient target = agent;
                GaldaVioApiClient targetOwner = null;
                try
                {
                    // TakeOwnership may have just authorized this server, but the already open
                    // connection still reports its old state. A fresh connection is opened and
                    // used only if it reports Authorized, and finally disposes it.
                    if (!agent.Authorized)
                    {
                        targetOwner = OpenConnection(tc.Id);
                        if (targetOwner == null || !targetOwner.Authorized)
                        {
                            return false;
                        }
                        target = targetOwner;
                    }

                    currentName = UnquoteApiString(target.Name);
                    domainStatus = GetClientDomainMembership(target, ref currentDomain);
                    currentDomain = ExpandConfiguredDomainName(currentDomain);
                    return true;
                }
                finally
                {
                    targetOwner?.Dispose();
                }
            }
        }

        /// <summary>
        /// A join is needed only when the rule requests one, names a target domain, and the client
        /// is either outside any domain or in a different one by AreSameDomain.
        /// </summary>
        private static bool NeedsDomainJoin(IAutoNamingSettings settings, DomainMembership domainStatus, string currentDomain)
        {
            return settings.JoinDomain &&
                !settings.DomainName.IsEmpty() &&
                (domainStatus != DomainMembership.Domain || !AreSameDomain(settings.DomainName, currentDomain));
        }

        /// <summary>
        /// Reboots the client after auto-naming with the default offline timeout (0 selects it) and
        /// ownership retake enabled. Any exception, including IdLockedException, is logged and
        /// swallowed.
        /// </summary>
        private static void RebootAfterAutoNaming(ThinClient tc)
        {
            try
            {
                ServerLog.LogDebug("({0}, {1}, {2}) Rebooting client after auto-naming.", tc.Name, tc.Id, tc.LastIP);
                SystemShutdownAndWait(tc.Id, true, 0, true);
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, true, "({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);
            }
        }

        /// <summary>
        /// Picks one remote operation. When renaming inside the client's current domain, it removes
        /// a clashing computer account, then renames in place. When the client is outside the
        /// target domain and a combined call is supported, it renames and joins. Otherwise it does
        /// a plain rename. Without a rename it joins only when needed. After a successful domain
        /// operation with an OU set, the computer is moved there. Returns false when nothing ran.
        /// </summary>
        private static bool ExecuteRenameOrJoin(ThinClient tc, IAutoNamingSettings settings, string currentName, DomainMembership domainStatus, string currentDomain, bool shouldRename)
        {
            bool success = false;
            string username = FormatDomainUsername(settings.DomainName, settings.Username);

            ServerLog.LogDebug("Current client domain: \"{0}\", Target domain: \"{1}\", Target OU: \"{2}\"", currentDomain, settings.DomainName, settings.DomainOu);

            if (shouldRename)
            {
                if (domainStatus == DomainMembership.Domain && (settings.DomainName.IsEmpty() || AreSameDomain(settings.DomainName, currentDomain)))
                {
                    try
                    {
                        // An existing account with the new name would block the domain rename, so
                        // it is deleted first. Errors are logged and the rename is still
                        // attempted.
                        if (ADHelper.ComputerAccountExists(settings.NewName, settings.DomainName))
                        {
                            ADHelper.DeleteComputerAccount(settings.NewName, settings.DomainName, username, settings.Password);
                        }
                    }
                    catch (Exception exptn)
                    {
                        ServerLog.LogException(exptn, true, "({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);
                    }

                    success = Server.TC.RemoteCalls.DoProcedureCall(null, tc.Id, ThinClientOperationType.RENAME_IN_DOMAIN, new string[] { settings.NewName, username, settings.Password, bool.TrueString }).Success;
                    if (success && !settings.DomainOu.IsEmpty())
                    {
                        ADHelper.MoveComputerToOU(settings.NewName, settings.DomainName, settings.DomainOu, settings.Username, settings.Password);
                    }
                }
                else if (SupportsDomainRenameAndJoin(tc) && settings.JoinDomain && !settings.DomainName.IsEmpty())
                {
                    if (domainStatus != DomainMembership.Domain || !AreSameDomain(settings.DomainName, currentDomain))
                    {
                        success = Server.TC.RemoteCalls.DoProcedureCall(null, tc.Id, ThinClientOperationType.RENAME_AND_JOIN_DOMAIN, new string[] { settings.NewName, settings.DomainName, username, settings.Password, bool.TrueString }).Success;
                        if (success && !settings.DomainOu.IsEmpty())
                        {
                            ADHelper.MoveComputerToOU(settings.NewName, settings.DomainName, settings.DomainOu, settings.Username, settings.Password);
                        }
                    }
                }
                else
                {
                    success = Server.TC.RemoteCalls.DoProcedureCall(null, tc.Id, ThinClientOperationType.RenameDevice, new string[] { settings.NewName, bool.TrueString }).Success;
                }
            }
            else if (NeedsDomainJoin(settings, domainStatus, currentDomain))
            {
                success = Server.TC.RemoteCalls.DoProcedureCall(null, tc.Id, ThinClientOperationType.JOIN_DOMAIN, new string[] { settings.DomainName, username, settings.Password, bool.TrueString, bool.TrueString, bool.TrueString }).Success;
                if (success && !settings.DomainOu.IsEmpty())
                {
                    // After a join without a rename, the computer keeps its live name, so that
                    // name (or the stored name when the live one is empty) is moved to the OU.
                    ADHelper.MoveComputerToOU(currentName.IsEmpty() ? tc.Name : currentName, settings.DomainName, settings.DomainOu, settings.Username, settings.Password);
                }
            }

            return success;
        }

        /// <summary>
        /// Applies an explicit per-client rule. Domain defaults are filled in first, and a locked
        /// ID is refused without throwing. A rename is wanted only when the new name differs from
        /// the live name, ignoring case. Returns false when nothing needs to change. On success the
        /// database name is updated.
        /// </summary>
        protected static bool ProcessExplicitAutoNaming(ThinClient tc, AutoNamingSettings settings)
        {
            bool success = false;

            try
            {
                ApplyDefaultDomainSettings(settings, tc);

                if (MgrThinClient.Instance.IsLocked(tc.Id))
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
                    return false;
                }

                string currentName;
                DomainMembership domainStatus;
                string currentDomain;
                if (!TryGetLiveRenameContext(tc, out currentName, out domainStatus, out currentDomain))
                {
                    return false;
                }

                bool shouldRename = !settings.NewName.IsEmpty() && !settings.NewName.EqualsIgnoreCase(currentName);
                bool needsDomainJoin = NeedsDomainJoin(settings, domainStatus, currentDomain);

                if (!shouldRename && !needsDomainJoin)
                {
                    ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed or joined to domain.", tc.Name, tc.Id, tc.LastIP);
                    return false;
                }

                success = ExecuteRenameOrJoin(tc, settings, currentName, domainStatus, currentDomain, shouldRename);
                if (success && shouldRename && !settings.NewName.IsEmpty())
                {
                    DAOThinClient.UpdateName(tc.Id, settings.NewName);
                }
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, "({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);
            }

            return success;
        }

        /// <summary>
        /// Applies a group rule to one client. The ID lock is held only while a free name is
        /// chosen, and for indexed names a per-group named mutex keeps two threads from picking the
        /// same index. The mutex is kept until the new index is stored, so the next thread starts
        /// from it. Returns false when nothing needs to change, the name is taken, or the mutex
        /// wait times out.
        /// </summary>
        protected static bool ProcessGroupAutoNaming(ThinClient tc, GroupAutoNamingSettings settings)
        {
            bool success = false;
            bool lockedId = false;
            Mutex groupNamingMutex = null;
            bool releaseMutex = false;

            try
            {
                ServerLog.LogDebug("({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);

                ApplyDefaultDomainSettings(settings, tc);

                if (MgrThinClient.Instance.IsLocked(tc.Id))
                {
                    ServerLog.LogWarning("({0}, {1}, {2}) ID has been locked by another task.", tc.Name, tc.Id, tc.LastIP);
                    return false;
                }

                string currentName;
                DomainMembership domainStatus;
                string currentDomain;
                if (!TryGetLiveRenameContext(tc, out currentName, out domainStatus, out currentDomain))
                {
                    return false;
                }

                bool shouldRename = settings.ShouldRename(tc, currentName);
                bool needsDomainJoin = NeedsDomainJoin(settings, domainStatus, currentDomain);

                if (!shouldRename && !needsDomainJoin)
                {
                    ServerLog.LogDebug("({0}, {1}, {2}) Client does not need to be renamed or joined to domain.", tc.Name, tc.Id, tc.LastIP);
                    return false;
                }

                MgrThinClient.Instance.LockId(tc.Id);
                lockedId = true;

                if (shouldRename)
                {
                    if (settings.UsingIndex)
                    {
                        bool isNewMutex = false;
                        // One mutex per group: a fixed prefix plus the group ID. Clients in
                        // different groups never wait on each other.
                        string mutexName = $"GroupAutoNaming_BE5A878F-56CF-4BBB-BEF0-B73CCA014CD3_{settings.GroupId}";

                        if (!Mutex.TryOpenExisting(mutexName, out groupNamingMutex))
                        {
                            // The mutex is created already owned. isNewMutex tells whether this
                            // call really created it; if another thread created it first, the call
                            // waits below like any other.
                            groupNamingMutex = new Mutex(true, mutexName, out isNewMutex);
                            ServerLog.LogDebug(Level.Verbose, "({0}, {1}, {2}) Synchronization mutex does not exist, new mutex created.", tc.Name, tc.Id, tc.LastIP);
                        }

                        if (isNewMutex)
                        {
                            releaseMutex = true;
                        }
                        else
                        {
                            ServerLog.LogWarning("({0}, {1}, {2}) Waiting for another auto-name by group rule thread to complete...", tc.Name, tc.Id, tc.LastIP);
                            try
                            {
                                if (!groupNamingMutex.WaitOne(GroupAutoNamingMutexTimeout))
                                {
                                    ServerLog.LogError("({0}, {1}, {2}) Timed out waiting for group auto-naming mutex.", tc.Name, tc.Id, tc.LastIP);
                                    groupNamingMutex.Close();
                                    groupNamingMutex = null;
                                    return false;
                                }
                                releaseMutex = true;
                            }
                            catch (AbandonedMutexException)
                            {
                                ServerLog.LogWarning("({0}, {1}, {2}) Group auto-naming mutex was abandoned; continuing.", tc.Name, tc.Id, tc.LastIP);
                                releaseMutex = true;
                            }
                        }

                        ServerLog.LogDebug(Level.Verbose, "({0}, {1}, {2}) Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, settings.ToString());
                        // Keeps generating names until the database reports one free. The loop
                        // ends only if each GetEffectiveName call produces a different NewName.
                        do
                        {
                            settings.GetEffectiveName(tc);
                        } while (DAOThinClient.NameExists(settings.NewName));
                    }
                    else
                    {
                        // Without an index there is one candidate name only, so a collision aborts
                        // instead of retrying.
                        settings.GetEffectiveName(tc);
                        if (DAOThinClient.NameExists(settings.NewName))
                        {
                            ServerLog.LogError("({0}, {1}, {2}) Client can not be renamed to '{3}' because the name is already in use.", tc.Name, tc.Id, tc.LastIP, settings.NewName);
                            return false;
                        }
                    }
                }

                // The ID lock covers only name selection. It is released before the remote rename
                // or join, and the mutex stays held.
                if (lockedId)
                {
                    MgrThinClient.Instance.UnlockId(tc.Id);
                    lockedId = false;
                }

                success = ExecuteRenameOrJoin(tc, settings, currentName, domainStatus, currentDomain, shouldRename);
                if (success && shouldRename)
                {
                    ServerLog.LogDebug(Level.Verbose, "({0}, {1}, {2}) Done, Group Auto-Naming: {3}", tc.Name, tc.Id, tc.LastIP, settings.ToString());
                    if (success)
                    {
                        if (!settings.NewName.IsEmpty())
                        {
                            DAOThinClient.UpdateName(tc.Id, settings.NewName);
                        }
                        // The next index is saved only after a successful rename, so a failure
                        // leaves the index free for the next client.
                        if (settings.UsingIndex)
                        {
                            DAOGroupAutoNaming.UpdateIndex(settings.GroupId, settings.NextIndex);
                        }
                    }
                }

                // Normal-path release, after the index update so the next waiter reads the stored
                // index. Clearing releaseMutex stops finally from releasing it twice.
                if (releaseMutex && groupNamingMutex != null)
                {
                    groupNamingMutex.ReleaseMutex();
                    ServerLog.LogDebug(Level.Verbose, "({0}, {1}, {2}) Synchronization mutex released.", tc.Name, tc.Id, tc.LastIP);
                    groupNamingMutex.Close();
                    groupNamingMutex = null;
                    releaseMutex = false;
                }
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, "({0}, {1}, {2})", tc.Name, tc.Id, tc.LastIP);
            }
            finally
            {
                if (lockedId)
                {
                    MgrThinClient.Instance.UnlockId(tc.Id);
                }
                // Releases the mutex if an exception skipped the normal release. ReleaseMutex
                // errors are ignored so Close still runs.
                if (releaseMutex && groupNamingMutex != null)
                {
                    try { groupNamingMutex.ReleaseMutex(); } catch { }
                    groupNamingMutex.Close();
                    groupNamingMutex = null;
                    releaseMutex = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Chooses the rule for a client and applies it. An explicit MAC-based rule that sets a
        /// name or asks to join wins over any group rule. Otherwise the first listed group with
        /// auto-naming enabled and settings present is used. Returns false when the client is
        /// unknown, no rule applies, or processing fails.
        /// </summary>
        public static bool ProcessAutoNaming(string id)
        {
            var tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client entry not found.", id);
                return false;
            }

            try
            {
                AutoNamingSettings settings = DAOAutoNamingSettings.Get(tc.MAC);
                if (settings != null)
                {
                    if (!settings.NewName.IsEmpty() || settings.JoinDomain)
                    {
                        ServerLog.LogDebug(Level.Verbose, $"{TzSaInfo.BaseInfo(tc)} Client has explicit auto-naming rule which overrides any group rules.");
                        return ProcessExplicitAutoNaming(tc, settings);
                    }
                }

                var groups = DAOLogicalThinClient.GetClientAutoNamingGroupList(tc.Id);
                if (groups.Count > 1)
                {
                    ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Client belongs to multiple groups with auto-naming rules. The most recent rule will take priority.");
                }

                // Only groups with auto-naming turned on and settings present qualify. The first
                // such group in the returned list wins.
                var group = groups.FirstOrDefault(g => g.AutoNameClients && g.AutoNamingSettings != null);
                if (group == null)
                {
                    ServerLog.LogWarning($"{TzSaInfo.BaseInfo(tc)} Client does not belong to any auto-naming groups.");
                    return false;
                }

                GroupAutoNamingSettings groupSettings = group.AutoNamingSettings;
                return ProcessGroupAutoNaming(tc, groupSettings);
            }
            catch (Exception exptn)
            {
                ServerLog.LogException(exptn, showCallStack: true, TzSaInfo.BaseInfo(tc) ?? "");
            }

            return false;
        }
    }
}
