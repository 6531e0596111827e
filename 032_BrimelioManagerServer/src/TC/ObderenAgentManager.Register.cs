using System;
using System.Linq;
using System.Net;
using System.Threading;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.ClientConfig;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.JsonRpc.Objects;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    internal partial class ObderenAgentManager
    {
        /// <summary>
        /// Registers (or refreshes) the device at host on its default agent port.
        /// </summary>
        public static string Register(IPAddress host, bool refreshOnly = false)
        {
            return RefreshWsClient(new IPEndPoint(host, 0), refreshOnly);
        }

        /// <summary>
        /// Records the relay connection of a device that connected through the WebSocket relay,
        /// then registers it through that connection.
        /// </summary>
        public static string RegisterWsClient(IPEndPoint host, SysInfo sysinfo, AccessInfo access, WsInfo wsinfo, CancellationToken? token = null)
        {
            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
            if (host == null || sysinfo == null || wsinfo == null || sysinfo.Id.IsEmpty())
            {
                ServerLog.LogWarning("({0}) Unable to register client. Invalid product info received.", host);
                return string.Empty;
            }

            IPAddress.TryParse(!sysinfo.NetIp.IsEmpty() ? sysinfo.NetIp : sysinfo.InetAddr ?? "", out var privateIp);
            var connInfo = new ConnectionInfo(sysinfo.Id, host, AgentType.OBDEREN, true, host, privateIp)
            {
                HttpWsPort = wsinfo.HttpWsPort,
                MsRpcWsPort = wsinfo.MsRpcWsPort,
                VncWsPort = wsinfo.VncWsPort,
                RdpWsPort = wsinfo.RdpWsPort,
                RegistrationCode = access?.RegistrationCode
            };
            AgentConnections.RegisterWsRelay(connInfo);

            if (token.HasValue) { token.Value.ThrowIfCancellationRequested(); }
            return RefreshWsClient(sysinfo.Id, false);
        }

        /// <summary>
        /// Firmware update from the manager's HTTP share that the user may defer on the client.
        /// </summary>
        public static bool DeferrableFirmwareUpgrade(string id, int opId, FirmwareInfo firmware, bool doFactory, bool canDefer,
            int acceptTimeout, int idlePeriod, bool onReboot, int maxDeferralTime)
        {
            var mgrSettings = MgrSettings.Instance;
            mgrSettings.Load();
            return DeferrableUpgrade(id, tc => _DfwUpgrade(opId, tc, mgrSettings.IpAddress.ToString(), mgrSettings.NxcHTTPPort, firmware.Name,
                mgrSettings.FwUpdateTimeout, doFactory, false, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime), doFactory);
        }

        /// <summary>
        /// Firmware update from a peer client that hosts the image, deferrable on the client.
        /// </summary>
        public static bool DeferrableFirmwareUpgrade(string id, int opId, string fwHost, string fwHostPath, int fwPort, bool doFactory,
            bool canDefer, int acceptTimeout, int idlePeriod, bool onReboot, int maxDeferralTime)
        {
            var mgrSettings = MgrSettings.Instance;
            mgrSettings.Load();
            return DeferrableUpgrade(id, tc => _DfwUpgrade(opId, tc, fwHost, fwPort, fwHostPath,
                mgrSettings.FwUpdateTimeout, doFactory, true, canDefer, acceptTimeout, idlePeriod, onReboot, maxDeferralTime), doFactory);
        }

        /// <summary>
        /// The checks, lock and clean-up of FirmwareUpgrade around one upgrade call, which gets the
        /// client's address.
        /// </summary>
        private static bool DeferrableUpgrade(string id, Func<string, bool> upgrade, bool doFactory)
        {
            ThinClient tc = MgrThinClient.Instance.Get(id);
            if (tc == null)
            {
                ServerLog.LogWarning("({0}) Client may not be registered.", id);
                return false;
            }
            string ipString = AgentConnections.GetIpString(tc.Id);
            if (String.IsNullOrWhiteSpace(ipString))
                ipString = tc.LastIP;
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
            ipString = OndemandPort(tc, ipString);
            try
            {
                MgrThinClient.Instance.LockId(tc.Id, FW_UPGRADE_LOCK_TAG);
                bool result = upgrade(ipString);
                if (result && doFactory)
                {
                    MgrThinClient.Instance.DeleteConfiguredClient(tc.Id);
                    var cgId = MgrGroupConfig.FindTcConfigId(tc.Id);
                    if (cgId != -1)
                        MgrGroupConfig.DeleteGroup(cgId);
                }
                if (result)
                    ServerLog.LogMessage("({0}, {1}, {2}) Firmware update completed successfully.", tc.Name, tc.Id, ipString);
                else
                    ServerLog.LogError("({0}, {1}, {2}) Firmware update failed.", tc.Name, tc.Id, ipString);
                AgentConnections.Remove(tc.Id);
                return result;
            }
            catch (FirmwareUpdateException fue)
            {
                fue.TargetClient = tc;
                throw;
            }
            finally
            {
                MgrThinClient.Instance.UnlockId(tc.Id, FW_UPGRADE_LOCK_TAG);
            }
        }
    }
}
