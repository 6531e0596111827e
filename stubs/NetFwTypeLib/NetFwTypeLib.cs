// Stands in for the Windows Firewall COM library (NetFwTypeLib, FirewallAPI.dll, "HNetCfg.FwPolicy2"
// and "HNetCfg.FWRule"): a firewall policy that keeps the rules it is given for the life of the
// process. Only the members the manager's firewall helpers call.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace NetFwTypeLib
{
    public enum NET_FW_RULE_DIRECTION_ { NET_FW_RULE_DIR_IN = 1, NET_FW_RULE_DIR_OUT = 2 }

    public enum NET_FW_ACTION_ { NET_FW_ACTION_BLOCK = 0, NET_FW_ACTION_ALLOW = 1 }

    public enum NET_FW_IP_PROTOCOL_ { NET_FW_IP_PROTOCOL_TCP = 6, NET_FW_IP_PROTOCOL_UDP = 17, NET_FW_IP_PROTOCOL_ANY = 256 }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        string ApplicationName { get; set; }
        int Protocol { get; set; }
        string LocalPorts { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
        string Grouping { get; set; }
    }

    public class NetFwRule : INetFwRule
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ApplicationName { get; set; }
        public int Protocol { get; set; } = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY;
        public string LocalPorts { get; set; } = "*";
        public NET_FW_RULE_DIRECTION_ Direction { get; set; } = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
        public NET_FW_ACTION_ Action { get; set; } = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
        public bool Enabled { get; set; }
        public string Grouping { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        int Count { get; }
        void Add(INetFwRule rule);
        void Remove(string name);
        INetFwRule Item(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    /// <summary>
    /// The machine's firewall policy: every instance sees the same rules.
    /// </summary>
    public class NetFwPolicy2 : INetFwPolicy2
    {
        private static readonly FwRules rules = new FwRules();

        public INetFwRules Rules => rules;

        private class FwRules : INetFwRules
        {
            private readonly List<INetFwRule> list = new List<INetFwRule>();

            public int Count { get { lock (list) return list.Count; } }

            public void Add(INetFwRule rule) { lock (list) list.Add(rule); }

            /// <summary>Removes the first rule of that name, as the firewall does.</summary>
            public void Remove(string name)
            {
                lock (list)
                {
                    var index = list.FindIndex(r => r.Name == name);
                    if (index >= 0)
                        list.RemoveAt(index);
                }
            }

            /// <summary>The firewall answers a missing name with "file not found".</summary>
            public INetFwRule Item(string name)
            {
                lock (list)
                    return list.Find(r => r.Name == name) ?? throw new FileNotFoundException("No firewall rule named " + name);
            }

            public IEnumerator GetEnumerator() { lock (list) return list.ToArray().GetEnumerator(); }
        }
    }
}
