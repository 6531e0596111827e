using System;
using System.Net;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.JsonRpc.Objects;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Registration queue item for device registration
    /// </summary>
    public class RegistrationQueueItem
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Agent type
        /// </summary>
        public Brimelio.Manager.Common.AgentType AgentType { get; set; }

        /// <summary>
        /// Host IP endpoint
        /// Compared consistently by IP and port
        /// </summary>
        public IPEndPoint Host { get; set; }

        /// <summary>
        /// System information from device
        /// </summary>
        public SysInfo SysInfo { get; set; }

        /// <summary>
        /// Access information containing agent version details
        /// </summary>
        public AccessInfo AccessInfo { get; set; }

        /// <summary>
        /// WebSocket connection information
        /// </summary>
        public WsInfo WsInfo { get; set; }

        /// <summary>
        /// Consistent deduplication key from Id, Type, and IP+Port
        /// </summary>
        /// <remarks>
        /// Normalizes IP addresses before comparison:
        /// - IPv4 addresses are mapped to IPv6 for consistent comparison
        /// - Allows detection of duplicate queue items regardless of IP format differences
        /// - Ensures an IP and its IPv6-mapped equivalent are treated as identical
        /// </remarks>
        internal string DedupeKey => MakeKey(Id, AgentType, Host);

        /// <summary>
        /// Create a consistent key for deduplication using Id, AgentType, and normalized IP+Port
        /// </summary>
        /// <param name="id">Device ID</param>
        /// <param name="type">Agent type</param>
        /// <param name="host">Host IP endpoint</param>
        /// <returns>Normalized deduplication key</returns>
        /// <remarks>
        /// IP Normalization:
        /// - IPv4 addresses are mapped to IPv6 format for consistent comparison
        /// - Allows the server to recognize duplicate queue items regardless of IP format
        /// - Uses colon (:) separator between IP and port for clarity
        /// </remarks>
        public static string MakeKey(string id, Brimelio.Manager.Common.AgentType type, IPEndPoint host)
        {
            // Map IPv4 (even if carried in an IPv4 family) to IPv6 for stable comparison
            string ip = host?.Address?.MapToIPv6()?.ToString() ?? string.Empty;
            // Example: an IPv4 endpoint a.b.c.d on port 80 becomes "::ffff:a.b.c.d:80", the same
            // text as its IPv4-mapped IPv6 form. AgentType is written as its number. A null host
            // gives an empty address and port 0.
            int port = host?.Port ?? 0;
            return $"{id ?? string.Empty}|{(int)type}|{ip}:{port}";
        }

        /// <summary>
        /// String representation for diagnostics
        /// </summary>
        public override string ToString()
        {
            return $"Id: {Id}, AgentType: {AgentType}, Host: {Host}";
        }
    }

    /// <summary>
    /// Equality comparer for RegistrationQueueItem using deduplication key
    /// </summary>
    /// <remarks>
    /// Compares queue items based on:
    /// - Device ID (exact match)
    /// - Agent Type (exact match)
    /// - IP Address + Port (normalized to IPv6 format)
    /// 
    /// This ensures that:
    /// - Same device registered from different IP formats (IPv4 vs IPv6) is detected as duplicate
    /// - RegistrationQueue operations (Distinct(), Contains(), Remove()) work correctly
    /// </remarks>
    public sealed class RegistrationQueueItemComparer : System.Collections.Generic.IEqualityComparer<RegistrationQueueItem>
    {
        /// <summary>
        /// Compare two queue items for equality
        /// </summary>
        /// <param name="x">First item</param>
        /// <param name="y">Second item</param>
        /// <returns>True if items are duplicates (same device, agent type, and IP)</returns>
        public bool Equals(RegistrationQueueItem x, RegistrationQueueItem y)
        {
            // Two nulls are equal through ReferenceEquals. A null never equals a non-null item.
            return ReferenceEquals(x, y) || (x != null && y != null && x.DedupeKey == y.DedupeKey);
        }

        /// <summary>
        /// Get hash code for efficient dictionary/set operations
        /// </summary>
        /// <param name="obj">Item to hash</param>
        /// <returns>Hash code based on deduplication key</returns>
        public int GetHashCode(RegistrationQueueItem obj)
        {
            if (obj == null) return 0;

            unchecked
            {
                // This hashes the same normalized parts DedupeKey is built from, so items with
                // equal keys always get equal hashes, as HashSet and Distinct require. Change both
                // together if the key changes.
                int h = 17;
                h = h * 31 + (obj.Id?.GetHashCode() ?? 0);
                h = h * 31 + (int)obj.AgentType;
                string ip = obj.Host?.Address?.MapToIPv6()?.ToString() ?? string.Empty;
                h = h * 31 + (ip?.GetHashCode() ?? 0);
                h = h * 31 + (obj.Host?.Port ?? 0);
                return h;
            }
        }
    }
}
