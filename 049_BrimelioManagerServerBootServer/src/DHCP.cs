/*
 * Holds the BOOTP/DHCP port numbers, magic values and message codes used by the boot server. It
 * also provides helpers that turn raw bytes into IPAddress and PhysicalAddress values and that
 * copy structures to and from bytes through a temporary unmanaged buffer.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
    public static class DHCP
    {
        public const int BOOTPS_PORT = 67;
        public const int BOOTPC_PORT = 68;
        public const int PROXY_DHCP_PORT = 4011;

        public const uint DHCP_MAGIC = 0x63538263;
        public const uint RELAY_MAGIC = 0x105A6947;
        public const uint UBOOT_MAGIC = 0x10554254;

        public enum MessageType : byte
        {
            NONE = 0,
            DHCPDISCOVER = 1,
            DHCPOFFER = 2,
            DHCPREQUEST = 3,
            DHCPDECLINE = 4,
            DHCPACK = 5,
            DHCPNAK = 6,
            DHCPRELEASE = 7,
            DHCPINFORM = 8,
        }

        public enum OpType : byte
        {
            BOOTREQUEST = 1,
            BOOTREPLY = 2,
        }

        #region Structure Conversion

        /// <summary>
        /// Joins up to four bytes starting at index into dotted text and parses it, e.g.
        /// {192,168,1,10} gives 192.168.1.10.
        /// </summary>
        public static IPAddress BytesToIPAddress(byte[] data, int index)
        {
            string addr = string.Empty;
            for (int i = 0; i < data.Length && i < 4; i++)
            {
                if (i > 0) addr += ".";
                addr += data[index + i];
            }
            return IPAddress.Parse(addr);
        }

        public static IPAddress BytesToIPAddress(byte[] data)
        {
            return BytesToIPAddress(data, 0);
        }

        public static IPAddress GetBroadcastAddress(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            bytes[3] = 0xFF;
            return BytesToIPAddress(bytes, 0);
        }

        /// <summary>
        /// Reads exactly six bytes from index as uppercase hex, e.g. 00 1A 2B 3C 4D 5E becomes
        /// 001A2B3C4D5E. Fewer than six bytes after index throws IndexOutOfRangeException.
        /// </summary>
        public static PhysicalAddress BytesToMACAddress(byte[] data, int index)
        {
            string addr = string.Empty;
            for (int i = 0; i < 6; i++)
            {
                addr += data[index + i].ToString("X2");
            }

            return PhysicalAddress.Parse(addr);
        }

        /// <summary>
        /// Copies the first Marshal.SizeOf(T) bytes of data into unmanaged memory and marshals them
        /// into T, so data must be at least that long.
        /// </summary>
        public static T BytesToStructure<T>(byte[] data) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(data, 0, buffer, size);
            T structure = (T)Marshal.PtrToStructure(buffer, typeof(T));
            Marshal.FreeHGlobal(buffer);
            return structure;
        }

        public static byte[] StructureToBytes<T>(T structure) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] data = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structure, buffer, true);
            Marshal.Copy(buffer, data, 0, size);
            Marshal.FreeHGlobal(buffer);
            return data;
        }

        /// <summary>
        /// The argument's value is never read; only its type decides the size.
        /// </summary>
        public static int SizeOfStructure<T>(T structure) where T : struct
        {
            return Marshal.SizeOf(typeof(T));
        }

        #endregion
    }
}
