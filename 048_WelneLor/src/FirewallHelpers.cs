using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimelio.Manager.Settings;
using NetFwTypeLib;

// The rules for the web console's site and the secure connector that the configuration tool adds
// to 052's firewall helpers (MgrFirewallHelper.cs, AdvFirewallHelper.cs, linked into this build).
namespace Brimelio.Manager.Toolkit
{
    public partial class MgrFirewallHelper
    {
        /// <summary>The manager service's TCP rule (the first rule InitFirewallRules builds).</summary>
        public INetFwRule FWServiceInRule => FWRules.Count > 0 || InitFirewallRules() ? FWRules[0] : null;

        public INetFwRule FWWebTcpInRule { get; private set; }

        public INetFwRule FWWsRelayTcpInRule { get; private set; }

        public bool InitWebFirewallRule(int port)
        {
            FWWebTcpInRule = NewRule("telveNia Web Console (TCP-In)", null, NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, port.ToString());
            return true;
        }

        public bool NeedToUpdateWebFwRule(int port) => !InitWebFirewallRule(port) || Differs(FWWebTcpInRule);

        /// <summary>True when the secure connector's rule for these ports is missing or differs.</summary>
        public bool NeedToUpdateWsRelayFwRule(string[] ports)
        {
            FWWsRelayTcpInRule = NewRule("telveNia Secure Connector (TCP-In)", Path.Combine(MgrSettings.Instance.InstallationPath, "MgrWsRelay.exe"),
                NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP, string.Join(",", ports));
            return Differs(FWWsRelayTcpInRule);
        }

        private static bool Differs(INetFwRule rule)
        {
            var current = AdvFirewallHelper.Instance.GetRule(rule.Name);
            return current == null || !current.Enabled || current.LocalPorts != rule.LocalPorts
                || current.Protocol != rule.Protocol || current.ApplicationName != rule.ApplicationName;
        }
    }

    public partial class AdvFirewallHelper
    {
        /// <summary>Removes the rules of that name; true when there was one.</summary>
        public bool RemoveRule(string name)
        {
            bool found = GetRule(name) != null;
            while (GetRule(name) != null)
                policy.Rules.Remove(name);
            return found;
        }

        /// <summary>The rules whose names contain the text.</summary>
        public List<INetFwRule> GetFirewallRuleByNamePartial(string text) =>
            policy.Rules.Cast<INetFwRule>().Where(r => r.Name != null && r.Name.Contains(text)).ToList();
    }
}
