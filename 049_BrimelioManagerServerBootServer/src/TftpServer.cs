using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.BootServer
{
    /// <summary>
    /// Listens for TFTP read and write requests and hands each one to TftpSession, which answers
    /// it from its own socket. Holds the settings that every session reads.
    /// </summary>
    public class TftpServer
    {
        private const int THREAD_TIMEOUT = 30000;

        // singleton pattern
        private static TftpServer _instance = null;
        private TftpServer() { }

        private UdpClient _socket = null;
        private Thread _serverThread = null;
        private bool _bRun = false;

        public IPAddress HostIPAddress { get; private set; } = IPAddress.Any;
        public int Port { get; set; } = TFTP.DEFAULT_PORT;
        public int MTU { get; private set; } = TFTP.ETHERNET_MTU;
        public bool DontFragment { get; set; } = true;
        /// <summary>
        /// Milliseconds, from the TFTPTimeout setting.
        /// </summary>
        public int ResponseTimeout { get; private set; } = 3000;
        public int MaxRetries { get; set; } = 6;
        public bool AllowWrite { get; private set; } = false;
        public bool AllowOverwrite { get; private set; } = false;
        public string RootPath { get; private set; } = "";

        public bool Running { get { return ((_serverThread != null) && (_serverThread.IsAlive)); } }

        public static TftpServer Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new TftpServer();
                }
                return _instance;
            }
        }

        public bool Init(IPAddress hostAddress, int mtu, bool allowWrite, bool allowOverwrite, string rootPath, int timeout)
        {
            HostIPAddress = hostAddress;
            MTU = mtu;
            AllowWrite = allowWrite;
            AllowOverwrite = allowOverwrite;
            RootPath = rootPath;
            ResponseTimeout = timeout;
            TftpSession.Server = this;
            return true;
        }

        public bool Start()
        {
            try
            {
                if (Running) return true;

                BootServerLog.LogMessage("Starting TFTP server...");
                Directory.CreateDirectory(RootPath);

                _socket = new UdpClient(new IPEndPoint(HostIPAddress, Port));
                _bRun = true;
                _serverThread = new Thread(ServerProcess) { IsBackground = true };
                _serverThread.Start();
                BootServerLog.LogMessage("TFTP Local EndPoint: '{0}', Root: '{1}'", _socket.Client.LocalEndPoint, RootPath);
                return true;
            }
            catch (Exception e)
            {
                BootServerLog.LogException(e, false);
            }
            return false;
        }

        public bool Stop()
        {
            _bRun = false;
            try
            {
                if (_socket != null)
                {
                    _socket.Close();
                    _socket = null;
                }
                if (_serverThread != null && _serverThread.IsAlive && !_serverThread.Join(THREAD_TIMEOUT))
                {
                    _serverThread.Abort();
                    _serverThread.Join();
                }
                BootServerLog.LogMessage("TFTP server stopped.");
                return true;
            }
            catch (Exception e)
            {
                BootServerLog.LogException(e, false);
            }
            return false;
        }

        private void ServerProcess()
        {
            IPEndPoint remoteEP = null;

            while (_bRun)
            {
                try
                {
                    byte[] packet = _socket.Receive(ref remoteEP);

                    if (!AllowWrite && TFTP.ReadOpCode(packet) == TFTP.OpCode.WriteRequest)
                    {
                        BootServerLog.LogWarning("Receive From: {0} - Write requests are not allowed.", remoteEP);
                        TftpSession.SendPacket(TFTP.BuildErrorPacket(TFTP.ErrorCode.AccessViolation), _socket, remoteEP);
                        continue;
                    }

                    TftpSession.ProcessServerRequest(packet, remoteEP);
                }
                catch (Exception e)
                {
                    // Closing the socket in Stop ends the blocking receive.
                    if (!_bRun) break;
                    BootServerLog.LogException(e, false);
                }
            }
        }
    }
}
