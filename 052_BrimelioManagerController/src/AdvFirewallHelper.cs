using System;
using NetFwTypeLib;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// The Windows Advanced Firewall (FwPolicy2) API: adds or replaces the manager's rules.
    /// </summary>
    public partial class AdvFirewallHelper
    {
        private static AdvFirewallHelper instance;
        private readonly INetFwPolicy2 policy;

        public AdvFirewallHelper()
        {
            policy = new NetFwPolicy2();
        }

        public static AdvFirewallHelper Instance => instance ?? (instance = new AdvFirewallHelper());

        /// <summary>
        /// True where the firewall policy can be opened.
        /// </summary>
        public static bool IsSupported()
        {
            try
            {
                return Instance != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The rule of that name, or null.
        /// </summary>
        public INetFwRule GetRule(string name)
        {
            try
            {
                return policy.Rules.Item(name);
            }
            catch (System.IO.FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces the rules of the rule's name with the given one.
        /// </summary>
        public bool UpdateRule(INetFwRule rule)
        {
            while (GetRule(rule.Name) != null)
                policy.Rules.Remove(rule.Name);
            policy.Rules.Add(rule);
            return true;
        }
    }
}
