/*
 * Holds the fixed BOOTP/DHCP header: op, htype, hlen, hops, xid, secs, flags, four IPv4 addresses,
 * a 16-byte hardware address, a 64-byte server name, a 128-byte boot file and the 4-byte magic
 * cookie, 240 bytes in all. Parse walks a received packet through the SetBytes_ helpers in that
 * order, and each helper returns how many bytes it consumed so the running index reaches the next
 * field. GetBytes writes the fields back in the same order through ByteBuffer, and ShowHeader logs
 * them at debug level. Numeric fields are read with BitConverter, so they are in host byte order.
 */
using System;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.BootServer
{
    public class DhcpHeader
    {
        #region Private Variables

        private byte _op = 0;
        private byte _htype = 0;
        private byte _hlen = 0;
        private byte _hops = 0;
        private uint _xid = 0;
        private ushort _secs = 0;

        /// <summary>
        /// Must stay two bytes, just as _chaddr stays 16, _sname 64 and _bootfile 128, because
        /// Parse advances by these lengths and GetBytes writes these arrays as they are.
        /// </summary>
        private byte[] _flags = new byte[2];
        private IPAddress _ciaddr = IPAddress.Any;
        private IPAddress _yiaddr = IPAddress.Any;
        private IPAddress _siaddr = IPAddress.Any;
        private IPAddress _giaddr = IPAddress.Any;
        private byte[] _chaddr = new byte[16];

        private byte[] _sname = new byte[64];

        private byte[] _bootfile = new byte[128];

        /// <summary>
        /// This default is kept when the packet is too short for the magic field, because
        /// SetBytes_magic then returns 0 without assigning.
        /// </summary>
        private uint _magic = DHCP.DHCP_MAGIC;

        #endregion

        #region Deserialization Helpers

        /// <summary>
        /// Each SetBytes_ helper stores its field from data at index and returns the number of
        /// bytes consumed. When the read fails it returns 0 and leaves the field unchanged.
        /// </summary>
        public int SetBytes_op(byte[] data, int index)
        {
            try
            {
                _op = data[index];
                return sizeof(byte);
            }
            catch (IndexOutOfRangeException) { return 0; }
        }

        public DHCP.OpType op { get { return (DHCP.OpType)_op; } set { _op = (byte)value; } }

        public int SetBytes_htype(byte[] data, int index)
        {
            try
            {
                _htype = data[index];
                return sizeof(byte);
            }
            catch (IndexOutOfRangeException) { return 0; }
        }

        public byte htype { get { return _htype; } set { _htype = value; } }

        public int SetBytes_hlen(byte[] data, int index)
        {
            try
            {
                _hlen = data[index];
                return sizeof(byte);
            }
            catch (IndexOutOfRangeException) { return 0; }
        }

        public byte hlen { get { return _hlen; } set { _hlen = value; } }

        public int SetBytes_hops(byte[] data, int index)
        {
            try
            {
                _hops = data[index];
                return sizeof(byte);
            }
            catch (IndexOutOfRangeException) { return 0; }
        }

        public byte hops { get { return _hops; } set { _hops = value; } }

        public int SetBytes_xid(byte[] data, int index)
        {
            try
            {
                // BitConverter reads in host byte order, so on a little-endian machine the four
                // network-order xid bytes appear reversed in the stored value.
                _xid = BitConverter.ToUInt32(data, index);
                return sizeof(UInt32);
            }
            catch (Exception) { return 0; }
        }

        public UInt32 xid { get { return _xid; } set { _xid = value; } }

        public int SetBytes_secs(byte[] data, int index)
        {
            try
            {
                _secs = BitConverter.ToUInt16(data, index);
                return sizeof(UInt16);
            }
            catch (Exception) { return 0; }
        }

        public UInt16 secs { get { return _secs; } set { _secs = value; } }

        public int SetBytes_flags(byte[] data, int index)
        {
            try
            {
                Array.Copy(data, index, _flags, 0, _flags.Length);
                return _flags.Length;
            }
            catch (Exception) { return 0; }
        }

        public byte[] flags { get { return _flags; } set { _flags = value; } }

        public int SetBytes_ciaddr(byte[] data, int index)
        {
            try
            {
                // Reads four bytes at index, e.g. 0A 00 00 05 gives 10.0.0.5.
                _ciaddr = DHCP.BytesToIPAddress(data, index);
                return 4;
            }
            catch (Exception) { return 0; }
        }

        public IPAddress ciaddr { get { return _ciaddr; } set { _ciaddr = value; } }

        public int SetBytes_yiaddr(byte[] data, int index)
        {
            try
            {
                _yiaddr = DHCP.BytesToIPAddress(data, index);
                return 4;
            }
            catch (Exception) { return 0; }
        }

        public IPAddress yiaddr { get { return _yiaddr; } set { _yiaddr = value; } }

        public int SetBytes_siaddr(byte[] data, int index)
        {
            try
            {
                _siaddr = DHCP.BytesToIPAddress(data, index);
                return 4;
            }
            catch (Exception) { return 0; }
        }

        public IPAddress siaddr { get { return _siaddr; } set { _siaddr = value; } }

        public int SetBytes_giaddr(byte[] data, int index)
        {
            try
            {
                _giaddr = DHCP.BytesToIPAddress(data, index);
                return 4;
            }
            catch (Exception) { return 0; }
        }

        public IPAddress giaddr { get { return _giaddr; } set { _giaddr = value; } }

        public int SetBytes_chaddr(byte[] data, int index)
        {
            try
            {
                Array.Copy(data, index, _chaddr, 0, _chaddr.Length);
                return _chaddr.Length;
            }
            catch (Exception) { return 0; }
        }

        public PhysicalAddress chaddr
        {
            // Only the first six of the 16 bytes are read as the MAC, whatever hlen says. The
            // setter copies the address bytes to the start and leaves the remaining bytes as they
            // were.
            get { return DHCP.BytesToMACAddress(_chaddr, 0); }
            set { value.GetAddressBytes().CopyTo(_chaddr, 0); }
        }

        /// <summary>
        /// Unlike the numeric helpers, this one and SetBytes_bootfile have no try block, so a
        /// packet too short for the 64 or 128 bytes throws out to Parse.
        /// </summary>
        public int SetBytes_sname(byte[] data, int index)
        {
            Array.Copy(data, index, _sname, 0, _sname.Length);
            return _sname.Length;
        }

        public string sname
        {
            get { return new ByteBuffer(_sname).StringFromAsciiBytes(); }
            set
            {
                // The encoded value must fit in 64 bytes or Array.Copy throws. A shorter value
                // overwrites only its own length, so bytes from an earlier, longer name stay after
                // it.
                ByteBuffer bytes = new ByteBuffer(value);
                Array.Copy(bytes.ToArray(false), _sname, bytes.Count);
            }
        }

        public int SetBytes_bootfile(byte[] data, int index)
        {
            Array.Copy(data, index, _bootfile, 0, _bootfile.Length);
            return _bootfile.Length;
        }

        public string bootfile
        {
            get { return new ByteBuffer(_bootfile).StringFromAsciiBytes(); }
            set
            {
                // Same rule as sname, with a 128-byte limit.
                ByteBuffer bytes = new ByteBuffer(value);
                Array.Copy(bytes.ToArray(false), _bootfile, bytes.Count);
            }
        }

        public int SetBytes_magic(byte[] data, int index)
        {
            try
            {
                _magic = BitConverter.ToUInt32(data, index);
                return sizeof(UInt32);
            }
            catch (Exception) { return 0; }
        }

        public UInt32 magic { get { return _magic; } set { _magic = value; } }

        #endregion

        /// <summary>
        /// Fields are appended in the order Parse reads them. op goes out as its raw byte and the
        /// rest through their properties, with chaddr, sname and bootfile written as their full
        /// fixed arrays.
        /// </summary>
        public byte[] GetBytes()
        {
            ByteBuffer bb = new ByteBuffer();
            bb.AddBytes(new object[] {
                _op, htype, hlen, hops, xid, secs, flags,
                ciaddr.GetAddressBytes(), yiaddr.GetAddressBytes(), siaddr.GetAddressBytes(), giaddr.GetAddressBytes(),
                _chaddr, _sname, _bootfile, magic });

            return bb.ToArray(false);
        }

        public void ShowHeader()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("\n     op: {0}", op);
            sb.AppendFormat("\n     htype: {0}", htype.ToString("D3"));
            sb.AppendFormat("\n     hlen: {0}", hlen.ToString("D3"));
            sb.AppendFormat("\n     hops: {0}", hops.ToString("D3"));
            // D3 pads to at least three digits; larger values print in full.
            sb.AppendFormat("\n     xid: {0}", xid.ToString("D3"));
            sb.AppendFormat("\n     secs: {0}", secs);
            sb.AppendFormat("\n     flags: {0}", BitConverter.ToString(flags));
            sb.AppendFormat("\n     ciaddr: {0}", ciaddr);
            sb.AppendFormat("\n     yiaddr: {0}", yiaddr);
            sb.AppendFormat("\n     siaddr: {0}", siaddr);
            sb.AppendFormat("\n     giaddr: {0}", giaddr);
            sb.AppendFormat("\n     chaddr: {0}", chaddr);
            sb.AppendFormat("\n     sname: {0}", sname);
            sb.AppendFormat("\n     bootfile: {0}", bootfile);
            sb.AppendFormat("\n     magic: 0x{0}", magic.ToString("X8"));

            BootServerLog.LogDebug(sb.ToString());
        }

        #region Static

        /// <summary>
        /// Made up of 236 bytes of fields followed by the 4-byte magic cookie.
        /// </summary>
        public static int Length { get { return 240; } }

        /// <summary>
        /// Returns null for null data and for any packet shorter than 236 bytes, because the sname
        /// or bootfile copy then throws into the catch below. A packet of 236 to 239 bytes parses
        /// with the default magic.
        /// </summary>
        public static DhcpHeader Parse(byte[] data)
        {
            DhcpHeader header = new DhcpHeader();
            int index = 0;

            try
            {
                index += header.SetBytes_op(data, index);
                index += header.SetBytes_htype(data, index);
                index += header.SetBytes_hlen(data, index);
                index += header.SetBytes_hops(data, index);
                index += header.SetBytes_xid(data, index);
                index += header.SetBytes_secs(data, index);
                index += header.SetBytes_flags(data, index);
                index += header.SetBytes_ciaddr(data, index);
                index += header.SetBytes_yiaddr(data, index);
                index += header.SetBytes_siaddr(data, index);
                index += header.SetBytes_giaddr(data, index);
                index += header.SetBytes_chaddr(data, index);
                index += header.SetBytes_sname(data, index);
                index += header.SetBytes_bootfile(data, index);
                // Its return value is not added to index, since magic is the last field.
                header.SetBytes_magic(data, index);

                return header;
            }
            catch { }
            return null;
        }

        #endregion
    }
}
