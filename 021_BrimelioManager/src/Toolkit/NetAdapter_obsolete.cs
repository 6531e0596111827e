#region MainframerLib.NetAdapter

using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Wraps one NetworkInterface. IP and IPv4 properties are fetched on first use and then cached
    /// for the life of the instance.
    /// </summary>
    public class NetAdapter_obsolete
    {
        private NetworkInterface networkInterface;
        private IPInterfaceProperties ipProperties;
        private IPv4InterfaceProperties ipV4Properties;


        /// <summary>
        /// Get or Set the network adapter for this instance
        /// </summary>
        public NetworkInterface NetworkInterface
        {
            set
            {
                networkInterface = value;
                // ToString reads the IP address, so this log line already triggers the lazy IP
                // property lookup.
                Log.LogDebug("{0} - {1}", Id, ToString());
            }
            get { return networkInterface; }
        }

        public string Id
        {
            get
            {
                if (networkInterface != null)
                    return networkInterface.Id;

                return "";
            }
        }

        /// <summary>
        /// Get the IP for the associated Network Adapter
        /// </summary>
        public IPInterfaceProperties IPProperties
        {
            get
            {
                // Any failure is swallowed and reported as null, so callers must check for null.
                try
                {
                    if (ipProperties == null)
                        if (networkInterface != null)
                            ipProperties = networkInterface.GetIPProperties();

                    return ipProperties;
                }
                catch
                {
                }

                return null;
            }
        }

        public IPv4InterfaceProperties IPv4Properties
        {
            get
            {
                try
                {
                    if (ipV4Properties == null)
                        if (IPProperties != null)
                            ipV4Properties = IPProperties.GetIPv4Properties();

                    return ipV4Properties;
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Get the unicast IP info
        /// </summary>
        public UnicastIPAddressInformation IPAddressInfo
        {
            get
            {
                try
                {
                    // Only the first IPv4 unicast address is used; IPv6 and any further IPv4
                    // addresses are ignored.
                    if ((IPProperties != null) && (IPProperties.UnicastAddresses != null))
                        return (from i in IPProperties.UnicastAddresses
                                where i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                select i).FirstOrDefault();
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Get the MAC for the associated Network Adapter
        /// </summary>
        public PhysicalAddress MAC
        {
            get
            {
                if (networkInterface != null)
                    return networkInterface.GetPhysicalAddress();

                // Returns PhysicalAddress.None rather than null when no adapter is set.
                return PhysicalAddress.None;
            }
        }

        /// <summary>
        /// Get the description of the Network Adapter
        /// </summary>
        public string Description
        {
            get
            {
                if (networkInterface != null)
                {
                    // Cuts a " - Packet Scheduler" suffix, matched without regard to case. For
                    // example, "Eth0 - Packet Scheduler Miniport" becomes "Eth0". Requiring index
                    // > 0 keeps a description that starts with the suffix unchanged.
                    int index = networkInterface.Description.IndexOf(" - Packet Scheduler",
                                                                     System.StringComparison.OrdinalIgnoreCase);
                    return index > 0 ? networkInterface.Description.Remove(index) : networkInterface.Description;
                }

                return "";
            }
        }

        /// <summary>
        /// Get the IP Address for the associated Network Adapter from the UnicastIPAddressInformation object
        /// </summary>
        public IPAddress IpAddress
        {
            get
            {
                if (IPAddressInfo != null)
                    return IPAddressInfo.Address;
                return null;
            }
        }

        /// <summary>
        /// Get the subnet mask from the associated Network Adapter 
        /// </summary>
        public IPAddress SubnetMask
        {
            get
            {
                if (IPAddressInfo != null)
                    return IPAddressInfo.IPv4Mask;

                return IPAddress.Any;
            }
        }

        /// <summary>
        /// Get the gateway address from the associated Network Adapter
        /// </summary>
        public IPAddress IpGateway
        {
            get
            {
                if (IPProperties != null)
                {
                    var gw = (from g in IPProperties.GatewayAddresses
                              where g.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                              select g).FirstOrDefault();
                    if (gw != null)
                        return gw.Address;
                }

                return null;
            }
        }

        /// <summary>
        /// Compose a string containing the description and the IP Address
        /// </summary>
        public string DisplayString
        {
            get { return this.ToString(); }
        }

        /// <summary>
        /// Get the dns servers from the IP Address Properties
        /// </summary>
        public List<IPAddress> DnsServers
        {
            get
            {
                try
                {
                    // Null when no DNS servers are configured or on error. An adapter with only
                    // IPv6 DNS servers yields an empty list instead, so callers test both null and
                    // Count.
                    if ((IPProperties != null) && (IPProperties.DnsAddresses.Count > 0))
                        return (from d in IPProperties.DnsAddresses
                                where d.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                select d).ToList();
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Compose a string containing the description and the IP Address
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} (IP: {1})", Description, IpAddress);
        }

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public NetAdapter_obsolete() : base()
        {
        }

        public NetAdapter_obsolete(NetworkInterface nic) : this()
        {
            NetworkInterface = nic;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again. For example, O'x\y becomes O\'x\\y.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Check if an SRV record exists for the given owner name and return the value if exists
        /// </summary>
        /// <param name="ownerName">Owner name that the user is requesting</param>
        /// <returns>The existing srv record hostname of the owner name if exists, if not returns empty string</returns>
        public string GetExistingSrvRecordHostname(string ownerName)
        {
            try
            {
                if (DnsServers != null && DnsServers.Count > 0 && !StringExtensions.IsEmpty(ownerName))
                {
                    if (!ownerName.EndsWith(IPProperties.DnsSuffix))
                        ownerName = ownerName + "." + IPProperties.DnsSuffix;

                    const string patternFormat = @"SELECT * FROM MicrosoftDNS_SRVType WHERE containername = '{0}' AND ownername = '{1}'";
                    ObjectQuery query = new ObjectQuery(string.Format(patternFormat, EscapeWql(IPProperties.DnsSuffix), EscapeWql(ownerName)));
                    ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", DnsServers[0]));
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                    {
                        ManagementObjectCollection rc = searcher.Get();
                        if ((rc != null) && (rc.Count > 0))
                        {
                            ManagementObject obj = rc.Cast<ManagementObject>().FirstOrDefault();
                            // Only the first match is used, with spaces and dots trimmed from both
                            // ends. For example, "host.example.com." becomes "host.example.com".
                            return (obj != null ? obj["SRVDomainName"].ToString().Trim(' ', '.') : "");
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                Log.LogException(exception, true);
                // Lookup errors are rethrown, while the delete and add methods log them and return
                // false.
                throw exception;
            }

            return "";
        }

        /// <summary>
        /// Check if any SRV records exists with the given owner name (ex. LOGNRNAME._tcp...) 
        /// </summary>
        /// <param name="ownerName">Owner name that the user is requesting</param>
        /// <param name="equalsThis">if any exists will determine if the hostname of this computer matches that of the srv hostname, otherwise false will be set</param>
        public bool DnsSrvRecordExists(string ownerName, out bool equalsThis)
        {
            string host = GetExistingSrvRecordHostname(ownerName);
            // This host's name is the resolved local host name plus the adapter's DNS suffix,
            // compared without regard to case.
            string thisHost = Dns.GetHostEntry("").HostName + "." + IPProperties.DnsSuffix;

            if (StringExtensions.IsEmpty(host))
                return (equalsThis = false);
            equalsThis = StringExtensions.EqualsIgnoreCase(host, thisHost);
            return true;
        }

        /// <summary>
        /// Deletes all the SRV records that has the given owner name and point to other hosts
        /// </summary>
        /// <param name="ownerName">Owner name associated to the SRV record</param>
        public bool DeleteExistingSrvRecords(string ownerName)
        {
            try
            {
                if (DnsServers != null && DnsServers.Count > 0 && !StringExtensions.IsEmpty(ownerName))
                {
                    string thisHost = Dns.GetHostEntry("").HostName + "." + IPProperties.DnsSuffix;

                    if (!ownerName.EndsWith(IPProperties.DnsSuffix, System.StringComparison.OrdinalIgnoreCase))
                        ownerName = ownerName + "." + IPProperties.DnsSuffix;

                    const string patternFormat = @"SELECT * FROM MicrosoftDNS_SRVType WHERE containername = '{0}' AND ownername = '{1}'";
                    ObjectQuery query = new ObjectQuery(string.Format(patternFormat, EscapeWql(IPProperties.DnsSuffix), EscapeWql(ownerName)));
                    ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\root\microsoftdns", DnsServers[0]));
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                    {
                        ManagementObjectCollection rc = searcher.Get();
                        if ((rc != null) && (rc.Count > 0))
                        {
                            foreach (ManagementObject obj in rc)
                            {
                                string host = obj["DomainName"].ToString().Trim(' ', '.');
                                if (!StringExtensions.EqualsIgnoreCase(thisHost, host))
                                    obj.Delete();
                            }
                        }
                    }
                }

                return true;
            }
            catch (System.Exception exception)
            {
                Log.LogException(exception, true);
            }

            return false;
        }

        /// <summary>
        /// Add a new srv record under the claimed owner name 
        /// </summary>
        /// <param name="ownerName">Owner name the SRV record (ex. Yr.0123456_tcp...)</param>
        /// <param name="priority">Priority of the SRV</param>         
        /// <param name="weight">Weight of the SRV</param>
        /// <param name="port">Port of the SRV</param>
        public bool AddDnsSrvRecord(string ownerName, ushort priority, ushort weight, ushort port)
        {
            try
            {
                // Returns false when there is no DNS server or the owner name is empty.
                if (DnsServers != null && DnsServers.Count > 0 && !StringExtensions.IsEmpty(ownerName))
                {
                    string thisHost = Dns.GetHostEntry("").HostName + "." + IPProperties.DnsSuffix;

                    if (!ownerName.EndsWith(IPProperties.DnsSuffix, System.StringComparison.OrdinalIgnoreCase))
                        ownerName = ownerName + "." + IPProperties.DnsSuffix;

                    using (ManagementClass mc = new ManagementClass(
                        new ManagementScope(string.Format("\\\\{0}\\root\\microsoftdns", DnsServers[0])),
                        new ManagementPath("MicrosoftDNS_SrvType"),
                        null))
                    {
                        using (ManagementBaseObject o = mc.GetMethodParameters("CreateInstanceFromPropertyData"))
                        {
                            o["DnsServerName"] = DnsServers[0].ToString();
                            o["ContainerName"] = IPProperties.DnsSuffix;
                            o["OwnerName"] = ownerName;
                            // The ushort parameters match the 16-bit SRV fields, so every value
                            // from 0 to 65535 is accepted as is.
                            o["Priority"] = priority;
                            o["Weight"] = weight;
                            o["Port"] = port;
                            // The record always points at this host's name in lower case.
                            o["SRVDomainName"] = thisHost.ToLower();

                            try
                            {
                                // CreateInstanceFromPropertyData is a static WMI method, so it is
                                // invoked on the class with the filled parameter object. A failure
                                // here is logged and returns false.
                                mc.InvokeMethod("CreateInstanceFromPropertyData", o, null);
                            }
                            catch (System.Exception exception)
                            {
                                Log.LogException(exception, true);
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }
            catch (System.Exception exception)
            {
                Log.LogException(exception, true);
            }

            return false;
        }

        #endregion

        #region Network Adapters

        /// <summary>
        /// Get list of network adapters
        /// </summary>
        public static List<NetAdapter_obsolete> Enumerate()
        {
            try
            {
                return (from nic in NetworkInterface.GetAllNetworkInterfaces()
                        where nic.Supports(NetworkInterfaceComponent.IPv4) &&
                              !(nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        select new NetAdapter_obsolete(nic)).ToList();
            }
            catch (System.Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Get the network adapter with the specified interface id
        /// </summary>
        /// <param name="id"></param>
        public static NetAdapter_obsolete GetNetworkAdapter(string id)
        {
            try
            {
                if (!StringExtensions.IsEmpty(id))
                {
                    var nic = (from n in NetworkInterface.GetAllNetworkInterfaces()
                               where n.Supports(NetworkInterfaceComponent.IPv4) &&
                                     n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                     StringExtensions.EqualsIgnoreCase(n.Id, id)
                               select n).FirstOrDefault();

                    if (nic != null)
                        return new NetAdapter_obsolete(nic);
                }
            }
            catch (System.Exception exception)
            {
                throw exception;
            }

            return null;
        }
        #endregion
    }
}

#endregion
