/*
 * Builds and reads TFTP packets as byte arrays, and probes the path to a client for the largest
 * block size that gets through. The build methods fill a ByteBuffer with a two-byte opcode in
 * network byte order. Then come fields such as NUL-terminated ASCII strings, block numbers or
 * error codes, and optional blksize, timeout and tsize name/value pairs. The read methods decode
 * the same layout from received packets, and ProcessError combines them with logging. The nested
 * enums hold the wire values, and TRANSFER_MODES and ERROR_MESSAGES are indexed by those values,
 * so their order must match the enums.
 */
namespace Brimelio.Manager.Server.BootServer
{
    using System;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Text;
    using Brimelio.Manager.Logging;
    using Brimelio.Manager.Settings;
    using Brimelio.Manager.Toolkit;

    public static class TFTP
    {
        /// <summary>
        /// Lays out a read or write request as opcode, file name, NUL, mode name, NUL, then each
        /// option whose value is above -1 as name, NUL, decimal value, NUL; -1 leaves an option
        /// out. For example ReadRequest, "boot.img", Octet, blockSize 1468, timeout -1, tsize 0
        /// gives opcode 1, "boot.img" NUL, "octet" NUL, "blksize" NUL "1468" NUL, "tsize" NUL "0"
        /// NUL.
        /// </summary>
        public static byte[] BuildRequestPacket(OpCode opCode, string fileName, TransferMode mode, int blockSize, int timeout, long tsize)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddBytes(IPAddress.HostToNetworkOrder((short) opCode));
            buffer.AddAsciiBytes(fileName);
            buffer.Add(0);
            // Indexes TRANSFER_MODES by the enum value, so Octet gives "octet", NetAscii gives
            // "netascii" and Mail gives "mail".
            buffer.AddAsciiBytes(TRANSFER_MODES[(ushort) mode]);
            buffer.Add(0);
            if (blockSize > -1)
            {
                buffer.AddAsciiBytes("blksize");
                buffer.Add(0);
                buffer.AddAsciiBytes(blockSize.ToString());
                buffer.Add(0);
            }
            if (timeout > -1)
            {
                buffer.AddAsciiBytes("timeout");
                buffer.Add(0);
                buffer.AddAsciiBytes(timeout.ToString());
                buffer.Add(0);
            }
            if (tsize > -1L)
            {
                buffer.AddAsciiBytes("tsize");
                buffer.Add(0);
                buffer.AddAsciiBytes(tsize.ToString());
                buffer.Add(0);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// Same layout as the overload above, but each option is written when its Use flag is set,
        /// whatever its value, so a zero tsize is still sent.
        /// </summary>
        public static byte[] BuildRequestPacket(OpCode opCode, string fileName, TransferMode mode, TftpOptions options)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddBytes(IPAddress.HostToNetworkOrder((short) opCode));
            buffer.AddAsciiBytes(fileName);
            buffer.Add(0);
            buffer.AddAsciiBytes(TRANSFER_MODES[(ushort) mode]);
            buffer.Add(0);
            if (options.UseBlockSize)
            {
                buffer.AddAsciiBytes("blksize");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.BlockSize.ToString());
                buffer.Add(0);
            }
            if (options.UseTimeout)
            {
                buffer.AddAsciiBytes("timeout");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.Timeout.ToString());
                buffer.Add(0);
            }
            if (options.UseTSize)
            {
                buffer.AddAsciiBytes("tsize");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.TSize.ToString());
                buffer.Add(0);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// Copies existingPacket unchanged and adds the options after it, where -1 again means
        /// absent, so the packet passed in should already end with its NUL terminator.
        /// </summary>
        public static byte[] AppendOptions(byte[] existingPacket, int blockSize, int timeout, long tsize)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(existingPacket);
            if (blockSize > -1)
            {
                buffer.AddAsciiBytes("blksize");
                buffer.Add(0);
                buffer.AddAsciiBytes(blockSize.ToString());
                buffer.Add(0);
            }
            if (timeout > -1)
            {
                buffer.AddAsciiBytes("timeout");
                buffer.Add(0);
                buffer.AddAsciiBytes(timeout.ToString());
                buffer.Add(0);
            }
            if (tsize > -1L)
            {
                buffer.AddAsciiBytes("tsize");
                buffer.Add(0);
                buffer.AddAsciiBytes(tsize.ToString());
                buffer.Add(0);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// A DATA packet is opcode 3, a two-byte block number and the payload. Null or empty data
        /// yields a four-byte packet, which a TFTP receiver reads as a short final block that ends
        /// the transfer.
        /// </summary>
        public static byte[] BuildDataPacket(int blockId, byte[] data)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) 3)));
            // The cast keeps the low 16 bits, so block numbers wrap: 65536 is sent as 0 and 65537
            // as 1.
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) blockId)));
            if ((data != null) && (data.Length != 0))
            {
                buffer.AddRange(data);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// An ACK is exactly four bytes: opcode 4 and the acknowledged block number, wrapped to 16
        /// bits as in BuildDataPacket.
        /// </summary>
        public static byte[] BuildAckPacket(int blockId)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) 4)));
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) blockId)));
            return buffer.ToArray(false);
        }

        /// <summary>
        /// An ERROR packet is opcode 5, the two-byte code and a NUL-terminated message. When msg is
        /// empty, the standard text for the code comes from ERROR_MESSAGES, so FileNotFound gives
        /// "File not found.".
        /// </summary>
        public static byte[] BuildErrorPacket(ErrorCode errorCode, string msg)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) 5)));
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) errorCode)));
            if (msg.IsEmpty())
            {
                buffer.AddAsciiBytes(ERROR_MESSAGES[(int) errorCode]);
            }
            else
            {
                buffer.AddAsciiBytes(msg);
            }
            buffer.Add(0);
            return buffer.ToArray(false);
        }

        public static byte[] BuildErrorPacket(ErrorCode errorCode)
        {
            return BuildErrorPacket(errorCode, null);
        }

        /// <summary>
        /// An OACK carries opcode 6 and the option pairs with no block number. Options passed as -1
        /// are left out, so only the options given a value are echoed.
        /// </summary>
        public static byte[] BuildOptionAckPacket(int blockSize, int timeout, long tsize)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) 6)));
            if (blockSize > -1)
            {
                buffer.AddAsciiBytes("blksize");
                buffer.Add(0);
                buffer.AddAsciiBytes(blockSize.ToString());
                buffer.Add(0);
            }
            if (timeout > -1)
            {
                buffer.AddAsciiBytes("timeout");
                buffer.Add(0);
                buffer.AddAsciiBytes(timeout.ToString());
                buffer.Add(0);
            }
            if (tsize > -1L)
            {
                buffer.AddAsciiBytes("tsize");
                buffer.Add(0);
                buffer.AddAsciiBytes(tsize.ToString());
                buffer.Add(0);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// Writes each option whose Use flag is set; with no flags set, the packet is just the two
        /// opcode bytes.
        /// </summary>
        public static byte[] BuildOptionAckPacket(TftpOptions options)
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.AddRange(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short) 6)));
            if (options.UseBlockSize)
            {
                buffer.AddAsciiBytes("blksize");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.BlockSize.ToString());
                buffer.Add(0);
            }
            if (options.UseTimeout)
            {
                buffer.AddAsciiBytes("timeout");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.Timeout.ToString());
                buffer.Add(0);
            }
            if (options.UseTSize)
            {
                buffer.AddAsciiBytes("tsize");
                buffer.Add(0);
                buffer.AddAsciiBytes(options.TSize.ToString());
                buffer.Add(0);
            }
            return buffer.ToArray(false);
        }

        /// <summary>
        /// Reads the first two bytes as a big-endian value; the packet must hold at least two bytes
        /// or BitConverter throws.
        /// </summary>
        public static OpCode ReadOpCode(byte[] packet)
        {
            return (OpCode) ((ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(packet, 0)));
        }

        public static int ReadBlockId(byte[] packet)
        {
            // The ushort cast keeps block numbers above 32767 positive, so bytes FF FF read as
            // 65535, not -1.
            return (ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(packet, 2));
        }

        public static ErrorCode ReadErrorCode(byte[] packet)
        {
            // A non-error packet reports Undefined, which is also the value of wire code 0, so
            // callers cannot tell the two apart from the result alone.
            ErrorCode undefined = ErrorCode.Undefined;
            if (ReadOpCode(packet) == OpCode.Error)
            {
                undefined = (ErrorCode) ((ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(packet, 2)));
            }
            return undefined;
        }

        /// <summary>
        /// Returns the code and sets errorMessage to the text from offset 4 up to, but not
        /// including, the last byte, which is taken as the NUL terminator. A non-error packet gives
        /// Undefined and an empty message.
        /// </summary>
        public static ErrorCode ReadErrorMessage(byte[] packet, out string errorMessage)
        {
            ErrorCode undefined = ErrorCode.Undefined;
            errorMessage = "";
            if (ReadOpCode(packet) == OpCode.Error)
            {
                undefined = (ErrorCode) ((ushort) IPAddress.NetworkToHostOrder(BitConverter.ToInt16(packet, 2)));
                if (packet.Length > 4)
                {
                    // Example: a 9-byte packet holding the header, "Disk" and a NUL reads 9 - 5 =
                    // 4 characters from offset 4.
                    errorMessage = Encoding.ASCII.GetString(packet, 4, packet.Length - 5);
                }
                else
                {
                    // With no message bytes, the standard text for the code is used, or the
                    // "not defined" text for a code that has none.
                    errorMessage = ((int) undefined < ERROR_MESSAGES.Length) ? ERROR_MESSAGES[(int) undefined] : ERROR_MESSAGES[0];
                }
            }
            return undefined;
        }

        /// <summary>
        /// Decodes an error packet and logs it. A message of "TFTP Aborted" in any letter case is
        /// logged as a warning; anything else is logged as an error with the numeric code, the
        /// message and the client endpoint. Returns the code, or Undefined for a non-error packet.
        /// </summary>
        public static ErrorCode ProcessError(byte[] packet, IPEndPoint remoteEP)
        {
            ErrorCode undefined = ErrorCode.Undefined;
            if (ReadOpCode(packet) == OpCode.Error)
            {
                string errorMessage = "";
                undefined = ReadErrorMessage(packet, out errorMessage);
                if (errorMessage.Equals("TFTP Aborted", StringComparison.OrdinalIgnoreCase))
                {
                    BootServerLog.LogWarning("RemoteEndpoint: {0} - TFTP transfer aborted.", new object[] { remoteEP });
                }
                else
                {
                    BootServerLog.LogError("Error: {0} ({1}) Client: {2}", new object[] { (int) undefined, errorMessage, remoteEP });
                }
            }
            return undefined;
        }

        /// <summary>
        /// Finds the largest block size that reaches ip by sending pings with Don't Fragment set
        /// and shrinking the payload on PacketTooBig. Falls back to DEFAULT_BLOCK_SIZE on a null
        /// address, any other ping status or an exception.
        /// </summary>
        public static int GetMaxBlockSize(IPAddress ip, int initialSize)
        {
            int icmpPacketSize = MAX_BLOCK_SIZE;
            int icmpDiscoveryTimeout;
            PingOptions options = new PingOptions();
            Ping pinger = new Ping();
            PingReply reply = null;
            try
            {
                if (ip == null)
                {
                    BootServerLog.LogError("Invalid IP address or none specified.", new object[0]);
                }
                else
                {
                    // The per-ping timeout, in milliseconds, comes from the manager settings.
                    icmpDiscoveryTimeout = MgrSettings.Instance.ICMPDiscoveryTimeout;
                    options.DontFragment = true;
                    // An initialSize above 512 seeds the search; 512 or less, or exactly
                    // MAX_BLOCK_SIZE, starts at MAX_BLOCK_SIZE.
                    if ((initialSize > DEFAULT_BLOCK_SIZE) && (initialSize != MAX_BLOCK_SIZE))
                    {
                        icmpPacketSize = initialSize;
                    }
                    else
                    {
                        icmpPacketSize = MAX_BLOCK_SIZE;
                    }
                    // Each ping carries icmpPacketSize + 4 bytes of payload, so a start of 1468
                    // sends 1472 bytes.
                    while ((reply = pinger.Send(ip, icmpDiscoveryTimeout, new byte[icmpPacketSize + 4], options)) != null)
                    {
                        BootServerLog.LogDebug("Ping '{0}' Status: {1}", new object[] { ip, reply.Status });
                        // Success returns the size just tried, but never less than 512: starting
                        // from 1468, a success at 508 returns 512.
                        if (reply.Status == IPStatus.Success)
                        {
                            if (icmpPacketSize > DEFAULT_BLOCK_SIZE)
                            {
                                return icmpPacketSize;
                            }
                            return DEFAULT_BLOCK_SIZE;
                        }
                        // Only PacketTooBig keeps the search going; any other status, such as a
                        // timeout, ends the loop and yields the default.
                        if (reply.Status != IPStatus.PacketTooBig)
                        {
                            break;
                        }
                        // Steps down 8 bytes per try, 1468, 1460, 1452 and so on, until a ping
                        // succeeds.
                        icmpPacketSize -= 8;
                    }
                    BootServerLog.LogDebug("Ping '{0}' Status: No response", new object[] { ip });
                }
            }
            catch (PingException exception)
            {
                // PingException carries the underlying cause as its inner exception, and that is
                // what gets logged.
                BootServerLog.LogException(exception.InnerException, false);
            }
            catch (Exception exception)
            {
                BootServerLog.LogException(exception, false);
            }
            return DEFAULT_BLOCK_SIZE;
        }

        public const byte ZERO_BYTE = 0;
        /// <summary>
        /// 69 is the standard TFTP port, and DEFAULT_BLOCK_SIZE below is the standard 512-byte
        /// block.
        /// </summary>
        public const int DEFAULT_PORT = 0x45;
        public const int MINIMUM_MTU = 0x22e;
        public const int ETHERNET_MTU = 0x5dc;
        public const int DEFAULT_BLOCK_SIZE = 0x200;
        public const int DATA_PACKET_OVERHEAD = 0x20;
        /// <summary>
        /// 1468 equals ETHERNET_MTU minus DATA_PACKET_OVERHEAD: 1500 - 32.
        /// </summary>
        public const int MAX_BLOCK_SIZE = 0x5bc;
        /// <summary>
        /// Order must follow TransferMode, since entries are read by enum value.
        /// </summary>
        private static string[] TRANSFER_MODES = new string[] { "octet", "netascii", "mail" };
        /// <summary>
        /// One entry per ErrorCode value, 0 through 8, in the same order; BuildErrorPacket and
        /// ReadErrorMessage look up the text by code.
        /// </summary>
        private static string[] ERROR_MESSAGES = new string[] { "Not defined, see error message (if any).", "File not found.", "Access violation.", "Disk full or allocation exceeded.", "Illegal TFTP operation.", "Unknown transfer ID.", "File already exists.", "No such user.", "Transfer terminated due to option negotiation." };

        /// <summary>
        /// Wire values of the TFTP error codes; TransferTerminated (8) is the code for a failed
        /// option negotiation.
        /// </summary>
        public enum ErrorCode : ushort
        {
            Undefined = 0,
            FileNotFound = 1,
            AccessViolation = 2,
            DiskFull = 3,
            IllegalOperation = 4,
            UnknownTransferID = 5,
            FileAlreadyExists = 6,
            NoSuchUser = 7,
            TransferTerminated = 8
        }

        /// <summary>
        /// Wire opcodes. None (0) is not a TFTP opcode; it is what ReadOpCode yields for a packet
        /// that starts with two zero bytes.
        /// </summary>
        public enum OpCode : ushort
        {
            None = 0,
            ReadRequest = 1,
            WriteRequest = 2,
            Data = 3,
            Ack = 4,
            Error = 5,
            OptionsAck = 6
        }

        /// <summary>
        /// Positions in TRANSFER_MODES; TftpRequest.Parse matches the mode text to these names,
        /// ignoring case.
        /// </summary>
        public enum TransferMode : ushort
        {
            Octet = 0,
            NetAscii = 1,
            Mail = 2
        }
    }
}
