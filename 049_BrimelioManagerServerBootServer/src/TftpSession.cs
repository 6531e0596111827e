/*
 * Runs one TFTP transfer per session over its own UDP socket, either answering a client's read or
 * write request as the server or acting as a client that pushes a file to, or pulls a file from, a
 * remote server. ProcessServerRequest parses an incoming request and records it in a process-wide
 * table keyed by client address, so a request equal to the one already running for that address is
 * dropped. It then hands the request to a thread-pool worker, ServerSendFile or ServerReceiveFile,
 * which runs the lock-step exchange of data blocks and acknowledgements with growing timeouts and
 * a bounded number of resends. Timeouts, retry count, MTU, fragmentation and overwrite policy come
 * from the static Server, with fixed defaults when it is unset. Both server workers close the file
 * and clear the table entry in a finally block, so the same client can start a new transfer; the
 * socket is released through Dispose or the finalizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;

using Timer = System.Threading.Timer;

using Brimelio.Manager;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
    /// <summary>
    /// Each instance owns one UdpClient, created in the constructor and closed by Dispose. Equality
    /// looks at the remote address and the last request, and the transfer methods keep their
    /// progress in the TftpRequest passed to them rather than in the session.
    /// </summary>
    public class TftpSession : ICloneable, IDisposable, IEquatable<TftpSession>
    {
        #region Static Variables

        /// <summary>
        /// Shared by all sessions and thread-pool workers, and keyed by client IP address only, so
        /// there is at most one entry per address whatever the source port. Every read or write of
        /// it happens inside lock (_activeRequests).
        /// </summary>
        private static Dictionary<IPAddress, TftpRequest> _activeRequests = new Dictionary<IPAddress, TftpRequest>();
        /// <summary>
        /// Every static setting property below reads through this field. While it is null, the
        /// access throws, the empty catch swallows the exception and the property returns its
        /// built-in default.
        /// </summary>
        private static TftpServer _server = null;

        #endregion       // Static Variables

        #region Public Constants

        /// <summary>
        /// Measured in milliseconds, so 60000 is one minute.
        /// </summary>
        public const int CONNECTION_IDLE_TIMEOUT = 60000;           // One Minute

        /// <summary>
        /// Applied in bytes to both the receive and the send buffer of each session socket.
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 16384;

        #endregion      // Public Constants

        #region Public Types

        /// <summary>
        /// Receives a whole-number percentage that ClientWriteFile and ClientReadFile work out from
        /// block numbers, block length and TSize.
        /// </summary>
        public delegate void ProgressUpdateDelegate(int percent);

        #endregion      // Public Types

        #region Public Properties

        /// <summary>
        /// Set only inside ServerSendFile when options are in use, as MTU minus
        /// TFTP.DATA_PACKET_OVERHEAD. Otherwise it keeps its default of 0.
        /// </summary>
        public int MaxBlockSize { get; private set; }
        /// <summary>
        /// Gets or sets the currently defined TFTP Server
        /// </summary>
        public static TftpServer Server
        {
            get { return _server; }
            set { _server = value; }
        }

        /// <summary>
        /// Falls back to IPAddress.Any when no server is set or the server's property throws.
        /// </summary>
        public static IPAddress HostAddress
        {
            get {
                try
                {
                    return (_server.HostIPAddress);
                }
                catch { }
                return IPAddress.Any;
            }
        }
        /// <summary>
        /// Falls back to TFTP.ETHERNET_MTU when no server is set. ServerSendFile uses this value to
        /// cap the block size it agrees to.
        /// </summary>
        public static int MTU
        {
            get {
                try { return (_server.MTU) ; }
                catch { }
                return TFTP.ETHERNET_MTU;
            }
        }
        /// <summary>
        /// Read once, in the constructor, to set the socket's DontFragment flag. Changing it later
        /// does not affect sockets that already exist.
        /// </summary>
        public static bool DontFragment
        {
            get
            {
                try { return (_server.DontFragment) ; }
                catch { }
                return true;
            }
        }
        /// <summary>
        /// Base receive timeout in milliseconds. Each retry multiplies it by the attempt number:
        /// with the default 3000, attempt 2 waits 6000 ms and attempt 3 waits 9000 ms.
        /// </summary>
        public static int ResponseTimeout
        {
            get
            {
                try { return (_server.ResponseTimeout) ; }
                catch { }
                return 3000;
            }
        }
        /// <summary>
        /// The loops compare against this value in different ways. With the default of 6, loops
        /// written as attempt &lt; MaxRetries send at most 5 times, while loops written as attempt
        /// &lt;= MaxRetries send up to 6 times.
        /// </summary>
        public static int MaxRetries
        {
            get
            {
                try { return (_server.MaxRetries) ; }
                catch { }
                return 6;
            }
        }
        /// <summary>
        /// Decides whether an existing local file may be replaced, both when a client writes to
        /// this server (ServerReceiveFile) and when this session reads from a remote server
        /// (ClientReadFile).
        /// </summary>
        public static bool AllowOverwrite
        {
            get
            {
                try { return (_server.AllowOverwrite) ; }
                catch { }
                return false;
            }
        }

        public IPAddress RemoteAddress
        {
            get { return (remoteAddress); }
        }

        /// <summary>
        /// The setter stores value.Clone(), so later changes to the caller's object do not go
        /// through this reference. A null value makes the Clone call throw.
        /// </summary>
        public TftpRequest LastRequest
        {
            get { return (lastRequest); }
            set { lastRequest = (TftpRequest) value.Clone(); }
        }
        /// <summary>
        /// Each Receive helper assigns this in its finally block, so it holds the packet most
        /// recently read. When a receive times out, it holds whatever array the caller passed in by
        /// reference.
        /// </summary>
        public byte[] LastPacketReceived
        {
            get { return (lastReceived); }
        }

        public TFTP.ErrorCode LastError
        {
            get { return (lastError); }
        }
        public string LastErrorMessage
        {
            get { return (lastErrorMsg); }
        }

        #endregion      // Public Properties

        #region Member Variables

        /// <summary>
        /// Created without a local port. UdpClient binds it to an ephemeral port on the first Send,
        /// so each transfer talks to the client from its own port.
        /// </summary>
        private UdpClient socket;
        private IPAddress remoteAddress;

        private TftpRequest lastRequest;
        private byte[] lastReceived;
        private TFTP.ErrorCode lastError;
        private string lastErrorMsg = "";

        #endregion      // Member Variables

        #region Public Constructors

        /// <summary>
        /// Builds an IPv4 socket, applies DontFragment from the current settings and sizes both
        /// buffers to DEFAULT_BUFFER_SIZE. remoteAddress stays null unless the other constructor is
        /// used.
        /// </summary>
        public TftpSession()
        {
            socket = new UdpClient(AddressFamily.InterNetwork);

            socket.DontFragment = DontFragment;
            socket.Client.ReceiveBufferSize = DEFAULT_BUFFER_SIZE;
            socket.Client.SendBufferSize = DEFAULT_BUFFER_SIZE;
        }

        /// <summary>
        /// The address stored here is what the instance RemoveRequest uses to clear this client's
        /// entry in _activeRequests when a server transfer ends.
        /// </summary>
        public TftpSession(IPAddress clientAddress) : this()
        {
            remoteAddress = clientAddress;
        }

        #endregion      // Public Constructors

        #region Public Static Methods

        /// <summary>
        /// Returns the number of bytes sent. When a SocketException is caught and logged it returns
        /// 0; other exceptions reach the caller. The transfer loops ignore the result, so a failed
        /// send simply shows up as a receive timeout followed by a resend.
        /// </summary>
        public static int SendPacket(byte[] packet, UdpClient socket, IPEndPoint remoteEP)
        {
            try
            {
                return (socket.Send(packet, packet.Length, remoteEP));
            }
            catch (SocketException sex)
            {
                BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1}, Packet Length: {2})",
                    (int)sex.SocketErrorCode, remoteEP, packet.Length);
            }
            return (0);
        }
        #endregion      // Public Static Methods

        #region Public Methods

        /// <summary>
        /// Block numbers start at 1, so the read starts at (blockId - 1) * blockSize; for example
        /// block 3 at size 512 starts at byte 1024. An empty array comes back when the stream is
        /// null, cannot read or seek, the offset is at or past the end, or the read throws. That
        /// empty array becomes a zero-length data packet.
        /// </summary>
        private byte[] ReadFileBlock(Stream stream, int blockSize, int blockId)
        {
            int offset = (blockId - 1) * blockSize;
            byte[] data = new byte[0];

            try
            {
                if (stream != null && stream.CanRead && stream.CanSeek && offset < stream.Length)
                {
                    // The reader is not disposed. Disposing a BinaryReader also closes the stream
                    // under it, and later blocks are still read from that stream.
                    BinaryReader reader = new BinaryReader(stream);
                    stream.Seek(offset, SeekOrigin.Begin);
                    data = reader.ReadBytes(blockSize);
                }
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            return (data);
        }

        /// <summary>
        /// Returns true even when nothing is written, such as for a null or empty buffer or a
        /// stream that cannot write. Only an exception makes it return false, and every caller
        /// answers false with a DiskFull error packet, whatever the real cause.
        /// </summary>
        private bool WriteFileBlock(byte[] buffer, Stream stream)
        {
            try
            {
                if (buffer != null && buffer.Length > 0 && stream != null && stream.CanWrite)
                {
                    stream.Write(buffer, 0, buffer.Length);
                }

                return (true);
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            return (false);
        }

        /// <summary>
        /// Blocks until a datagram arrives or the socket's ReceiveTimeout runs out, and accepts it
        /// from any sender endpoint. It returns true for a 4-byte ACK or for any DATA packet, with
        /// blockId read from the packet. It returns false on timeout, on any other opcode, or on an
        /// exception. opCode is still set in the other-opcode case, so callers can recognise an
        /// Error packet. Timeouts are not logged because they are what drive the retry loops.
        /// </summary>
        private bool ReceiveACK(UdpClient socket, ref byte[] received, ref TFTP.OpCode opCode, ref int blockId)
        {
            IPEndPoint remoteEP = null;
            try
            {
                received = socket.Receive(ref remoteEP);
                opCode = TFTP.ReadOpCode(received);

                // && binds tighter than ||, so this reads as (Ack and exactly 4 bytes) or (Data of
                // any length).
                if (opCode == TFTP.OpCode.Ack && received.Length == 4 || opCode == TFTP.OpCode.Data)
                {
                    blockId = TFTP.ReadBlockId(received);
                    return (true);
                }
            }
            catch (SocketException sex)
            {
                if (sex.SocketErrorCode != SocketError.TimedOut)
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1}, Packet Length: {2})", 
                        (int)sex.SocketErrorCode, remoteEP, received == null ? -1 : received.Length);
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                lastReceived = received;
            }
            return (false);
        }
        /// <summary>
        /// Accepts only an OACK. On success, remoteEP is overwritten with the sender's endpoint, so
        /// the client's later packets go to the port the server answered from. For any other reply
        /// remoteEP is left unchanged. The options are parsed from everything after the 2-byte
        /// opcode.
        /// </summary>
        private bool ReceiveOACK(UdpClient socket, ref byte[] received, ref TFTP.OpCode opCode, ref TftpOptions options, ref IPEndPoint remoteEP)
        {
            IPEndPoint remote = null;
            ByteBuffer buffer = null;
            try
            {
                received = socket.Receive(ref remote);
                opCode = TFTP.ReadOpCode(received);

                if (opCode == TFTP.OpCode.OptionsAck)
                {
                    // This assignment is the only place a client transfer learns the server's
                    // transfer endpoint.
                    remoteEP = remote;
                    // Strip off the first 2 bytes (Opcode) to save the options
                    buffer = new ByteBuffer(received);
                    buffer.RemoveRange(0, 2);
                    options = TftpOptions.Parse(buffer.ToArray(false));
                    return (true);
                }
            }
            catch (SocketException sex)
            {
                if (sex.SocketErrorCode != SocketError.TimedOut)
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1}, Packet Length: {2})",
                        (int)sex.SocketErrorCode, remoteEP, received == null ? -1 : received.Length);
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                lastReceived = received;
            }
            return (false);
        }

        /// <summary>
        /// Accepts only DATA packets and returns the payload without its 4-byte header: a 516-byte
        /// packet yields 512 data bytes, and a 4-byte packet yields an empty block, which marks the
        /// end of a transfer. On a false return, opCode still tells the caller whether an Error
        /// packet arrived.
        /// </summary>
        private bool ReceiveDATA(UdpClient socket, ref byte[] received, ref TFTP.OpCode opCode, ref int blockId, ref byte[] data)
        {
            IPEndPoint remoteEP = null;
            ByteBuffer buffer = null;
            
            try
            {
                received = socket.Receive(ref remoteEP);
                opCode = TFTP.ReadOpCode(received);

                if (opCode == TFTP.OpCode.Data)
                {
                    blockId = TFTP.ReadBlockId(received);
                    // Strip off the first 4 bytes (Opcode + BlockId) to save the data
                    buffer = new ByteBuffer(received);
                    // The first 2 bytes are the opcode and the next 2 the block number, so
                    // removing 4 leaves only file data.
                    buffer.RemoveRange(0, 4);
                    data = buffer.ToArray(false);
                    return (true);
                }
            }
            catch (SocketException sex)
            {
                if (sex.SocketErrorCode != SocketError.TimedOut)
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1}, Packet Length: {2})",
                        (int)sex.SocketErrorCode, remoteEP, received == null ? -1 : received.Length);
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                lastReceived = received;
            }
            return (false);
        }

        /// <summary>
        /// Returns true, and stores the request, when the address has no entry, a null entry, or an
        /// entry that is not Equal to this request; a different request from the same address
        /// replaces the old one. Returns false for an equal request, such as a client resending its
        /// first packet while its transfer runs, so ProcessServerRequest starts no second worker.
        /// Any exception, for example a null RemoteEndPoint, also returns false.
        /// </summary>
        private static bool QueueRequest(TftpRequest request)
        {
            lock (_activeRequests)
            {
                try
                {
                    // Short-circuit order matters: the indexer is only reached after ContainsKey
                    // has confirmed the key, so it cannot throw KeyNotFoundException.
                    if (false == _activeRequests.ContainsKey(request.RemoteEndPoint.Address) ||
                        _activeRequests[request.RemoteEndPoint.Address] == null ||
                            false == _activeRequests[request.RemoteEndPoint.Address].Equals(request))
                    {
                        _activeRequests[request.RemoteEndPoint.Address] = request;
                        return (true);
                    }
                }
                catch { }
                return (false);
            }
        }

        /// <summary>
        /// Stores a clone rather than the caller's object, so later changes to the request do not
        /// alter the table entry. Failures are swallowed.
        /// </summary>
        private static void UpdateRequest(TftpRequest request)
        {
            lock (_activeRequests)
            {
                try { _activeRequests[request.RemoteEndPoint.Address] = (TftpRequest) request.Clone() ; }
                catch { }
            } // End Lock
        }

        /// <summary>
        /// Removes by the request's endpoint address. The ContainsKey test makes a missing entry a
        /// no-op.
        /// </summary>
        private static void RemoveRequest(TftpRequest request)
        {
            lock (_activeRequests)
            {
                try
                {
                    if (_activeRequests.ContainsKey(request.RemoteEndPoint.Address))
                    {
                        _activeRequests.Remove(request.RemoteEndPoint.Address);
                    }
                }
                catch { }
            } // End Lock
        }

        /// <summary>
        /// Removes by this session's RemoteAddress and also clears lastRequest. If RemoteAddress is
        /// null, ContainsKey throws, the catch swallows it and lastRequest is kept.
        /// </summary>
        private void RemoveRequest()
        {
            lock (_activeRequests)
            {
                try
                {
                    if (_activeRequests.ContainsKey(RemoteAddress))
                    {
                        _activeRequests.Remove(RemoteAddress);
                    }
                    lastRequest = null;
                }
                catch { }
            } // End Lock
        }

        #endregion  // Public Methods

        #region Server Methods

        // Sends a file to the client specified
        private void ServerSendFile(object state)
        {
            // Runs on a thread-pool thread with the request passed as the work item's state. The
            // transfer position lives in request.CurrentBlock and advances as each block is
            // prepared.
            TftpRequest request = state as TftpRequest;

            byte[] outData = null;
            byte[] recvData = null;
            byte[] block = null;
            TFTP.OpCode opCode = TFTP.OpCode.None;
            int currentBlock = -1;
            int totalBlocks = 0;
            TFTP.ErrorCode errorCode = TFTP.ErrorCode.Undefined;
            string errorMessage = "";

            try
            {
                // Set socket's receive timeout to default response timeout interval
                socket.Client.ReceiveTimeout = ResponseTimeout;

                // A blank file name reuses the file and mode of this session's previous request.
                // With no previous request the client gets a FileNotFound error and the worker
                // ends through the finally block.
                if (request.LocalFileName.IsEmpty())
                {
                    if (LastRequest != null)
                    {
                        request.LocalFileName = LastRequest.LocalFileFullName;
                        request.Mode = LastRequest.Mode;
                    }
                    else
                    {
                        BootServerLog.LogError("Send To: {0} - No file name specified.", request.RemoteEndPoint);
                        SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.FileNotFound), socket, request.RemoteEndPoint);
                        return;
                    }
                }

                // Two file-name patterns are remapped to files in the same directory as the
                // current full path. A name that parses as a GUID has its dashes removed and its
                // first 12 hex digits used as a MAC. A name starting with "01-" followed by six
                // hex pairs gives a MAC with its dashes. When the MAC filter is off or PxeServer
                // allows that MAC, both patterns get recovery.cfg. A disallowed GUID name is left
                // unchanged, while a disallowed "01-" name gets "default". The existence check
                // below runs after this, so it tests the remapped file.
                Guid gId = default;
                string macAddr;
                // The named group "mac" captures six hex pairs, each followed by any number of
                // dashes. The ^ anchor means only names beginning with "01-" match.
                Regex macReg = new Regex(@"^01-(?'mac'(?:[0-9a-fA-F]{2}-*){6})");
                Match macMatch = null;
                if (Guid.TryParse(request.LocalFileName, out gId))
                {
                    macAddr = request.LocalFileName.Replace("-", "").Substring(0, 12);
                    if (MgrSettings.Instance.TFTPDisableMacFilter || PxeServer.Instance.IsPxeAllowed(macAddr))
                        request.LocalFileName = Path.Combine(Path.GetDirectoryName(request.LocalFileFullName), "recovery.cfg");
                }
                else if ((macMatch = macReg.Match(request.LocalFileName)).Success)
                {
                    if (false == MgrSettings.Instance.TFTPDisableMacFilter && false == PxeServer.Instance.IsPxeAllowed(macMatch.Groups["mac"].Value))
                        request.LocalFileName = Path.Combine(Path.GetDirectoryName(request.LocalFileFullName), "default");
                    else
                        request.LocalFileName = Path.Combine(Path.GetDirectoryName(request.LocalFileFullName), "recovery.cfg");
                }

                // Verify specified local file exists
                if (false == request.LocalFileExists)
                {
                    BootServerLog.LogWarning("Send To: {0} - Requested file not found. ({1})", request.RemoteEndPoint, request.LocalFileFullName);
                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.FileNotFound), socket, request.RemoteEndPoint);
                    return;
                }
                else
                {
                    // Save the request so if the client calls with a blank name and mode next time, we'll know what to send
                    LastRequest = request;
                }

                try
                {
                    request.OpenReadFile();
                    // Length / BlockSize + 1 always counts one block more than the full blocks.
                    // For example, 1000 bytes at 512 gives 2 blocks (512 + 488), and 1024 bytes
                    // gives 3, the third being empty because ReadFileBlock returns an empty array
                    // at the end of the file. That empty packet is what tells the receiver a file
                    // of an exact multiple has ended.
                    totalBlocks = (int)(request.LocalFileLength / request.BlockSize) + 1;
                }
                catch (IOException ex)
                {
                    request.CloseFile();
                    BootServerLog.LogException(ex, false);
                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.Undefined, ex.Message), socket, request.RemoteEndPoint);
                    return;
                }

                // Are any RFC 1782, 2347, 2349 options being used?
                if (request.UseOptionBlockSize || request.UseOptionTimeout || request.UseOptionTSize)
                {
                    BootServerLog.LogDebug("Request From: {0}, File: '{1}', Mode: {2}{3}{4}{5}, Blocks: {6}",
                        request.RemoteEndPoint,
                        request.LocalFileName,
                        request.Mode,
                        (request.UseOptionBlockSize ? $", BlockSize: {request.BlockSize}" : ""),
                        (request.UseOptionTimeout ? $", Timeout: {request.Timeout}" : ""),
                        (request.UseOptionTSize ? $", TSize: {request.TSize}" : ""),
                        totalBlocks);

                    BootServerLog.LogDebug("Local File: " + request.LocalFileFullName);
                    // Make sure the block size stays lower than the MTU.
                    if ((int)(MaxBlockSize = MTU - TFTP.DATA_PACKET_OVERHEAD) < request.BlockSize)
                    {
                        BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Requested BlockSize ({2}) is too large for current MTU ({3}), adjusting BlockSize to {4}.",
                            request.RemoteEndPoint, request.LocalFileName, request.BlockSize, MTU, MaxBlockSize);
                        request.BlockSize = MaxBlockSize;
                    }

                    // Block numbers travel in 2 bytes, so a transfer cannot go past block 65535.
                    // If even MaxBlockSize would need more blocks, the client gets
                    // IllegalOperation. Otherwise the block size is raised to MaxBlockSize:
                    // 40,000,000 bytes at 512 needs 78,126 blocks, but at 1468 only 27,249.
                    if (totalBlocks > 65535)
                    {
                        if ((request.LocalFileLength / MaxBlockSize) > 65535)
                        {
                            BootServerLog.LogWarning("Send To: {0} - Requested file ({1}) is too large for transfer (MTU: {2}).",
                                request.RemoteEndPoint, request.LocalFileFullName, MTU);
                            SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.IllegalOperation), socket, request.RemoteEndPoint);
                            return;
                        }
                        else
                        {
                            BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Requested BlockSize ({2}) may be too small to transfer the file correctly (Current MTU: {3}), adjusting BlockSize to {4}.",
                                request.RemoteEndPoint, request.LocalFileName, request.BlockSize, MTU, MaxBlockSize);
                            request.BlockSize = MaxBlockSize;
                        }
                    }

                    BootServerLog.LogMessage("Send To: {0}, File: '{1}', Mode: {2}{3}{4}{5}, Blocks: {6}",
                        request.RemoteEndPoint,
                        request.LocalFileName,
                        request.Mode,
                        (request.UseOptionBlockSize ? $", BlockSize: {request.BlockSize}" : ""),
                        (request.UseOptionTimeout ? $", Timeout: {request.Timeout}" : ""),
                        (request.UseOptionTSize ? $", TSize: {request.TSize}" : ""),
                        ((int) (request.LocalFileLength / request.BlockSize) + 1));

                    // First send the OAck response
                    outData = TFTP.BuildOptionAckPacket(request.Options);

                    // Possible that the OptionAck is lost, resulting 
                    // in the client not accepting data from a new port. 
                    // Loop up to the maximum number of retries, waiting for an Ack,
                    // and timeout if no response.
                    int connectAttempt = 1;
                    // The OACK is resent until an ACK arrives whose block number equals
                    // request.CurrentBlock, the position before any data. An ACK with another
                    // number is ignored and the OACK is sent again. On a match, totalBlocks is
                    // worked out again with the final block size and block 1 is prepared; the loop
                    // in the next section sends it. The break leaves connectAttempt below
                    // MaxRetries, which is how the check after the loop tells success from
                    // exhaustion.
                    do
                    {
                        if (connectAttempt > 1)
                        {
                            socket.Client.ReceiveTimeout = connectAttempt * ResponseTimeout;
                            BootServerLog.LogWarning("Send To: {0} - Resending OACK, File: '{1}', Attempt: {2}", request.RemoteEndPoint, request.LocalFileName, connectAttempt);
                        }
                        SendPacket(outData, socket, request.RemoteEndPoint);

                        if (ReceiveACK(socket, ref recvData, ref opCode, ref currentBlock))
                        {
                            // This will be of the next block - sent quickly along with the acknowledgement
                            if (request.CurrentBlock == currentBlock)
                            {
                                totalBlocks = (int)(request.LocalFileLength / request.BlockSize) + 1;
                                block = ReadFileBlock(request.FileStream, request.BlockSize, ++request.CurrentBlock);
                                outData = TFTP.BuildDataPacket(request.CurrentBlock, block);
                                break;
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            // The client's Error packet ends the transfer without a reply. The
                            // text "TFTP Aborted" is logged as a warning and any other error as an
                            // error.
                            errorCode = TFTP.ReadErrorMessage(recvData, out errorMessage);
                            if (errorMessage.Equals("TFTP Aborted", StringComparison.OrdinalIgnoreCase))
                            {
                                BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Transfer aborted by client.",
                                    request.RemoteEndPoint, request.LocalFileName);
                            }
                            else
                            {
                                BootServerLog.LogError("Send To: {0}, File: '{1}' - Error: {2} : {3}",
                                    request.RemoteEndPoint, request.LocalFileName, (int)errorCode, errorMessage);
                            }
                            return;
                        }
                        else
                        {
                            BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Error or timeout occurred waiting for ACK from client.",
                                request.RemoteEndPoint, request.LocalFileName);
                        }
                    } while (++connectAttempt < MaxRetries);

                    // Reached with connectAttempt >= MaxRetries only when the loop ran out. With
                    // the default of 6, that means the OACK was sent 5 times without a matching
                    // ACK.
                    if (connectAttempt >= MaxRetries)
                    {
                        BootServerLog.LogError("Send To: {0}, File: '{1}' - Exceeded maximum attempts waiting for ACK from client.",
                            request.RemoteEndPoint, request.LocalFileName);
                        return;
                    }
                }
                else
                {
                    BootServerLog.LogMessage("Send To: {0}, File: '{1}', Mode: {2}, TSize: {3} octets, Blocks: {4}",
                        request.RemoteEndPoint, request.LocalFileName, request.Mode, request.LocalFileLength, totalBlocks);

                    // Without options, no OACK is exchanged: block 1 is read at once and sent by
                    // the loop below as the reply to the read request.
                    block = ReadFileBlock(request.FileStream, request.BlockSize, ++request.CurrentBlock);
                    outData = TFTP.BuildDataPacket(request.CurrentBlock, block);
                }

                // Loop forever until all of the file is sent or an error occurs
                while (true)
                {
                    // Each pass of the outer loop sends the prepared block and then retries it.
                    // The next block number comes from the client's acknowledged number plus one,
                    // not from the server's own counter, so the read offset follows whatever block
                    // the client confirmed.
                    int attempt;
                    for (attempt = 1; attempt < MaxRetries; attempt++)
                    {
                        if (attempt > 1)
                        {
                            socket.Client.ReceiveTimeout = attempt * ResponseTimeout;
                            BootServerLog.LogWarning("Send To: {0} - Resending Block: {1}, File: '{2}', Attempt: {3}", request.RemoteEndPoint, request.CurrentBlock, request.LocalFileName, attempt);
                        }

                        SendPacket(outData, socket, request.RemoteEndPoint);

                        // Wait for an Acknowledgement
                        if (ReceiveACK(socket, ref recvData, ref opCode, ref currentBlock))
                        {
                            // The transfer is complete when the acknowledged number equals
                            // totalBlocks. Tracing 1024 bytes at 512: ACK 1 prepares block 2, ACK
                            // 2 prepares the empty block 3, and ACK 3 ends the transfer.
                            if (currentBlock != totalBlocks)
                            {
                                block = ReadFileBlock(request.FileStream, request.BlockSize, request.CurrentBlock = ++currentBlock);
                                outData = TFTP.BuildDataPacket(request.CurrentBlock, block);
                                break;
                            }
                            else
                            {
                                BootServerLog.LogMessage("Send To: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                return;
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            errorCode = TFTP.ReadErrorMessage(recvData, out errorMessage);
                            if (errorMessage.Equals("TFTP Aborted", StringComparison.OrdinalIgnoreCase))
                            {
                                BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Transfer aborted by client.",
                                    request.RemoteEndPoint, request.LocalFileName);
                            }
                            else
                            {
                                BootServerLog.LogError("Send To: {0}, File: '{1}' - Error: {2} : {3}",
                                    request.RemoteEndPoint, request.LocalFileName, (int)errorCode, errorMessage);
                            }
                            return;
                        }
                        else
                        {
                            // When waiting for the ACK of the final block times out, the transfer
                            // is reported as complete instead of resending that block.
                            if (request.CurrentBlock == totalBlocks)
                            {
                                BootServerLog.LogMessage("Send To: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                return;
                            }
                            BootServerLog.LogWarning("Send To: {0}, File: '{1}' - Error or timeout occurred waiting for ACK from client.",
                                request.RemoteEndPoint, request.LocalFileName);
                        }
                    }
                    // attempt stays below MaxRetries only when the inner loop left through break,
                    // meaning a new block was prepared. In that case attempt starts again at 1 for
                    // the new block.
                    if (attempt < MaxRetries)
                        continue;

                    BootServerLog.LogError("Send To: {0}, File: '{1}' - Exceeded maximum attempts waiting for ACK from client.",
                        request.RemoteEndPoint, request.LocalFileName);
                    return;
                }
            }
            catch (SocketException sex)
            {
                // Socket error code 0x2744 is logged as an interrupted transfer instead of as an
                // exception.
                if (sex.ErrorCode == 0x2744)
                {
                    BootServerLog.LogMessage("Send To: {0}, File: '{1}' - Transfer interrupted.", request.RemoteEndPoint, request.LocalFileName);
                }
                else
                {
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1})", (int)sex.SocketErrorCode, request.RemoteEndPoint);
                }
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                // Runs on every exit, early returns included. It closes the file and frees this
                // client's slot in _activeRequests so a later request from the same address is
                // accepted.
                request.CloseFile();
                RemoveRequest();
            }
            return;
        }
        
        // Supports the WRQ Opcode from the client
        private void ServerReceiveFile(object state)
        {
            // Unlike ServerSendFile, this uses a direct cast, so a state that is not a TftpRequest
            // throws InvalidCastException before the try block is entered.
            TftpRequest request = (TftpRequest)state;
            byte[] outData = null;
            byte[] recvData = null;
            byte[] block = null;
            TFTP.OpCode opCode = TFTP.OpCode.None;
            int currentBlock = -1;
            int totalBlocks = 0;
            TFTP.ErrorCode errorCode = TFTP.ErrorCode.Undefined;
            string errorMessage = "";

            try
            {
                // Set socket's receive timeout to default response timeout interval
                socket.Client.ReceiveTimeout = ResponseTimeout;

                // Uses the same blank-name fallback as ServerSendFile, based on this session's
                // previous request.
                if (request.LocalFileName.IsEmpty())
                {
                    if (LastRequest != null)
                    {
                        request.LocalFileName = LastRequest.LocalFileFullName;
                        request.Mode = LastRequest.Mode;
                    }
                    else
                    {
                        BootServerLog.LogError("Receive From: {0} - No file name specified.", request.RemoteEndPoint);
                        SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.FileNotFound), socket, request.RemoteEndPoint);
                        return;
                    }
                }

                // An existing local file is replaced only when AllowOverwrite is set; otherwise
                // the client gets FileAlreadyExists.
                if (request.LocalFileExists)
                {
                    if (AllowOverwrite)
                    {
                        BootServerLog.LogWarning("Receive From: {0} - Existing file, '{1}' will be overwritten.", request.RemoteEndPoint,
                            request.LocalFileFullName);
                    }
                    else
                    {
                        BootServerLog.LogError("Receive From: {0} - File, '{1}' already exists.", request.RemoteEndPoint,
                            request.LocalFileFullName);
                        SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.FileAlreadyExists), socket, request.RemoteEndPoint);
                        return;
                    }
                }

                // Recorded before the file is opened, so a later blank-name request refers to this
                // file even if opening it fails.
                LastRequest = request;

                try
                {
                    request.OpenWriteFile();
                }
                catch (IOException ex)
                {
                    request.CloseFile();
                    BootServerLog.LogException(ex, false);
                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.Undefined, ex.Message), socket, request.RemoteEndPoint);
                    return;
                }

                // Are any RFC 1782, 2347, 2349 options being used?
                if (request.UseOptionBlockSize || request.UseOptionTimeout || request.UseOptionTSize)
                {
                    // A ceiling division, used here only for the log line: TSize 1000 at block
                    // size 512 gives 1 + 1 = 2, and TSize 1024 gives exactly 2. Without the TSize
                    // option, or with TSize 0, it is 0 and the block count is left out of the log.
                    totalBlocks = request.UseOptionTSize ? (int)((request.TSize / request.BlockSize) + ((request.TSize % request.BlockSize == 0) ? 0: 1)) : 0;
                    BootServerLog.LogMessage("Receive From: {0}, File: '{1}', Mode: {2}{3}{4}{5}{6}",
                        request.RemoteEndPoint,
                        request.LocalFileName,
                        request.Mode,
                        (request.UseOptionBlockSize ? $", BlockSize: {request.BlockSize}" : ""),
                        (request.UseOptionTimeout ? $", Timeout: {request.Timeout}" : ""),
                        (request.UseOptionTSize ? $", TSize: {request.TSize} octets" : ""),
                        totalBlocks > 0 ? $", Blocks: {totalBlocks}" : "");

                    // First send the OAck response

                    // The client is waiting on a block of data, so no need to "Connect", we can just
                    // send the OACK notice and expect to receive block #1 of the stream.  Add a check
                    // just in case the network gets saturated.
                    outData = TFTP.BuildOptionAckPacket(request.Options);

                    // No ACK is expected for an OACK on a write: the client answers with DATA
                    // block 1. The loop keeps going until a block numbered request.CurrentBlock +
                    // 1 arrives, writes it, and prepares its ACK for the main loop to send.
                    // Because this loop tests <=, the OACK is sent up to MaxRetries times, and
                    // exhaustion shows as connectAttempt > MaxRetries.
                    int connectAttempt = 1;
                    do
                    {
                        if (connectAttempt > 1)
                        {
                            socket.Client.ReceiveTimeout = connectAttempt * ResponseTimeout;
                        }
                        BootServerLog.LogDebug("Receive From: {0} - Sending OACK{1}",
                            request.RemoteEndPoint,
                            connectAttempt > 1 ? $", Attempt: {connectAttempt}" : "");
                        SendPacket(outData, socket, request.RemoteEndPoint);

                        if (ReceiveDATA(socket, ref recvData, ref opCode, ref currentBlock, ref block))
                        {
                            // This will be of the next block - sent quickly along with the acknowledgement
                            if (currentBlock == request.CurrentBlock + 1)
                            {
                                // Any exception during the write is reported to the client as
                                // DiskFull and the transfer stops.
                                if (false == WriteFileBlock(block, request.FileStream))
                                {
                                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.DiskFull), socket, request.RemoteEndPoint);
                                    return;
                                }

                                outData = TFTP.BuildAckPacket(request.CurrentBlock = currentBlock);
                                break;
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            errorCode = TFTP.ReadErrorMessage(recvData, out errorMessage);
                            if (errorMessage.Equals("TFTP Aborted", StringComparison.OrdinalIgnoreCase))
                            {
                                BootServerLog.LogWarning("Receive From: {0}, File: '{1}' - Transfer aborted by client.",
                                    request.RemoteEndPoint, request.LocalFileName);
                            }
                            else
                            {
                                BootServerLog.LogWarning("Receive From: {0}, File: '{1}' - Error: {2} : {3}",
                                    request.RemoteEndPoint, request.LocalFileName, (int)errorCode, errorMessage);
                            }
                            return;
                        }
                        else
                        {
                            BootServerLog.LogWarning("Receive From: {0} - Error or timeout occurred waiting for DATA from client.", request.RemoteEndPoint);
                        }
                    } while (++connectAttempt <= MaxRetries);

                    if (connectAttempt > MaxRetries)
                    {
                        BootServerLog.LogError("Receive From: {0} - Exceeded maximum attempts waiting for DATA from client.", request.RemoteEndPoint);
                        return;
                    }
                }
                else
                {
                    BootServerLog.LogMessage("Receive From: {0}, File: '{1}', Mode: {2}", request.RemoteEndPoint, request.LocalFileName, request.Mode);
                    // Without options, ACK 0 answers the write request and tells the client to
                    // send block 1.
                    outData = TFTP.BuildAckPacket(request.CurrentBlock = 0);
                }

                // Each pass first sends the pending ACK, either for the previous block or ACK 0,
                // and then waits for the next block. A block with the wrong number is logged and
                // not written; the same ACK is sent again on the next attempt, which prompts the
                // client to resend.
                while (true)
                {
                    int attempt;
                    for (attempt = 1; attempt <= MaxRetries; attempt++)
                    {
                        if (attempt > 1)
                        {
                            socket.Client.ReceiveTimeout = attempt * ResponseTimeout;
                            BootServerLog.LogWarning("Receive From: {0} - Requesting Block: {1}, File: '{2}'{3}",
                                request.RemoteEndPoint,
                                request.CurrentBlock,
                                request.LocalFileName,
                                attempt > 1 ? $", Attempt: {attempt}" : "");
                        }

                        SendPacket(outData, socket, request.RemoteEndPoint);

                        if (ReceiveDATA(socket, ref recvData, ref opCode, ref currentBlock, ref block))
                        {
                            // Make sure this is the right block before acknowledging it
                            if (currentBlock != (request.CurrentBlock + 1))
                            {
                                BootServerLog.LogWarning("Receive From: {0} - Expcecting Block: {1}, Received Block: {2}, File: '{3}'{4}",
                                    request.RemoteEndPoint, request.CurrentBlock + 1, currentBlock, request.LocalFileName, attempt > 1 ? $", Attempt: {attempt}" : "");
                            }
                            else
                            {
                                // Write the block of data to the file, acknowledge,
                                // and continue if needed
                                if (false == WriteFileBlock(block, request.FileStream))
                                {
                                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.DiskFull), socket, request.RemoteEndPoint);
                                    return;
                                }

                                // A block shorter than BlockSize ends the transfer: its ACK is
                                // sent once, with no wait for a reply. With BlockSize 512, a
                                // 1324-byte file ends with a 300-byte block 3, and a 1024-byte
                                // file ends with an empty block 3.
                                outData = TFTP.BuildAckPacket(request.CurrentBlock = currentBlock);

                                // A block shorter than the block size is the final block of data
                                if (block.Length < request.BlockSize)
                                {
                                    BootServerLog.LogMessage("Receive From: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                    SendPacket(outData, socket, request.RemoteEndPoint);
                                    return;
                                }
                                break;
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            errorCode = TFTP.ReadErrorMessage(recvData, out errorMessage);
                            if (errorMessage.Equals("TFTP Aborted", StringComparison.OrdinalIgnoreCase))
                            {
                                BootServerLog.LogWarning("Receive From: {0}, File: '{1}' - Transfer aborted by client.",
                                    request.RemoteEndPoint, request.LocalFileName);
                            }
                            else
                            {
                                BootServerLog.LogError("Receive From: {0}, File: '{1}' - Error: {2} : {3}",
                                    request.RemoteEndPoint, request.LocalFileName, (int)errorCode, errorMessage);
                            }
                            return;
                        }
                        else
                        {
                            BootServerLog.LogWarning("Receive From: {0} - Error or timeout occurred waiting for DATA from client.", request.RemoteEndPoint);
                        }
                    }
                    // Below or at MaxRetries means a block was accepted and the next one is
                    // awaited, with the attempt count reset. Past it, every try timed out or
                    // brought only wrong block numbers.
                    if (attempt <= MaxRetries)
                        continue;

                    BootServerLog.LogError("Receive From: {0} - Exceeded maximum attempts waiting for DATA from client.", request.RemoteEndPoint);
                    return;
                }
            }
            catch (SocketException sex)
            {
                if (sex.ErrorCode == 0x2744)
                {
                    BootServerLog.LogMessage("Receive From: {0} - Transfer interrupted.", request.RemoteEndPoint);
                }
                else
                {
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1})", (int)sex.SocketErrorCode, request.RemoteEndPoint);
                }
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                request.CloseFile();
                RemoveRequest();
            }
            return;
        }

        /// <summary>
        /// Pushes a local file to a remote TFTP server. It sends a write request, requires an OACK,
        /// then sends the blocks in order, waiting for an ACK of each. It returns true only when
        /// the last block is acknowledged, or when waiting for that ACK times out. Any reply other
        /// than an OACK to the request, a plain ACK included, counts as a timeout and the request
        /// is resent. This method does not use _activeRequests.
        /// </summary>
        public bool ClientWriteFile(TftpRequest request, ProgressUpdateDelegate progDelegate)
        {
            TftpOptions options = new TftpOptions();
            IPEndPoint remoteEP = null;

            byte[] outData = null;
            byte[] recvData = null;
            byte[] block = null;
            TFTP.OpCode opCode = TFTP.OpCode.None;
            int currentBlock = -1;
            int totalBlocks = 0;
            long progress = 0;

            try
            {
                // Set socket's receive timeout to default response timeout interval
                socket.Client.ReceiveTimeout = ResponseTimeout;

                if (request.LocalFileName.IsEmpty())
                {
                    BootServerLog.LogError("Write To: {0} - No file name specified.", request.RemoteEndPoint);
                    return (false);
                }

                // Verify specified local file exists
                if (false == request.LocalFileExists)
                {
                    BootServerLog.LogError("Write To: {0} - Specified file not found. ({1})", request.RemoteEndPoint,
                        request.LocalFileFullName);
                    return (false);
                }

                try
                {
                    request.OpenReadFile();
                    // A ceiling division with no extra empty block: 1000 bytes at 512 gives 2,
                    // 1024 gives 2, and an empty file gives 0.
                    totalBlocks = (int)((request.LocalFileLength / request.BlockSize) + ((request.LocalFileLength % request.BlockSize == 0) ? 0 : 1));
                }
                catch (IOException ex)
                {
                    request.CloseFile();
                    BootServerLog.LogException(ex, false);
                    return (false);
                }
                // The transfer size is always offered. Files over 512 bytes also ask for 1468-byte
                // blocks, which fits the default MTU of 1500 minus 32. totalBlocks is worked out
                // again from the block size once the OACK arrives.
                request.UseOptionTSize = true;
                if (request.LocalFileLength > TFTP.DEFAULT_BLOCK_SIZE)
                {
                    request.UseOptionBlockSize = true;
                    request.BlockSize = TFTP.MAX_BLOCK_SIZE;
                }
                BootServerLog.LogMessage("Write To: {0}, File: '{1}', Mode: {2}{3}{4}{5}, Blocks: {6}",
                    request.RemoteEndPoint,
                    request.LocalFileName,
                    request.Mode,
                    (request.UseOptionBlockSize ? $", BlockSize: {request.BlockSize}" : ""),
                    (request.UseOptionTimeout ? $", Timeout: {request.Timeout}" : ""),
                    (request.UseOptionTSize ? $", TSize: {request.TSize} octets" : ""),
                    totalBlocks);

                // Send the write request
                outData = TFTP.BuildRequestPacket(TFTP.OpCode.WriteRequest, request.RemoteFileName, request.Mode, request.Options);

                int connectAttempt = 1;
                do
                {
                    if (connectAttempt > 1)
                    {
                        socket.Client.ReceiveTimeout = connectAttempt * ResponseTimeout;
                        BootServerLog.LogWarning("Write To: {0} - Resending Request, File: '{1}', Attempt: {2}", request.RemoteEndPoint, request.LocalFileName, connectAttempt);
                    }
                    SendPacket(outData, socket, request.RemoteEndPoint);

                    // The server's options and new endpoint replace the request's, so the rest of
                    // the transfer goes to the port the OACK came from. The block count is worked
                    // out again with the negotiated block size, and block 1 is prepared.
                    if (ReceiveOACK(socket, ref recvData, ref opCode, ref options, ref remoteEP))
                    {
                        request.Options = options;
                        request.RemoteEndPoint = remoteEP;
                        totalBlocks = (int)((request.LocalFileLength / request.BlockSize) + ((request.LocalFileLength % request.BlockSize == 0) ? 0 : 1));
                        // Transfer has started, so reset needed variables
                        block = ReadFileBlock(request.FileStream, request.BlockSize, ++request.CurrentBlock);
                        outData = TFTP.BuildDataPacket(request.CurrentBlock, block);
                        break;
                    }
                    else if (TFTP.OpCode.Error == opCode)
                    {
                        // An Error reply ends the attempt with false; no log entry is written for
                        // it.
                        return (false);
                    }
                    else
                    {
                        BootServerLog.LogWarning("Write To: {0} - Error or timeout occurred waiting for OACK from server.",
                            request.RemoteEndPoint);
                    }
                } while (++connectAttempt < MaxRetries);

                // As in the server methods, reaching this with connectAttempt >= MaxRetries means
                // no OACK arrived in MaxRetries - 1 sends.
                if (connectAttempt >= MaxRetries)
                {
                    BootServerLog.LogError("Write To: {0} - Exceeded maximum attempts waiting for OACK from server.", request.RemoteEndPoint);
                    return (false);
                }

                // Loop forever until all of the file is sent or an error occurs
                while (true)
                {
                    int attempt = 1;
                    for (attempt = 1; attempt < MaxRetries; attempt++)
                    {
                        if (attempt > 1)
                        {
                            socket.Client.ReceiveTimeout = attempt * ResponseTimeout;
                            BootServerLog.LogWarning("Write To: {0} - Resending Block: {1}, File: '{2}', Attempt: {3}", request.RemoteEndPoint, request.CurrentBlock, request.LocalFileName, attempt);
                        }

                        SendPacket(outData, socket, request.RemoteEndPoint);

                        if (ReceiveACK(socket, ref recvData, ref opCode, ref currentBlock))
                        {
                            if (currentBlock != totalBlocks)
                            {
                                // Progress is the acknowledged number times BlockSize, plus the
                                // length of the block just acknowledged, scaled to TSize. For
                                // example, TSize 10000, BlockSize 1000, ACK 4 and a 1000-byte
                                // block give (4000 + 1000) * 100 / 10000 = 50. Without a delegate,
                                // or with TSize 0, nothing is reported, which also avoids dividing
                                // by zero.
                                if (progDelegate != null && request.TSize > 0)
                                {
                                    progress = (((long)currentBlock * request.BlockSize) + block.Length) * 100L / request.TSize;
                                    progDelegate.Invoke((int)progress);
                                }

                                block = ReadFileBlock(request.FileStream, request.BlockSize, request.CurrentBlock = ++currentBlock);
                                outData = TFTP.BuildDataPacket(request.CurrentBlock, block);
                                break;
                            }
                            else
                            {
                                BootServerLog.LogMessage("Write To: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                return (true);
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            return (false);
                        }
                        else
                        {
                            // A timeout while the last block is outstanding is taken as
                            // completion, as in ServerSendFile.
                            if (request.CurrentBlock == totalBlocks)
                            {
                                BootServerLog.LogMessage("Write To: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                return (true);
                            }
                            BootServerLog.LogWarning("Write To: {0} - Error or timeout occurred waiting for ACK from server.",
                                request.RemoteEndPoint);
                        }
                    }
                    if (attempt < MaxRetries)
                        continue;

                    BootServerLog.LogError("Write To: {0} - Exceeded maximum attempts waiting for ACK from server.", request.RemoteEndPoint);
                    return (false);
                }
            }
            catch (SocketException sex)
            {
                if (sex.ErrorCode == 0x2744)
                {
                    BootServerLog.LogMessage("Write To: {0} - Transfer interrupted.", request.RemoteEndPoint);
                }
                else
                {
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1})", (int)sex.SocketErrorCode, remoteEP);
                }
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                request.CloseFile();
            }
            return (false);
        }

        /// <summary>
        /// Pulls a file from a remote TFTP server into a local file. It always asks for the TSize
        /// and maximum block-size options and needs an OACK before any data. It confirms the OACK
        /// with an ACK of request.CurrentBlock, then writes each correctly numbered DATA block and
        /// acknowledges it. It returns true only when the block number reaches totalBlocks, which
        /// is derived from the TSize the server returns.
        /// </summary>
        public bool ClientReadFile(TftpRequest request, ProgressUpdateDelegate progDelegate)
        {
            TftpOptions options = new TftpOptions();
            IPEndPoint remoteEP = null;

            byte[] outData = null;
            byte[] recvData = null;
            byte[] block = null;
            TFTP.OpCode opCode = TFTP.OpCode.None;
            int currentBlock = -1;
            int totalBlocks = 0;
            long progress = 0;

            try
            {
                // Set socket's receive timeout to default response timeout interval
                socket.Client.ReceiveTimeout = ResponseTimeout;

                if (request.LocalFileName.IsEmpty())
                {
                    BootServerLog.LogError("Read From: {0} - No file name specified.", request.RemoteEndPoint);
                    return (false);
                }

                // Verify specified local file does not already exists
                if (request.LocalFileExists)
                {
                    if (AllowOverwrite)
                    {
                        BootServerLog.LogWarning("Read From: {0} - Existing file, '{1}' will be overwritten.", request.RemoteEndPoint,
                            request.LocalFileFullName);
                    }
                    else
                    {
                        BootServerLog.LogError("Read From: {0} - File, '{1}' already exists.", request.RemoteEndPoint,
                            request.LocalFileFullName);
                        return (false);
                    }
                }

                try
                {
                    request.OpenWriteFile();
                }
                catch (IOException ex)
                {
                    request.CloseFile();
                    BootServerLog.LogException(ex, false);
                    return (false);
                }

                // Always request the transfer size and block size options
                request.UseOptionTSize = true;
                // The maximum block size is requested whatever the file size, unlike
                // ClientWriteFile, which asks for it only for files larger than
                // TFTP.DEFAULT_BLOCK_SIZE.
                request.UseOptionBlockSize = true;
                request.BlockSize = TFTP.MAX_BLOCK_SIZE;

                // This count uses the TSize held before the request is sent and only feeds the log
                // line. The value that decides completion is worked out again after the OACK.
                totalBlocks = request.UseOptionTSize ? (int)((request.TSize / request.BlockSize) + ((request.TSize % request.BlockSize == 0) ? 0 : 1)) : 0;
                BootServerLog.LogMessage("Read From: {0}, File: '{1}', Mode: {2}{3}{4}{5}{6}",
                    request.RemoteEndPoint,
                    request.LocalFileName,
                    request.Mode,
                    (request.UseOptionBlockSize ? $", BlockSize: {request.BlockSize}" : ""),
                    (request.UseOptionTimeout ? $", Timeout: {request.Timeout}" : ""),
                    (request.UseOptionTSize ? $", TSize: {request.TSize} octets" : ""),
                    totalBlocks > 0 ? $", Blocks: {totalBlocks}" : "");

                // Send the read request
                outData = TFTP.BuildRequestPacket(TFTP.OpCode.ReadRequest, request.RemoteFileName, request.Mode, request.Options);

                // The client is asking for a block of data, so no need to "Connect", we can just
                // send the request and expect to receive block #1 of the stream.  Add a check
                // just in case the network gets saturated
                int connectAttempt = 1;
                do
                {
                    if (connectAttempt > 1)
                    {
                        socket.Client.ReceiveTimeout = connectAttempt * ResponseTimeout;
                    }
                    BootServerLog.LogMessage("Read From: {0} - Sending Request{1}",
                        request.RemoteEndPoint, connectAttempt > 1 ? $", Attempt: {connectAttempt}" : "");
                    SendPacket(outData, socket, request.RemoteEndPoint);

                    if (ReceiveOACK(socket, ref recvData, ref opCode, ref options, ref remoteEP))
                    {
                        request.Options = options;
                        request.RemoteEndPoint = remoteEP;
                        // Ceiling of the negotiated TSize over the block size: TSize 3000 at 1468
                        // gives 2 + 1 = 3 blocks. This count is the only end-of-transfer test in
                        // the loop below.
                        totalBlocks = request.UseOptionTSize ? (int)((request.TSize / request.BlockSize) + ((request.TSize % request.BlockSize == 0) ? 0 : 1)) : 0;
                        // We'll see the first block of data with the oack.
                        outData = TFTP.BuildAckPacket(request.CurrentBlock);
                        break;
                    }
                    else if (TFTP.OpCode.Error == opCode)
                    {
                        return (false);
                    }
                    else
                    {
                        BootServerLog.LogWarning("Read From: {0} - Error or timeout occurred waiting for OACK from server.",
                            request.RemoteEndPoint);
                    }
                } while (++connectAttempt < MaxRetries);

                if (connectAttempt >= MaxRetries)
                {
                    BootServerLog.LogError("Read From: {0} - Exceeded maximum attempts waiting for OACK from server.", request.RemoteEndPoint);
                    return (false);
                }

                // Loop forever until all of the file is received or an error occurs
                while (true)
                {
                    int attempt = 1;
                    // A manual counter is used so that the wrong-block path can skip the
                    // increment. The ACK sent on each attempt is the last one built, starting with
                    // the one that confirms the OACK.
                    while (attempt <= MaxRetries)
                    {
                        if (attempt > 1)
                        {
                            socket.Client.ReceiveTimeout = attempt * ResponseTimeout;
                            BootServerLog.LogMessage("Read From: {0} - Rerequesting Block: {1}, File: '{2}', Attempt: {3}", request.RemoteEndPoint, request.CurrentBlock + 1, request.LocalFileName, attempt);
                        }

                        SendPacket(outData, socket, request.RemoteEndPoint);

                        if (ReceiveDATA(socket, ref recvData, ref opCode, ref currentBlock, ref block))
                        {
                            if (currentBlock != request.CurrentBlock + 1)
                            {
                                BootServerLog.LogWarning("Read From: {0} - Expcecting Block: {1}, Received Block: {2}, File: '{3}'{4}",
                                    request.RemoteEndPoint, request.CurrentBlock + 1, currentBlock, request.LocalFileName, attempt > 1 ? $", Attempt: {attempt}" : "");
                                // continue bypasses attempt++, so unexpected block numbers do not
                                // use up retries. The previous ACK is sent again, asking for the
                                // expected block.
                                continue;
                            }
                            else
                            {
                                if ( false == WriteFileBlock(block, request.FileStream) )
                                {
                                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.DiskFull), socket, request.RemoteEndPoint);
                                    return (false);
                                }
                                // Worked out before CurrentBlock is advanced, from the previous
                                // block number minus one, times BlockSize, plus this block's
                                // length. For example, TSize 2936, BlockSize 1468, CurrentBlock 1
                                // and a 1468-byte block give (0 + 1468) * 100 / 2936 = 50.
                                if (progDelegate != null && request.TSize > 0)
                                {
                                    progress = (((request.CurrentBlock - 1L) * request.BlockSize) + block.Length) * 100L / request.TSize;
                                    progDelegate.Invoke((int)progress);
                                }

                                // Write the block of data to the file, acknowledge,
                                // and continue if needed
                                outData = TFTP.BuildAckPacket(request.CurrentBlock = currentBlock);

                                // The final ACK is sent once, with no wait for a reply.
                                if (currentBlock == totalBlocks)
                                {
                                    BootServerLog.LogMessage("Read From: {0}, File: '{1}' - Transfer complete.", request.RemoteEndPoint, request.LocalFileName);
                                    SendPacket(outData, socket, request.RemoteEndPoint);
                                    return (true);
                                }
                                break;
                            }
                        }
                        else if (TFTP.OpCode.Error == opCode)
                        {
                            return (false);
                        }
                        else
                        {
                            BootServerLog.LogWarning("Read From: {0} - Error or timeout occurred waiting for DATA from server.", request.RemoteEndPoint);
                        }
                        attempt++;
                    }
                    if (attempt <= MaxRetries)
                        continue;

                    BootServerLog.LogError("Read From: {0} - Exceeded maximum attempts waiting for DATA from server.", request.RemoteEndPoint);
                    return (false);
                }
            }
            catch (SocketException sex)
            {
                if (sex.ErrorCode == 0x2744)
                {
                    BootServerLog.LogMessage("Read From: {0} - Transfer interrupted.", request.RemoteEndPoint);
                }
                else
                {
                    BootServerLog.LogException(sex, true, "(SocketError: {0}, Endpoint: {1})", (int)sex.SocketErrorCode, remoteEP);
                }
            }
            catch (Exception ex)
            {
                BootServerLog.LogException(ex, false);
            }
            finally
            {
                request.CloseFile();
            }
            return (false);
        }

        #endregion      // Client Methods

        #region Static Server Methods

        /// <summary>
        /// Entry point for the first packet a client sends to the server's listening port. A packet
        /// TftpRequest.Parse cannot turn into a request is ignored. Each accepted request gets a
        /// new session, and so a new socket. Only read and write requests are dispatched, each to
        /// its own thread-pool worker, so this method returns without waiting for the transfer.
        /// </summary>
        public static void ProcessServerRequest(byte[] packet, IPEndPoint remoteEP)
        {
            TftpSession session = null;
            TftpRequest request = null;

            try
            {
                if ((request = TftpRequest.Parse(packet, remoteEP)) == null)
                    return;

                session = new TftpSession(remoteEP.Address);

                // A duplicate of the request already running for this address stops here, so no
                // second worker is queued.
                if (false == QueueRequest(request) )
                {
                    return;
                }

                if (request.Type == TFTP.OpCode.ReadRequest)
                {
                    ThreadPool.QueueUserWorkItem(session.ServerSendFile, request);
                }
                else if (request.Type == TFTP.OpCode.WriteRequest)
                {
                    ThreadPool.QueueUserWorkItem(session.ServerReceiveFile, request);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // An access failure is answered with an AccessViolation error packet sent from a
                // short-lived socket, which the using block disposes.
                BootServerLog.LogException(ex, "({0})", remoteEP);

                // Send an error response
                using (UdpClient timeoutSocket = new UdpClient(AddressFamily.InterNetwork))
                {
                    SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.AccessViolation), timeoutSocket, remoteEP);
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the same UdpClient. Disposing
        /// either copy closes the socket for both.
        /// </summary>
        public object Clone()
        {
            return (MemberwiseClone());
        }
        #endregion      // Static Server Methods

        #region Object Overrides

        public override Boolean Equals(Object obj)
        {
            // The is test rules out null and other types before the typed overload runs.
            return (obj is TftpSession && Equals(obj as TftpSession));
        }

        public Boolean Equals(TftpSession other)
        {
            // This == calls the overloaded operator, which handles null through ReferenceEquals
            // and object casts, so the comparison does not re-enter this method.
            if (other == (TftpSession) null)
            {
                return (false);
            }

            // RemoteAddress is compared by value and must be non-null on this instance.
            // LastRequest is compared with ==, whichever equality TftpRequest defines for that
            // operator.
            return (RemoteAddress.Equals(other.RemoteAddress) &&
                LastRequest == other.LastRequest);
        }

        public override int GetHashCode()
        {
            // Uses the default object hash.
            return (base.GetHashCode());
        }

        #endregion      // Object Overrides

        #region Operator Overrides

        public static Boolean operator ==(TftpSession a, TftpSession b)
        {
            // Covers the case where both arguments are the same instance or both are null.
            if (Object.ReferenceEquals(a, b))
            {
                return (true);
            }
            // The casts to object keep these null tests from calling this operator again.
            if ((object) a == null || (object) b == null)
            {
                return (false);
            }

            return (a.Equals(b));
        }

        public static Boolean operator!=(TftpSession a, TftpSession b)
        {
            return !(a == b);
        }

        #endregion      // Operator Overrides

        #region IDisposable Support
        /// <summary>
        /// Runs only if Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~TftpSession()
        {
            Dispose(false);
        }

        /// <summary>
        /// Finalization is suppressed before the socket is closed, so the finalizer does not run
        /// for a disposed session.
        /// </summary>
        public void Dispose()
        {
            // Suppress finalization
            GC.SuppressFinalize(this);

            // Dispose of unmanaged resources.
            Dispose(true);
        }

        /// <summary>
        /// Closes the socket whatever the value of disposing. Setting the field to null makes
        /// repeated calls do nothing.
        /// </summary>
        protected void Dispose(Boolean disposing)
        {
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        #endregion
    }
}
