using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimelio.Manager.Settings;
using NetFwTypeLib;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// The inbound firewall rules the manager service needs for its current settings.
    /// </summary>
    public partial class MgrFirewallHelper
    {
        private const string SERVICE_EXE = "MgrService.exe";

        public static MgrFirewallHelper Instance { get; } = new MgrFirewallHelper();

        public List<INetFwRule> FWRules { get; } = new List<INetFwRule>();

        /// <summary>
        /// Builds the rules from MgrSettings: console remoting and agent RPC over TCP, discovery
        /// (and TFTP where it is enabled) over UDP.
        /// </summary>
        public bool InitFirewallRules()
        {
            var settings = MgrSettings.Instance;
            var program = Path.Combine(settings.InstallationPath, SERVICE_EXE);

            FWRules.Clear();
            FWRules.Add(NewRule("telveNia Manager Service (TCP-In)", program, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP,
                $"{settings.RemotingPort},{settings.MgrRpcPort}"));
            FWRules.Add(NewRule("telveNia Manager Discovery (UDP-In)", program, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP,
                settings.TFTPServerEnabled ? $"{settings.BroadcastDiscoveryPort},69" : $"{settings.BroadcastDiscoveryPort}"));
            return true;
        }

        /// <summary>
        /// True when one of the rules is missing from the firewall or differs from it.
        /// </summary>
        public bool NeedToUpdateFirewall()
        {
            if (!InitFirewallRules())
                return true;
            return FWRules.Any(rule =>
            {
                var current = AdvFirewallHelper.Instance.GetRule(rule.Name);
                return current == null || !current.Enabled || current.LocalPorts != rule.LocalPorts
                    || current.Protocol != rule.Protocol || current.ApplicationName != rule.ApplicationName;
            });
        }

        private static INetFwRule NewRule(string name, string program, NET_FW_IP_PROTOCOL_ protocol, string ports)
        {
            return new NetFwRule
            {
                Name = name,
                Grouping = "telveNia Manager",
                ApplicationName = program,
                Protocol = (int)protocol,
                LocalPorts = ports,
                Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN,
                Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW,
                Enabled = true
            };
        }
    }
}
