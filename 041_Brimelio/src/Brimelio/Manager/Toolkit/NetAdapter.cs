/*
 * Wraps one NetworkInterface and derives from it the IPv4 address, mask, gateway, DNS servers and
 * a display name, re-reading the interface's IP properties on each access. The DNS methods use
 * that data to reach a Windows DNS server over WMI. GetPrimaryDnsServerName asks the first IPv4
 * DNS server for the SOA record of the zone named by the adapter's DNS suffix. The SRV methods
 * then query, delete or create records in that zone on the primary server found. These methods
 * catch exceptions and report failure as an empty string or false; the static factories list
 * adapters or look one up by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;

namespace Brimelio.Manager.Toolkit
{
    public class NetAdapter
    {
        #region Properties

        /// <summary>
        /// Null after the parameterless constructor; every derived property then falls back to "",
        /// null, PhysicalAddress.None or IPAddress.Any.
        /// </summary>
        private NetworkInterface networkInterface = null;
        public NetworkInterface NetworkInterface { get { return this.networkInterface; } set { this.networkInterface = value; } }
        public string Id => this.networkInterface != null ? this.networkInterface.Id : "";
        /// <summary>
        /// Calls GetIPProperties anew on each read, so the properties below see current settings
        /// but repeat the call; any exception becomes null.
        /// </summary>
        public IPInterfaceProperties IPProperties
        {
            get
            {
                try
                {
                    if (this.networkInterface != null)
                    {
                        return this.networkInterface.GetIPProperties();
                    }
                }
                catch
                {
                }

                return null;
            }
        }
        /// <summary>
        /// First IPv4 unicast address; IPv6 entries are skipped, and the result is null when there
        /// is none.
        /// </summary>
        public UnicastIPAddressInformation IPAddressInfo
        {
            get
            {
                try
                {
                    if (this.IPProperties != null && this.IPProperties.UnicastAddresses != null)
                    {
                        return this.IPProperties.UnicastAddresses.FirstOrDefault(i => i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                    }
                }
                catch
                {
                }

                return null;
            }
        }
        public PhysicalAddress MAC => this.networkInterface != null ? this.networkInterface.GetPhysicalAddress() : PhysicalAddress.None;
        /// <summary>
        /// Cuts the text at " - Packet Scheduler" in any case, e.g. "Gigabit NIC - Packet Scheduler
        /// Miniport" becomes "Gigabit NIC"; the index &gt; 0 test keeps the full text when the
        /// marker is at position 0.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.networkInterface == null)
                {
                    return "";
                }

                int index = this.networkInterface.Description.IndexOf(" - Packet Scheduler", StringComparison.OrdinalIgnoreCase);
                return index > 0 ? this.networkInterface.Description.Remove(index) : this.networkInterface.Description;
            }
        }
        public IPAddress IpAddress => this.IPAddressInfo != null ? this.IPAddressInfo.Address : null;
        public IPAddress SubnetMask => this.IPAddressInfo != null ? this.IPAddressInfo.IPv4Mask : IPAddress.Any;
        /// <summary>
        /// First IPv4 gateway; the ?. yields null when no gateway is IPv4.
        /// </summary>
        public IPAddress IpGateway => this.IPProperties != null ? this.IPProperties.GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address : null;
        public string DisplayString => this.ToString();
        /// <summary>
        /// Null when the adapter lists no DNS servers; otherwise only IPv4 servers are kept, so the
        /// list is empty when every server is IPv6.
        /// </summary>
        public List<IPAddress> DnsServers
        {
            get
            {
                try
                {
                    if (this.IPProperties != null && this.IPProperties.DnsAddresses.Count > 0)
                    {
                        return this.IPProperties.DnsAddresses.Where(d => d.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToList();
                    }
                }
                catch
                {
                }

                return null;
            }
        }

        #endregion

        /// <summary>
        /// A null address formats as empty text, e.g. "Gigabit NIC (IP: )".
        /// </summary>
        public override string ToString() => string.Format("{0} (IP: {1})", this.Description, this.IpAddress);

        public NetAdapter() { }

        public NetAdapter(NetworkInterface nic) : this() => this.NetworkInterface = nic;

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, because the reverse order would
        /// double the backslash added for each quote. Example: a'b\c becomes a\'b\\c.
        /// </summary>
        private static string EscapeWql(string value) => value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");

        /// <summary>
        /// Builds the SOA query from the DNS suffix and runs it in root\microsoftdns on the first
        /// IPv4 DNS server, returning PrimaryServer of the first record. Returns "" when there is
        /// no IPv4 DNS server, when no record matches, or on any exception, such as IPProperties
        /// being null.
        /// </summary>
        public string GetPrimaryDnsServerName()
        {
            try
            {
                // Find the primary DNS for this adapter
                ObjectQuery soaQuery = new ObjectQuery(string.Format("SELECT * FROM MicrosoftDNS_SOAType WHERE containername = '{0}'", EscapeWql(this.IPProperties.DnsSuffix)));

                if (this.DnsServers != null && this.DnsServers.Count > 0)
                {
                    ManagementScope dnsScope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", this.DnsServers[0]));
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(dnsScope, soaQuery);
                    ManagementObjectCollection records = searcher.Get();
                    if (records != null && records.Count > 0)
                    {
                        // Get the first DNS object, should only be one
                        ManagementObject dns = records.Cast<ManagementObject>().FirstOrDefault();
                        return dns != null ? dns["PrimaryServer"].ToString() : "";
                    }
                }
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// Returns the target host of the first SRV record for ownerName in the suffix zone,
        /// queried on the server named by GetPrimaryDnsServerName. Spaces and dots are trimmed from
        /// both ends, so "host.corp.local." gives "host.corp.local". Returns "" when either name is
        /// blank, nothing matches, or a call throws.
        /// </summary>
        public string GetExistingSrvRecordHostname(string ownerName)
        {
            try
            {
                string dnsServerName = this.GetPrimaryDnsServerName();
                if (!string.IsNullOrWhiteSpace(dnsServerName) && !string.IsNullOrWhiteSpace(ownerName))
                {

                    // Qualifies a bare owner name with the zone, e.g. "_svc._tcp" in zone
                    // "corp.local" becomes "_svc._tcp.corp.local"; this comparison is
                    // case-sensitive.
                    if (!ownerName.EndsWith(this.IPProperties.DnsSuffix))
                    {
                        ownerName = ownerName + "." + this.IPProperties.DnsSuffix;
                    }

                    // Get the existing SRV owner object
                    ObjectQuery ownerQuery = new ObjectQuery(string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE containername = '{0}' AND ownername = '{1}'", EscapeWql(this.IPProperties.DnsSuffix), EscapeWql(ownerName)));

                    ManagementScope dnsScope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", dnsServerName));
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(dnsScope, ownerQuery);
                    ManagementObjectCollection records = searcher.Get();
                    if (records != null && records.Count > 0)
                    {
                        // Get the first DNS object, should only be one
                        ManagementObject dns = records.Cast<ManagementObject>().FirstOrDefault();
                        return dns != null ? dns["SRVDomainName"].ToString().Trim(new char[] { ' ', '.' }) : "";
                    }
                }
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// True when an SRV record exists for ownerName; equalsThis then tells whether its target
        /// equals this machine's DNS host name, ignoring case. With no record, the chained
        /// assignment on return makes both false.
        /// </summary>
        public bool DnsSrvRecordExists(string ownerName, out bool equalsThis)
        {
            var hostname = this.GetExistingSrvRecordHostname(ownerName);
            // Dns.GetHostEntry("") resolves the local host; this runs whether or not a record was
            // found.
            var ourDns = Dns.GetHostEntry("").HostName;

            if (string.IsNullOrWhiteSpace(hostname))
            {
                return equalsThis = false;
            }

            equalsThis = hostname.Equals(ourDns, StringComparison.OrdinalIgnoreCase);
            return true;
        }

        /// <summary>
        /// Deletes every SRV record for ownerName whose target (SRVDomainName) differs from this
        /// host, keeping any record for this machine. Returns true even when nothing was queried or
        /// deleted, and false only on an exception.
        /// </summary>
        public bool DeleteExistingSrvRecords(string ownerName)
        {
            try
            {
                string dnsServerName = this.GetPrimaryDnsServerName();
                if (!string.IsNullOrWhiteSpace(dnsServerName) && !string.IsNullOrWhiteSpace(ownerName))
                {
                    // This machine's DNS host name, compared against each record's target to
                    // decide which records are kept.
                    var ourDns = Dns.GetHostEntry("").HostName;

                    // Same qualification as in GetExistingSrvRecordHostname, but the comparison
                    // here ignores case.
                    if (!ownerName.EndsWith(this.IPProperties.DnsSuffix, StringComparison.OrdinalIgnoreCase))
                    {
                        ownerName = ownerName + "." + this.IPProperties.DnsSuffix;
                    }

                    // Get the existing SRV owner object
                    ObjectQuery ownerQuery = new ObjectQuery(string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE containername = '{0}' AND ownername = '{1}'", EscapeWql(this.IPProperties.DnsSuffix), EscapeWql(ownerName)));

                    ManagementScope dnsScope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", dnsServerName));
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(dnsScope, ownerQuery);
                    ManagementObjectCollection records = searcher.Get();
                    if (records != null && records.Count > 0)
                    {
                        foreach (ManagementObject record in records)
                        {
                            // Trimming removes the trailing root dot, so "host.corp.local."
                            // matches the host name "host.corp.local".
                            var recordDomainName = record["SRVDomainName"].ToString().Trim(new char[] { ' ', '.' });
                            if (!ourDns.Equals(recordDomainName, StringComparison.OrdinalIgnoreCase))
                            {
                                record.Delete();
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Creates an SRV record in the suffix zone on the primary server through the
        /// CreateInstanceFromPropertyData method of MicrosoftDNS_SrvType, targeting this machine's
        /// host name in lower case. Returns true once the call returns without throwing, and false
        /// when either name is blank or on any exception.
        /// </summary>
        public bool AddDnsSrvRecord(string ownerName, ushort priority, ushort weight, ushort port)
        {
            try
            {
                string dnsServerName = this.GetPrimaryDnsServerName();
                if (!string.IsNullOrWhiteSpace(dnsServerName) && !string.IsNullOrWhiteSpace(ownerName))
                {
                    var ourDns = Dns.GetHostEntry("").HostName;

                    if (!ownerName.EndsWith(this.IPProperties.DnsSuffix, StringComparison.OrdinalIgnoreCase))
                    {
                        ownerName = ownerName + "." + this.IPProperties.DnsSuffix;
                    }

                    // Add a new SRV record
                    ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", dnsServerName));
                    ManagementPath path = new ManagementPath("MicrosoftDNS_SrvType");
                    using (ManagementClass dns = new ManagementClass(scope, path, null))
                    {
                        // Parameters are filled by name, and each name must match a parameter of
                        // the WMI method.
                        ManagementBaseObject methodParameters = dns.GetMethodParameters("CreateInstanceFromPropertyData");
                        methodParameters["DnsServerName"] = dnsServerName;
                        methodParameters["ContainerName"] = this.IPProperties.DnsSuffix;
                        methodParameters["OwnerName"] = ownerName;
                        methodParameters["Priority"] = priority;
                        methodParameters["Weight"] = weight;
                        methodParameters["Port"] = port;
                        methodParameters["SRVDomainName"] = ourDns.ToLower();
                        ManagementBaseObject msgResult = dns.InvokeMethod("CreateInstanceFromPropertyData", methodParameters, null);
                        methodParameters.Dispose();
                        dns.Dispose();
                    }

                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Wraps every IPv4-capable, non-loopback interface in a NetAdapter; errors from the system
        /// call reach the caller.
        /// </summary>
        public static List<NetAdapter> Enumerate()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.Supports(NetworkInterfaceComponent.IPv4) && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(nic => new NetAdapter(nic)).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finds an interface by Id, compared case-insensitively, among the IPv4 interfaces; unlike
        /// Enumerate, a loopback interface named by its Id is found too. Returns null for a blank id
        /// or when there is no match.
        /// </summary>
        public static NetAdapter GetNetworkAdapter(string id)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(id))
                {
                    // FirstOrDefault takes the first case-insensitive Id match in the order the
                    // system lists interfaces.
                    NetworkInterface netInterface = NetworkInterface.GetAllNetworkInterfaces()
                        .Where(n => n.Supports(NetworkInterfaceComponent.IPv4) && n.Id.Equals(id, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (netInterface != null)
                    {
                        return new NetAdapter(netInterface);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }
    }
}
