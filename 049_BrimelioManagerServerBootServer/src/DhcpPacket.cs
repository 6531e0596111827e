/*
 * Pairs a DHCP header with its option area for building replies and reading requests. GetBytes
 * writes the header bytes followed by the encoded options, and Parse splits received data at
 * DhcpHeader.Length, reading the header from the whole array and the options from the bytes that
 * follow.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
	public class DhcpPacket
	{
		private DhcpHeader _header = new DhcpHeader();
		private DhcpOptions _options = new DhcpOptions();

		public DhcpHeader Header
		{
			get{return _header;}
			set{_header = value;}
		}
		public DhcpOptions Options
		{
			get{return _options;}
			set{_options = value;}
		}

		public int Length
		{
			get
			{
				// Marshal.SizeOf gives the header's unmanaged layout size; the option part comes
				// from DhcpOptions.Length and is 0 when no top-level option was added.
				return System.Runtime.InteropServices.Marshal.SizeOf(_header) + _options.Length;
			}
		}

        #region Public Methods

		public void SetHeader(
			DHCP.OpType op, 
			IPAddress ciaddr, 
			IPAddress yiaddr, 
			IPAddress siaddr,
			UInt32 magic)
		{
			_header.op = op;
			_header.ciaddr = ciaddr;
			_header.yiaddr = yiaddr;
			_header.siaddr = siaddr;
			_header.magic = magic;
		}

		public void SetBootFileName(string filename)
		{
			_header.bootfile = filename;
		}

		public byte[] GetBytes()
		{
			ByteBuffer buffer = new ByteBuffer();
			buffer.AddBytes(_header.GetBytes());
			if (_options.Length > 0)
			{
				buffer.AddBytes(_options.GetBytes());
			}

			return buffer.ToArray();
		}

		public static DhcpPacket Parse(byte[] data)
		{
			return new DhcpPacket
			{
				Header = DhcpHeader.Parse(data),
				Options = DhcpOptions.Parse(ByteBuffer.GetByteArray(data, DhcpHeader.Length, false))
			};
		}
        #endregion
    }
}
