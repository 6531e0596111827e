using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace WelneLor {
    /// <summary>
    /// Handles operations with DNS queries to the host resolver on the system.
    /// </summary>
    internal class DnsSrvHelper {
        #region Win32 DNS server query
        /// <summary>
        /// Layout mirrors the native record header with the SRV data inline; field order and sizes
        /// must not change or PtrToStructure reads garbage.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode )]
        private struct DNS_RECORD {
            public IntPtr pNext;
            public string pName;
            public ushort wType;
            public ushort wDataLength;
            public uint flags;
            public uint dwTtl;
            public uint dwReserved;
            public SRV_DATA data;
        }
        [StructLayout( LayoutKind.Sequential )]
        private struct SRV_DATA {
            public IntPtr pNameTarget;
            public ushort wPriority;
            public ushort wWeight;
            public ushort wPort;
            public ushort Pad;
        }
        private enum DnsQueryOptions : uint {
            DNS_QUERY_STANDARD = 0x00000000,
            DNS_QUERY_BYPASS_CACHE = 0x00000008
        }
        private enum DnsQueryTypes : int {
            DNS_TYPE_A = 1,      // IPv4 address
            DNS_TYPE_NS = 2,     // NS records
            DNS_TYPE_CNAME = 5,  // Canonical name records
            DNS_TYPE_SOA = 6,    // Indicates SOA records
            DNS_TYPE_PTR = 12,   // PTR records
            DNS_TYPE_MX = 15,    // Indicates MX records
            DNS_TYPE_TXT = 16,   // TXT records
            DNS_TYPE_SRV = 33    // Requests for SRV records
        }

        /// <summary>
        /// Returns zero on success; any other value is treated as "no record at this name".
        /// </summary>
        [DllImport( "dnsapi", EntryPoint = "DnsQuery_W", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true )]
        private static extern int DnsQuery(
            [MarshalAs( UnmanagedType.LPWStr )] string lpstrName,
            DnsQueryTypes wType,
            DnsQueryOptions options,
            IntPtr pExtra,
            ref IntPtr ppQueryResultsSet,
            IntPtr pReserved );

        [DllImport( "dnsapi", EntryPoint = "DnsRecordListFree", ExactSpelling = true, SetLastError = true )]
        private static extern void DnsRecordListFree(
            IntPtr pRecordList,
            int FreeType );
        #endregion Win32 DNS server query

        #region Public Methods / Functions
        /// <summary>
        /// Gets the systems primary DNS suffix (ie. example.com), which may or may not be the same as the current domain or host/short name.
        /// </summary>
        /// <param name="nicId">Optional, if supplied, find the DNS suffix of this specific NIC. This parameter is typically passed a NIC Id.</param>
        /// <returns>The primary DNS suffix for the supplied or detected NIC.</returns>
        public static string GetDnsSuffix( string nicId = null ) {
            // Any failure while enumerating adapters is logged and reported as null rather than
            // thrown.
            try {
                if( !string.IsNullOrEmpty( nicId ) ) {
                    var prop = NetworkInterface.GetAllNetworkInterfaces()
                       .FirstOrDefault( i => i.Id.Equals( nicId, StringComparison.OrdinalIgnoreCase ) )?.GetIPProperties();
                    return prop?.DnsSuffix;
                }

                // With no id given, the first adapter that is up and not loopback is used, so the
                // result depends on adapter order.
                var primaryProp = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault( i => ( i.NetworkInterfaceType != NetworkInterfaceType.Loopback ) && ( i.OperationalStatus == OperationalStatus.Up ) )?.GetIPProperties();
                return primaryProp?.DnsSuffix;
            } catch( Exception ex ) {
                Log.LogException( ex, true );
            }
            return null;
        }

        /// <summary>
        /// Attempts to retrieve the SRV record from the supplied domain as the suffix, or the detected DNS host suffix from the detected network adapters.
        /// </summary>
        /// <param name="recordName">The name to use when searching for the SRV DNS records.</param>
        /// <param name="domain">DNS search fragment suffix.</param>
        /// <returns>The host name from the SRV record.</returns>
        public static string ResolveSrvRecord( string recordName, string domain = null ) {
            IntPtr resp = IntPtr.Zero;

            try {
                if( string.IsNullOrEmpty( domain ) ) {
                    domain = GetDnsSuffix();
                }
                // Each pass drops the leftmost label after a failed lookup, so "a.b.example.com"
                // is tried, then "b.example.com", then "example.com"; it stops once two or fewer
                // labels remain.
                while( true ) {
                    // Success needs both a zero status and a non-null list; the cache is bypassed
                    // so a changed record is seen at once.
                    if( ( DnsQuery( $"{recordName}.{domain}", DnsQueryTypes.DNS_TYPE_SRV, DnsQueryOptions.DNS_QUERY_BYPASS_CACHE, IntPtr.Zero, ref resp, IntPtr.Zero ) == 0 ) && ( resp != IntPtr.Zero ) ) {

                        // The reply can mix record types, so the chain is walked through pNext
                        // until the first SRV entry.
                        for( IntPtr ptr = resp; ptr != IntPtr.Zero; ) {
                            DNS_RECORD rec = (DNS_RECORD)Marshal.PtrToStructure( ptr, typeof( DNS_RECORD ) );
                            if( rec.wType == (int)DnsQueryTypes.DNS_TYPE_SRV ) {
                                // The target string lives inside the unmanaged list, so it is
                                // copied out here, before the finally block frees that list.
                                string hostName = Marshal.PtrToStringUni( rec.data.pNameTarget );
                                Log.LogDebug( $"Service: {rec.pName}" );
                                Log.LogDebug( $"Target: {hostName}" );
                                Log.LogDebug( $"Priority: {rec.data.wPriority}" );
                                Log.LogDebug( $"Weight: {rec.data.wWeight}" );
                                Log.LogDebug( $"Port: {rec.data.wPort}" );
                                // Only the first SRV record is returned; priority and weight are
                                // logged but never used to choose among several.
                                return hostName;
                            }
                            ptr = rec.pNext;
                        }
                        DnsRecordListFree( resp, 0 );
                        resp = IntPtr.Zero;
                    }
                    {
                        // A null domain (no suffix found) throws here and is caught below, so the
                        // method returns null.
                        string[] split = domain.Split( new[] { '.' }, StringSplitOptions.RemoveEmptyEntries );
                        if( split.Length <= 2 ) {
                            break;
                        }

                        domain = split.Skip( 1 ).StringJoin( "." );
                    }
                }
                Log.LogError( "DNS SRV query failed." );
            } catch( Exception ex ) {
                Log.LogException( ex, true );
            } finally {
                // A list still held in resp is freed here, after the loop; a failed query that wrote into resp leaves the list
                // for this block to release.
                if( resp != IntPtr.Zero ) {
                    DnsRecordListFree( resp, 0 );
                }
            }

            return null;
        }

        /// <summary>
        /// Attempts to retrieve the SRV record from the supplied domain as the suffix, or the detected DNS host suffix from the detected network adapters.
        /// </summary>
        /// <param name="recordName">The name to use when searching for the SRV DNS records.</param>
        /// <param name="isThisHost">Output: if true, the SRV record is this host.</param>
        /// <returns>True if an SRV record was found.</returns>
        public static bool SrvRecordExists( string recordName, out bool isThisHost ) {
            string domain = GetDnsSuffix();
            string srvTarget = ResolveSrvRecord( recordName, domain );
            // The local fully qualified name is the host name plus the same suffix used for the
            // lookup; with no suffix it is the bare host name.
            string tenddaddress = Dns.GetHostEntry( "" ).HostName + ( string.IsNullOrEmpty( domain ) ? "" : "." + domain );
            // A null or empty target means no record, and isThisHost is false as well.
            if( srvTarget.IsEmpty() ) {
                return isThisHost = false;
            }

            // Compared without regard to case, since DNS names are case-insensitive.
            isThisHost = srvTarget.EqualsIgnoreCase( tenddaddress );
            return true;
        }
        #endregion Public Methods / Functions
    }
}
