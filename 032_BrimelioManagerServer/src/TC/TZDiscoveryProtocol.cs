using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Brimelio.Manager.Server.TC
{
	#region TZ Discovery Protocol

	public class TzDiscoveryProtocol
	{
		/// <summary>
		/// Read once when the type is initialised, so later changes to the setting are not picked
		/// up.
		/// </summary>
		public static int PORT = Settings.MgrSettings.Instance.BroadcastDiscoveryPort;
		public static int VERSION = 1;
	}

	public class TzDiscoveryPacket
	{
		/// <summary>
		/// Each value is sent as the single type byte at offset 5.
		/// </summary>
		public enum AgentType : byte
		{
			NONE = 0,
			XTC = 0x41,
			OBDEREN = 0x4C,
			RCV = 0x52,
			MGR = 0x4D,
			WTC = 0x57,
		};

		/// <summary>
		/// Names are sent as ASCII text, so each must be exactly OP_LENGTH (2) characters to keep
		/// the packet at 8 bytes.
		/// </summary>
		public enum OpType
		{
			Unknown = 0,
			DC,   // Client Request for MGR Discovery
			WS,
			OF,
			RR,   // Register request
			WU    // Wake-up request
		};

		// Header size.
		// Version - byte
		// Type - AgentType enum
		// OpCode - string
		public const int HEADER_LENGTH = 4;
		public const int OP_LENGTH = 2;
		/// <summary>
		/// Header 4 + version 1 + type 1 + opcode 2 = 8 bytes.
		/// </summary>
		public const int DEFAULT_LENGTH = 8;


		// Default values
		private int _version;
		private AgentType _type;
		private Toolkit.ByteBuffer _data = new Toolkit.ByteBuffer(DEFAULT_LENGTH);
		private Toolkit.ByteBuffer _header = new Toolkit.ByteBuffer(HEADER_LENGTH);
		private string _opCode = "";

		public static byte[] XTC_HEADER = Encoding.ASCII.GetBytes("XTCR");


		public TzDiscoveryPacket() { }

		/// <summary>
		/// Null or empty input gives an empty buffer. Parse then fails, the fields keep their
		/// defaults, and IsValid is false.
		/// </summary>
		public TzDiscoveryPacket(byte[] data, IPEndPoint originEndPoint = null)
		{
			if (data == null || data.Length < 1)
			{
				_data = new Toolkit.ByteBuffer(0);
			}
			else
			{
				_data = new Toolkit.ByteBuffer(data);
			}
			EndPoint = originEndPoint;
			Parse();
		}


		public TzDiscoveryPacket(AgentType type, string opCode)
		{
			// Builds the raw bytes and then parses them, so the fields match what Data will
			// re-encode.
			_data = new Toolkit.ByteBuffer(XTC_HEADER);
			_data.AddBytes(
			new object[]
			{
				(byte)TzDiscoveryProtocol.VERSION,
				(byte)type,
				(byte[])Encoding.ASCII.GetBytes(opCode),
			});
			Parse();
		}

		bool Encode()
		{
			try
			{
				_data = new Toolkit.ByteBuffer();
				// Version is cast to byte, so only its low 8 bits are sent.
				_data.AddBytes(new object[] { _header, (byte)_version, (byte)_type, Encoding.ASCII.GetBytes(_opCode), });
				return true;
			}
			catch { return false; }
		}

		bool Parse()
		{
			try
			{
				// Shorter input leaves the fields unchanged. Bytes past 8 are ignored here, but
				// IsValid rejects them.
				if (_data.Count < DEFAULT_LENGTH) return false;

				// This will give us the 1st 4 bytes of the default length.
				_header = new Toolkit.ByteBuffer(_data.GetRange(0, HEADER_LENGTH));
				_version = _data[4];
				_type = (AgentType)_data[5];
				_opCode = Encoding.ASCII.GetString(_data.ToArray(6, OP_LENGTH));
				return true;
			}
			catch { return false; }
		}

		public IPEndPoint EndPoint { get; set; }

		public byte[] Data
		{
			get
			{
				// The bytes are rebuilt from the fields on every read, so setter changes to
				// Version, Type and OpCode show up here.
				Encode();
				return _data.ToArray();
			}
			set
			{
				_data = new Toolkit.ByteBuffer(value);
				Parse();
			}
		}

		public int Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}

		public AgentType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public OpType OpCode
		{
			get
			{
				OpType convertedOpCode = OpType.Unknown;
				if (!Enum.TryParse(_opCode, out convertedOpCode))
				{
					convertedOpCode = OpType.Unknown;
				}
				return convertedOpCode;
			}
			set { _opCode = value.ToString(); }
		}

		public bool IsValid
		{
			get
			{
				if (_data.Count != DEFAULT_LENGTH) return false;

				return _header.Equals(XTC_HEADER);
			}

		}

		public bool IsRecognizedAgent()
		{
			switch (Type)
			{
				case AgentType.XTC:
				case AgentType.OBDEREN:
				case AgentType.RCV:
				case AgentType.WTC:
					return true;

				// MGR and NONE are not counted as agents.
				default:
					return false;
			}
		}

		public static TzDiscoveryPacket Parse(byte[] data)
		{
			return new TzDiscoveryPacket(data, null);
		}

	}
	#endregion

	public class TzDiscoveryClient
	{
		public TzDiscoveryClient() { }

		public static void SendDiscovery(string address, bool broadcast = false)
		{
			try
			{
				// Setup our data.
				TzDiscoveryPacket packet = new TzDiscoveryPacket(
					TzDiscoveryPacket.AgentType.MGR,
					TzDiscoveryPacket.OpType.DC.ToString());

				// A malformed address throws here and is only logged. The socket is IPv4 only.
				IPEndPoint dest = new IPEndPoint(IPAddress.Parse(address), TzDiscoveryProtocol.PORT);
				using (UdpClient IpClient = new UdpClient(AddressFamily.InterNetwork))
				{
					// Sending to a broadcast address fails unless this is set.
					IpClient.EnableBroadcast = broadcast;
					IpClient.Send(packet.Data, packet.Data.Length, dest);
				}
			}
			catch (Exception ex)
			{
				Logging.ServerLog.LogException(ex);
			}
		}

	}
}
