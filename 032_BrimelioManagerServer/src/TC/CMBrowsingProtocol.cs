/*
 * Discovers thin-client units over UDP or TCP with a fixed 88-byte packet and hands each decoded
 * reply to MgrDiscovery.RegisterNxc. CMProduct builds the request and decodes replies in the same
 * layout, so a request parses as a product whose model is the REMOTE_ADMIN marker.
 * CMBrowsingServer owns one shared UDP socket. Start opens it and runs a thread that posts an
 * asynchronous receive and waits for either a packet or the stop event. DiscoverUDP sends requests
 * through that socket, so replies come back to the listener, while DiscoverTCP opens its own
 * connection per address. Stop signals the event, closes the socket and joins the thread.
 */
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// The ports and the TCP discovery switch are read from MgrSettings once, when this type is
    /// first used, so later settings changes reach them only if these public fields are reassigned.
    /// </summary>
    public class CMBrowsingProtocol
    {
        public static int UDP_PORT = MgrSettings.Instance.NxcUDPPort;
        /// <summary>
        /// Written into the model field of every request, so a received packet carrying it is a
        /// request rather than a unit reply and is never registered.
        /// </summary>
        public const string REMOTE_ADMIN = "Remote Admin";
        /// <summary>
        /// A packet whose model equals this value is never registered by either discovery path.
        /// </summary>
        public const string EXIT_DAEMON = "EXIT-DAEMON";
        public static int TCP_PORT = MgrSettings.Instance.NxcTCPPort;
        public static bool USE_TCP = MgrSettings.Instance.TCPDiscovery;
    }

    public class CMProduct
    {
        private string model = string.Empty;
        private string name = string.Empty;
        /// <summary>
        /// Eight raw serial bytes; Serial renders all eight as hex and MAC renders bytes 1 through
        /// 6.
        /// </summary>
        private byte[] serial = new byte[8];
        private uint uSw_ver;
        private uint uHw_ver;
        private uint uFlags;
        private IPAddress ip = IPAddress.Any;
        private uint uGp0;
        private uint uGp1;
        private uint uGp2;
        private uint uGp3;

        public string Model
        {
            get { return model; }
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Two uppercase hex digits per byte, 16 in all; e.g. bytes 00 11 22 33 44 55 66 77 give
        /// "0011223344556677". Both discovery paths skip a unit whose serial renders as sixteen
        /// zeros.
        /// </summary>
        public string Serial
        {
            get
            {
                string serial = string.Empty;
                for (int i = 0; i < 8; i++)
                {
                    serial += this.serial[i].ToString("X2");
                }
                return serial;
            }
        }

        /// <summary>
        /// Skips bytes 0 and 7, so the same example gives "112233445566": twelve digits with no
        /// separators.
        /// </summary>
        public string MAC
        {
            get
            {
                string mac = string.Empty;
                for (int i = 1; i < 7; i++)
                {
                    mac += serial[i].ToString("X2");
                }
                return mac;
            }
        }

        /// <summary>
        /// True when the 32-bit field at offset 48 is nonzero.
        /// </summary>
        public bool DHCP
        {
            get;
            private set;
        }

        public System.Net.IPAddress IP
        {
            get { return ip; }
        }

        public uint Port
        {
            get;
            private set;
        }

        public uint SwVer
        {
            get { return uSw_ver; }
        }

        public uint HwVer
        {
            get { return uHw_ver; }
        }

        public uint Flags
        {
            get { return uFlags; }
        }


        /// <summary>
        /// Zero-filled 88-byte buffer with the marker at offset 0, where Parse reads the model, the
        /// hostname at 20, and the host IPv4 bytes at 52, where Parse reads the IP. CopyTo throws
        /// if the hostname runs past the end of the buffer.
        /// </summary>
        public static byte[] BuildRequestPacket(string hostname, IPAddress ip)
        {
            byte[] data = new byte[88];
            Encoding.ASCII.GetBytes(CMBrowsingProtocol.REMOTE_ADMIN).CopyTo(data, 0);
            Encoding.ASCII.GetBytes(hostname).CopyTo(data, 20);
            ip.GetAddressBytes().CopyTo(data, 52);
            return data;
        }

        /// <summary>
        /// Reads the fields in a fixed order with a little-endian BinaryReader: a 20-char model, a
        /// 20-char name, an 8-byte serial, then DHCP, a 4-byte IP, port, software version, hardware
        /// version, flags and four general words as 32-bit values, 88 bytes in all. Null or empty
        /// data gives null, and bytes past 88 are ignored, as with the 512-byte TCP buffer. Input
        /// that is too short runs out during a read, and that exception is logged and rethrown.
        /// </summary>
        public static CMProduct Parse(byte[] data)
        {
            CMProduct product = null;
            try
            {
                if (data != null && data.Length != 0)
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
                    {
                        product = new CMProduct();
                        // ReadChars counts characters under the reader's default UTF-8 decoding,
                        // so these offsets hold only while the text is single-byte. Trailing
                        // spaces and NUL padding are trimmed.
                        product.model = new string(reader.ReadChars(20)).Trim(' ', '\0');
                        product.name = new string(reader.ReadChars(20)).Trim(' ', '\0');
                        product.serial = reader.ReadBytes(8);
                        product.DHCP = Convert.ToBoolean(reader.ReadUInt32());
                        product.ip = new IPAddress(reader.ReadBytes(4));
                        product.Port = reader.ReadUInt32();
                        product.uSw_ver = reader.ReadUInt32();
                        product.uHw_ver = reader.ReadUInt32();
                        product.uFlags = reader.ReadUInt32();
                        product.uGp0 = reader.ReadUInt32();
                        product.uGp1 = reader.ReadUInt32();
                        product.uGp2 = reader.ReadUInt32();
                        product.uGp3 = reader.ReadUInt32();
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogError("Exeception occurred parsing product packet. ({0})", ex);
                throw ex;
            }
            return product;
        }

        /// <summary>
        /// Integer division by 256 drops the low byte; e.g. 0x0410 (1040) gives 4.
        /// </summary>
        public int GetDOMSize()
        {
            return (int)(uHw_ver / 256);
        }

        /// <summary>
        /// The top three bytes become major.minor.build and the low byte is ignored; e.g.
        /// 0x01020300 gives 1.2.3.
        /// </summary>
        public Version GetVersion()
        {
            return new Version((int)(uSw_ver >> 24) & 0xFF, (int)(uSw_ver >> 16) & 0xFF, (int)(uSw_ver >> 8) & 0xFF);
        }

        /// <summary>
        /// Same bytes as GetVersion, formatted directly; e.g. 0x010A0300 gives "1.10.3".
        /// </summary>
        public string GetVersionString()
        {
            return string.Format("{0:D}.{1:D}.{2:D}", (byte)((uSw_ver >> 24) & 0xFF), (byte)((uSw_ver >> 16) & 0xFF), (byte)((uSw_ver >> 8) & 0xFF));
        }

        /// <summary>
        /// Byte order is reversed: the low byte is major, then the next two. For example,
        /// 0x00030201 gives 1.2.3, and the top byte is ignored.
        /// </summary>
        public Version GetCE5Version()
        {
            return new Version((int)(uSw_ver & 0xFF), (int)(uSw_ver >> 8) & 0xFF, (int)(uSw_ver >> 16) & 0xFF);
        }

        /// <summary>
        /// String form of GetCE5Version with the same byte order.
        /// </summary>
        public string GetCE5VersionString()
        {
            return string.Format("{0:D}.{1:D}.{2:D}", (byte)(uSw_ver & 0xFF), (byte)((uSw_ver >> 8) & 0xFF), (byte)((uSw_ver >> 16) & 0xFF));
        }
    }

    public class CMBrowsingServer
    {
        /// <summary>
        /// Milliseconds Stop waits for the listener thread before aborting it.
        /// </summary>
        private const int THREAD_TIMEOUT = 30 * 1000;
        private static CMBrowsingServer _instance = null;
        private bool _bRun;
        private ManualResetEvent _stopEvent = new ManualResetEvent(false);
        private Thread _serverThread;
        /// <summary>
        /// Window in milliseconds during which repeat packets from one address are dropped, read
        /// once from settings.
        /// </summary>
        private static int _timeout = MgrSettings.Instance.DiscoveryTimeout;
        /// <summary>
        /// These are static and shared with the static Discover methods, and every constructor call
        /// overwrites them.
        /// </summary>
        private static IPAddress _hostAddress = null;
        private static string _hostname = string.Empty;
        private static UdpClient _socket = null;
        /// <summary>
        /// Maps a sender address to the time its packet began processing. Receive callbacks run off
        /// the listener thread, so all access locks the dictionary itself.
        /// </summary>
        private static Dictionary<System.Net.IPAddress, DateTime> _processingList = new Dictionary<System.Net.IPAddress, DateTime>();
        
        /// <summary>
        /// Resolves the local host name that goes into outgoing requests. A lookup failure is only
        /// logged, which leaves the name empty while the address is already stored.
        /// </summary>
        public CMBrowsingServer(IPAddress hostAddress)
        {
            try
            {
                _hostAddress = hostAddress;
                _hostname = Dns.GetHostName();
            }
            catch (Exception aEx)
            {
               ServerLog.LogException(aEx, false);
            }
        }

        /// <summary>
        /// Only the first call creates the instance, so a host passed in later calls is ignored.
        /// </summary>
        public static CMBrowsingServer GetInstance(IPAddress host)
        {
            if (_instance == null)
            {
                _instance = new CMBrowsingServer(host);
            }
            return _instance;
        }

        /// <summary>
        /// The flag is set and the event cleared before the thread check, so a restart after Stop
        /// loops again. While the old thread is still alive nothing is reopened and true is
        /// returned. Otherwise any previous socket is closed before the UDP port is bound again,
        /// and a bind failure is logged and returns false.
        /// </summary>
        public bool Start()
        {
            _bRun = true;

            try
            {
                _stopEvent.Reset();

                if (_serverThread == null || !_serverThread.IsAlive)
                {
                    ServerLog.LogMessage("Starting...");
                    _serverThread = new Thread(ServerProcess);
                    if (_socket != null)
                    {
                        _socket.Close();
                    }

                    _socket = new UdpClient(CMBrowsingProtocol.UDP_PORT, AddressFamily.InterNetwork);
                    _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
          
                    _serverThread.Start();
                }
                return true;
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, false);
            }

            return false;
        }        

        /// <summary>
        /// Clearing the flag and setting the event makes ServerProcess leave its wait. Closing the
        /// socket ends a pending receive, whose callback sees ObjectDisposedException and returns
        /// quietly. A thread still running after THREAD_TIMEOUT is aborted and then joined without
        /// limit. Returns true even when no thread was running.
        /// </summary>
        public bool Stop()
        {
            _bRun = false;

            try
            {
                _stopEvent.Set();

                if (_serverThread != null && _serverThread.IsAlive)
                {
                    ServerLog.LogMessage("Stopping...");
                    if (_socket != null)
                    {
                        _socket.Close();
                        _socket = null;
                    }

                    if (_serverThread != null && _serverThread.ThreadState != ThreadState.Stopped)
                    {
                        if (!_serverThread.Join(THREAD_TIMEOUT))
                        {
                            _serverThread.Abort();
                            _serverThread.Join();
                        }
                    }
                }
                return true;
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, false);
            }

            return false;
        }

        /// <summary>
        /// Requests carrying the REMOTE_ADMIN model are dropped before logging. EXIT_DAEMON packets
        /// and all-zero serials are logged but not registered. Models starting with "WTC", in any
        /// case, log their version in the reversed CE5 byte order. Parse exceptions reach the
        /// callback's handlers.
        /// </summary>
        private static void ProcessUDPDiscovery(IPEndPoint remoteEP, byte[] data)
        {
            CMProduct product = CMProduct.Parse(data);
            if (product != null)
            {
                StringBuilder builder = new StringBuilder(string.Format("({0}) Product Type: {1}", remoteEP.Address, product.Model));

                builder.Append("\n  MAC: ");
                builder.Append(product.MAC);
                builder.Append("\n  DHCP: ");
                builder.Append(product.DHCP);
                builder.Append("\n  Flags: ");
                builder.Append(product.Flags.ToString("X:08"));
                builder.Append("\n  HwVer: ");
                builder.Append(product.HwVer.ToString());
                builder.Append("\n  IP: ");
                builder.Append(product.IP.ToString());
                builder.Append("\n  Host Name: ");
                builder.Append(product.Name);
                builder.Append("\n  Port: ");
                builder.Append(product.Port.ToString());
                builder.Append("\n  Serial: ");
                builder.Append(product.Serial);
                builder.Append("\n  Version: ");

                if (product.Model.StartsWith("WTC", StringComparison.OrdinalIgnoreCase))
                {
                    builder.Append(product.GetCE5Version());
                }
                else
                {
                    builder.Append(product.GetVersion());
                }

                if (!product.Model.EqualsIgnoreCase(CMBrowsingProtocol.REMOTE_ADMIN))
                {
                    ServerLog.LogDebug(builder.ToString());
                    if (!product.Model.EqualsIgnoreCase(CMBrowsingProtocol.EXIT_DAEMON) &&
                        !product.Serial.Equals("0000000000000000"))
                    {
                        ServerLog.LogDebug("Product packet: {0}, {1}", product.Serial, remoteEP.Address);
                        MgrDiscovery.RegisterNxc(remoteEP.Address, product);
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for the receive posted by ServerProcess, which passes the socket as
        /// the async state. Packets from the server's own address, such as its own requests, are
        /// ignored.
        /// </summary>
        private void UdpDiscoveryCallback(IAsyncResult ar)
        {
            byte[] data = null;
            IPEndPoint ep = null;

            UdpClient client = (UdpClient)ar.AsyncState;
            try
            {
                if ((data = client.EndReceive(ar, ref ep)) != null && ep != null && (!_hostAddress.Equals(ep.Address)))
                {
                    ServerLog.LogDebug("Received a discovery packet from {0}.", ep.Address);

                    // A packet is dropped while an earlier one from the same address is still
                    // recorded and that record is at most _timeout ms old; an older record is
                    // overwritten and the packet is processed. E.g. with _timeout 5000, a second
                    // packet arriving 2 s after the first, while the first is still being handled,
                    // is dropped.
                    lock (_processingList)
                    {
                        if (_processingList.ContainsKey(ep.Address))
                        {
                            if ((DateTime.Now - _processingList[ep.Address]).TotalMilliseconds <= _timeout)
                            {
                                return;
                            }
                        }
                        _processingList[ep.Address] = DateTime.Now;
                    }

                    ProcessUDPDiscovery(ep, data);

                    // The record is removed only when processing returns normally. If it throws,
                    // the record stays and blocks that address until it is older than _timeout.
                    lock (_processingList)
                    {
                        if (_processingList.ContainsKey(ep.Address))
                        {
                            _processingList.Remove(ep.Address);
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ThreadAbortException) //Stoping the service generates a ThreadAbortException.
            {
            }
            catch (SocketException ex)
            {
                // On a UDP socket, ConnectionReset reports an ICMP error from an earlier send, so
                // it is dropped without logging.
                if (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    return;
                }
                ServerLog.LogException(ex, true, "(SocketError: {0})", ex.SocketErrorCode);
            }
            catch (Exception aEx)
            {
                ServerLog.LogException(aEx, true);
            }
        }

        /// <summary>
        /// Runs on the thread made by Start. Each pass posts one receive and blocks until the stop
        /// event (index 0) or that receive completes, so only one receive is outstanding at a time.
        /// ConnectionReset retries; any other failure logs and ends the loop, leaving the listener
        /// stopped until Start runs again.
        /// </summary>
        private void ServerProcess()
        {
            IAsyncResult ar = null;

            ServerLog.LogMessage("Started.");

            while (_bRun)
            {
                try
                {
                    ar = _socket.BeginReceive(UdpDiscoveryCallback, _socket);

                    if (WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, ar.AsyncWaitHandle }) == 0)
                    {
                        break;
                    }
                }              
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.ConnectionReset)
                    {
                        continue;
                    }
                    ServerLog.LogException(ex, true);
                    break;
                }                
                catch (ThreadAbortException) //Stoping the service generates a ThreadAbortException.
                {
                    break;
                }
                catch (Exception aEx)
                {
                    ServerLog.LogException(aEx, true);
                    break;
                }                
            }

            ServerLog.LogMessage("Stopped.");
        }

        /// <summary>
        /// Discovers a thin client unit at the specified IP Address.
        /// </summary>
        /// <param name="address">IP Address</param>
        public static void DiscoverUDP(string address)
        {
            // Sends one request to the UDP discovery port through the listener's socket, so Start
            // must already have run. The reply is handled by UdpDiscoveryCallback, not here. An
            // unparsable address or a null socket ends in the general catch and is logged.
            IPEndPoint remoteEP = null;
            byte[] data = null;

            try
            {
                remoteEP = new IPEndPoint(IPAddress.Parse(address), CMBrowsingProtocol.UDP_PORT);
                data = CMProduct.BuildRequestPacket(_hostname, _hostAddress);
                _socket.Send(data, data.Length, remoteEP);
            }            
            catch (SocketException ex)
            {
                ServerLog.LogError("({0}) SocketError: {1} : {2}", address, ex.SocketErrorCode, ex.Message);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception aEx)
            {
                ServerLog.LogError("({0}) {1}", address, aEx);
            }
        }

        /// <summary>
        /// Discovers a thin client unit at the specified IP Address.
        /// </summary>
        /// <param name="address">IP Address</param>
        public static void DiscoverTCP(string address)
        {
            // Probes one address over its own TCP connection and registers the unit directly; it
            // does not need the listener, only the host name and address set by the constructor.
            // The connect timeout is read fresh from settings on each call, unlike _timeout.
            TcpClient tcpClient = null;
            IPAddress ip = null;
            CMProduct product = null;
            byte[] requestPacket;
            byte[] data = new byte[512];
            IAsyncResult connResult;

            try
            {
                ip = IPAddress.Parse(address);
                tcpClient = new TcpClient(AddressFamily.InterNetwork);
                connResult = tcpClient.BeginConnect(ip, CMBrowsingProtocol.TCP_PORT, null, null);

                //Wait for the discovery timeout to try and connect.
                if (connResult.AsyncWaitHandle.WaitOne(MgrSettings.Instance.DiscoveryTimeout, false))
                {
                    // A true WaitOne only means the attempt finished, whether it succeeded or
                    // failed, so Connected is checked before writing.
                    if (tcpClient.Connected)
                    {
                        requestPacket = CMProduct.BuildRequestPacket(_hostname, _hostAddress);
                        NetworkStream stream = tcpClient.GetStream();
                        stream.Write(requestPacket, 0, requestPacket.Length);
                        // A single Read into the 512-byte buffer, of which Parse uses the first 88
                        // bytes. If nothing arrives the buffer stays zeroed and parses with an
                        // all-zero serial, so the unit is not registered.
                        stream.Read(data, 0, data.Length);

                        // Unlike the UDP path, these model comparisons are case-sensitive.
                        if ((product = CMProduct.Parse(data)) != null &&
                            !product.Model.Equals(CMBrowsingProtocol.REMOTE_ADMIN) &&
                            !product.Model.Equals(CMBrowsingProtocol.EXIT_DAEMON) &&
                            !product.Serial.Equals("0000000000000000"))
                        {
                            ServerLog.LogDebug("Found client at " + address);
                            MgrDiscovery.RegisterNxc(ip, product);                           
                        }
                    }
                    // Called only once the connect attempt has finished, so it does not wait.
                    // Connect failures surface here as SocketException. An attempt still pending
                    // at the timeout is abandoned by the Close in the finally block.
                    tcpClient.EndConnect(connResult);
                }
            }         
            catch (IOException ex)
            {
                // Write and Read failures arrive as an IOException wrapping a SocketException.
                // Refused, timed-out and host-down are logged at debug level; unreachable and
                // other codes are logged as warnings.
                if (typeof(SocketException) == ex.InnerException.GetType())
                {
                    switch ((ex.InnerException as SocketException).SocketErrorCode)
                    {
                        case SocketError.HostUnreachable:
                            ServerLog.LogWarning("({0}) Host unreachable.", address);
                            break;
                        case SocketError.ConnectionRefused:
                            ServerLog.LogDebug("({0}) Connection refused.", address);
                            break;
                        case SocketError.TimedOut:
                            ServerLog.LogDebug("({0}) Timed out.", address);
                            break;
                        case SocketError.HostDown:
                            ServerLog.LogDebug("({0}) Host down.", address);
                            break;
                        default:
                            ServerLog.LogWarning("({0}) {1}", address, ex);
                            break;
                    }
                }
                else
                {
                    ServerLog.LogError("({0}) {1}", address, ex);
                }
            }
            catch (SocketException ex)
            {
                // Connect failures from EndConnect; refused and host-down are not logged at all.
                switch (ex.SocketErrorCode)
                {
                    case SocketError.HostUnreachable:
                        ServerLog.LogWarning("({0}) Host unreachable.", address);
                        break;
                    case SocketError.TimedOut:
                        ServerLog.LogDebug("({0}) Timed out.", address);
                        break;
                    case SocketError.ConnectionRefused:
                        break;
                    case SocketError.HostDown:
                        break;
                    default:
                        ServerLog.LogWarning("({0}) {1}", address, ex);
                        break;
                }
            }
            catch (ThreadAbortException)
            {
                ServerLog.LogDebug("({0}) Aborted.", address);
            }
            catch (Exception aEx)
            {
                ServerLog.LogError("({0}) {1}", address, aEx);
            }
            finally
            {
                // Runs on every path, which also abandons a connect attempt still pending at the
                // timeout.
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
            }
        }
    }
}
