/*
 * Represents a control command sent as a UDP datagram: one type byte followed by the raw bytes of
 * a MAC address. GetBytes writes that layout, and Parse reads it back by taking byte 0 as the type
 * and, when more bytes follow, six bytes from index 1 as the address. The address starts as
 * PhysicalAddress.None, so a command built without one serializes to the type byte alone.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
    public class BootServerCmd
    {
        public enum Type : byte
        {
            STOP = 0,
            ADD_MAC = 1,
            RM_MAC = 2,
            CLR_FILTER = 3,
            WOL = 4,
        }

        private byte _type;
        public Type type
        {
            get { return (Type)_type; }
            set { _type = (byte)value; }
        }

        private PhysicalAddress _address = PhysicalAddress.None;
        public PhysicalAddress Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public string AddressString
        {
            get { return _address.ToString(); }
            set
            {
                // A string that PhysicalAddress.Parse rejects resets the address to None instead
                // of throwing.
                try { _address = PhysicalAddress.Parse(value); }
                catch { _address = PhysicalAddress.None; }
            }
        }

        /// <summary>
        /// Rebuilds the byte array on every read, so the value is 1 plus the address byte count,
        /// e.g. 7 for a six-byte MAC.
        /// </summary>
        public int Length { get { return GetBytes().Length; } }

        public BootServerCmd(Type type)
        {
            this.type = type;
        }

        public BootServerCmd(Type type, PhysicalAddress address)
            : this(type)
        {
            this.type = type;
            Address = address;
        }

        public byte[] GetBytes()
        {
            ByteBuffer bb = new ByteBuffer();
            bb.AddBytes(_type);
            bb.AddBytes(_address.GetAddressBytes());

            return bb.ToArray(false);
        }

        /// <summary>
        /// Returns null for an empty array. A longer array must hold at least seven bytes, because
        /// the address read always takes six bytes starting at index 1.
        /// </summary>
        public static BootServerCmd Parse(byte[] data)
        {
            BootServerCmd cmd = null;
            if (data.Length >= 1)
            {
                cmd = new BootServerCmd((Type)data[0]);
                if (data.Length > 1)
                {
                    cmd.Address = DHCP.BytesToMACAddress(data, 1);
                }
            }
            return cmd;
        }
    }
}
