/*
 * Sends Wake-on-LAN magic packets over UDP. Each public Send overload parses or resolves a
 * destination and passes it to SendPacket. SendPacket builds the packet and sends it on the port
 * from settings, either to that destination or, when it is null, to the server's own subnet
 * broadcast. The result is true only when the whole packet was reported sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
    public class WakeOnLan
    {
        private static byte[] MAGIC_PACKET_HEADER = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        private static IPAddress GetSubneMask(IPAddress ip)
        {
            uint firstOctet = GetFirstOctet(ip);

            if (firstOctet >= 0 && firstOctet <= 127)
                return IPAddress.Parse("255.0.0.0");

            if (firstOctet >= 128 && firstOctet <= 191)
                return IPAddress.Parse("255.255.0.0");

            if (firstOctet >= 192 && firstOctet <= 223)
                return IPAddress.Parse("255.255.255.0");

            return IPAddress.Any;
        }

        /// <summary>
        /// Any exception while reading the bytes yields 0, which the caller then treats as the
        /// first range.
        /// </summary>
        private static uint GetFirstOctet(IPAddress ip)
        {
            try
            {
                return (uint)ip.GetAddressBytes()[0];
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// The standard magic packet is six 0xFF bytes followed by the MAC repeated 16 times, so a
        /// 6-byte MAC gives 6 + 96 = 102 bytes. On any exception an empty array is returned
        /// instead.
        /// </summary>
        private static byte[] BuildMagicPacket(PhysicalAddress mac)
        {
            ByteBuffer buffer = new ByteBuffer();
            byte[] address = null;

            try
            {
                buffer.AddBytes(MAGIC_PACKET_HEADER);

                address = mac.GetAddressBytes();
                
                for (int i = 0; i < 16; i++)
                {
                    buffer.AddBytes(address);
                }

                return buffer.ToArray(false);
            }
            catch { }

            return new byte[0];
        }

        private static bool SendPacket(PhysicalAddress mac, IPAddress destIP)
        {
            UdpClient wolClient = new UdpClient(AddressFamily.InterNetwork);
            IPAddress srvIP = MgrSettings.Instance.IpAddress;
            IPAddress subnetMask = MgrSettings.Instance.SubnetMask;
            IPAddress brdAddress = IPAddress.Broadcast;
            int wolPort = MgrSettings.Instance.WOLPort;
            byte[] packet = null;

            try
            {
                // Computed from the server's configured address and mask; it is used only when
                // destIP is null.
                brdAddress = IpRange.GetBroadcastAddress(srvIP, subnetMask);

                packet = BuildMagicPacket(mac);

                if (destIP != null)
                {
                    ServerLog.LogDebug("Sending MagicPacket for {0} to {1}...", mac, destIP);
                    // Success means Send reported the full packet length written.
                    return (packet.Length == wolClient.Send(packet, packet.Length, new IPEndPoint(destIP, wolPort)));
                }

                ServerLog.LogDebug("Sending MagicPacket for {0} to {1}...", mac, brdAddress);
                return (packet.Length == wolClient.Send(packet, packet.Length, new IPEndPoint(brdAddress, wolPort)));
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false rather than thrown.
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        public static bool Send(PhysicalAddress mac)
        {
            return SendPacket(mac, IPAddress.Broadcast);
        }

        public static bool Send(string macString)
        {
            // The text is upper-cased because PhysicalAddress.Parse accepts only upper-case hex
            // digits.
            return Send(PhysicalAddress.Parse(macString.ToUpper()));
        }

        public static bool Send(PhysicalAddress mac, IPAddress ip)
        {
            // The target is whatever DAOIPRange.RetrievBroadcastAddress returns for ip; a null
            // result falls back to the server-subnet broadcast in SendPacket.
            return SendPacket(mac, DAOIPRange.RetrievBroadcastAddress(ip));
        }

        public static bool Send(string macString, string ipString)
        {
            PhysicalAddress mac = PhysicalAddress.Parse(macString.ToUpper());
            IPAddress ip = IPAddress.Parse(ipString);

            return Send(mac, ip);
        }

        public static bool Send(PhysicalAddress mac, IPAddress ip, IPAddress mask)
        {
            return SendPacket(mac, IpRange.GetBroadcastAddress(ip, mask));
        }


        /// <summary>
        /// Parse failures throw here, before SendPacket's handler runs, so malformed strings raise
        /// an exception instead of returning false; the same holds for the two-string overload.
        /// </summary>
        public static bool Send(string macString, string ipString, string maskString)
        {
            PhysicalAddress mac = PhysicalAddress.Parse(macString.ToUpper());
            IPAddress ip = IPAddress.Parse(ipString);
            IPAddress mask = IPAddress.Parse(maskString);

            return Send(mac, ip, mask);
        }
    }
}
