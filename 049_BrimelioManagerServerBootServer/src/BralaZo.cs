/*
 * Static controller for the boot services, with all of its state in static fields shared by these
 * methods and the command thread. Init loads settings, checks the chosen network adapter, prepares
 * the TFTP server when it is enabled and the PXE server, and opens the command socket. Start
 * initializes on demand, starts both servers and runs Execute on a background thread. Execute
 * rebinds the socket to loopback and enters ServerProcess, which applies received BootServerCmd
 * datagrams to the PXE MAC filter until _bRun is cleared. Stop clears _bRun, closes the socket to
 * end the blocked receive, waits for the thread and then stops PXE and TFTP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.BootServer
{
    public static class BralaZo
    {
        public const int CMD_PORT = 3000;
        /// <summary>
        /// Milliseconds that Stop passes to Join while it waits for the command thread.
        /// </summary>
        private const int THREAD_TIMEOUT = 30000;

        #region Variables

        static TftpServer _tftpServer = null;
        static PxeServer _pxeServer = null;

        static private int _port = CMD_PORT;
        static private IPAddress _hostIpAddress = IPAddress.Any;
        static private IPAddress _hostSubnetMask = IPAddress.Any;
        static private UdpClient _socket = null;
        static private bool _bRun = false;
        static private Thread _serverThread = null;

        static private bool _bInit = false;

        public static bool Initialized { get { return _bInit; } }
        public static bool Enabled { get { return MgrSettings.Instance.BootServerEnabled; } }
        /// <summary>
        /// Running reflects only the PXE server, and the MAC filter methods act only while it is
        /// true.
        /// </summary>
        public static bool Running { get { return _pxeServer != null && _pxeServer.Running; } }
        public static bool TftpRunning { get { return _tftpServer != null && _tftpServer.Running; } }

        #endregion

        #region Basics

        /// <summary>
        /// Returns true only after every step has succeeded. On any exception the error is logged
        /// and _bInit stays false, so a later Start or Execute calls Init again.
        /// </summary>
        public static bool Init()
        {
            MgrSettings settings = MgrSettings.Instance;
            NetAdapter netAdapter = null;
            int mtu = 0;

            try
            {
                #region Set variables from settings

                settings.Load();
                netAdapter = NetAdapter.GetNetworkAdapter(settings.SelectedNetAdapter.Id);
                if (netAdapter == null)
                {
                    BootServerLog.LogError("The specified network adapter is invalid (null).");
                    return false;
                }

                if (!netAdapter.NetworkInterface.Supports(NetworkInterfaceComponent.IPv4))
                {
                    BootServerLog.LogError("The specified network adapter ({0}) does not support IPv4", netAdapter.DisplayString);
                    return false;
                }

                _hostIpAddress = settings.SelectedNetAdapter.IpAddress;
                _hostSubnetMask = settings.SelectedNetAdapter.SubnetMask;

                #endregion

                if (settings.TFTPServerEnabled)
                {
                    // An empty host or "localhost" (in any case) means the adapter's own IPv4
                    // address. Anything else must parse as an IP address, or Init fails through
                    // the catch.
                    IPAddress hostAddress = (settings.TFTPHost.IsEmpty() || settings.TFTPHost.EqualsIgnoreCase("localhost"))
                        ? _hostIpAddress : IPAddress.Parse(settings.TFTPHost);

                    // A configured MTU below MgrSettings.MINIMUM_MTU, such as 0, falls back to the
                    // adapter's IPv4 MTU (e.g. 1500 on a typical Ethernet adapter); otherwise the
                    // setting is used as is.
                    if (settings.TFTPMtu < MgrSettings.MINIMUM_MTU)
                        mtu = netAdapter.NetworkInterface.GetIPProperties().GetIPv4Properties().Mtu;
                    else
                        mtu = settings.TFTPMtu;

                    _tftpServer = TftpServer.Instance;
                    _tftpServer.Init(hostAddress, mtu, settings.TFTPAllowWrite, settings.TFTPAllowOverwrite,
                        settings.TFTPRootPath, settings.TFTPTimeout);
                }

                _pxeServer = PxeServer.Instance;
                _pxeServer.Init(_hostIpAddress, _hostSubnetMask, settings.PXEBootfile, settings.PXEEfiBootfile, settings.PXEMenuDelay);

                // This socket holds CMD_PORT until Execute closes it and binds the loopback
                // socket.
                _socket = new UdpClient(CMD_PORT, AddressFamily.InterNetwork);

                return _bInit = true;
            }
            catch (Exception e) { BootServerLog.LogException(e, true); }

            return false;
        }

        public static bool Start()
        {
            try
            {
                if (!Enabled) return false;

                if (!Initialized && !Init()) return false;

                if (_tftpServer != null &&
                    !_tftpServer.Running && !_tftpServer.Start()) return false;

                if (_pxeServer != null &&
                    !_pxeServer.Running && !_pxeServer.Start()) return false;

                // The command loop (Execute) runs on the thread that Stop ends.
                if (_serverThread == null || !_serverThread.IsAlive)
                {
                    // A new thread is created only when none exists or the previous one has ended,
                    // so repeated Start calls do not run two command loops. IsBackground keeps the
                    // thread from holding the process open.
                    _serverThread = new Thread(() => Execute()) { IsBackground = true };
                    _serverThread.Start();
                }

                return true;
            }
            catch (Exception e) { BootServerLog.LogException(e, false); }
            return false;
        }

        /// <summary>
        /// Runs the command loop on the calling thread and returns only after ServerProcess ends,
        /// either through a STOP command or through Stop clearing _bRun.
        /// </summary>
        public static bool Execute()
        {
            try
            {
                if (!Initialized) Init();

                // ServerProcess loops while this flag is true; Stop and the STOP command clear it.
                _bRun = true;

                if (_tftpServer != null &&
                    !_tftpServer.Running && !_tftpServer.Start()) return false;

                if (_pxeServer != null &&
                    !_pxeServer.Running && !_pxeServer.Start()) return false;

                BootServerLog.LogMessage("Starting...");

                // Closes the socket that Init opened on CMD_PORT before binding the loopback
                // endpoint, so the command port then receives only datagrams sent from the local
                // machine.
                if (_socket != null) _socket.Close();
                _socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, _port));

                ServerProcess();

                return true;
            }
            catch (Exception e) { BootServerLog.LogException(e, false); }

            return false;
        }

        public static bool Stop()
        {
            // Cleared first so that ServerProcess leaves its loop as soon as its current Receive
            // returns or fails.
            _bRun = false;
            try
            {
                if (_serverThread != null && _serverThread.IsAlive)
                {
                    BootServerLog.LogMessage("Stopping...");
                    // Closing the socket makes the Receive blocked in ServerProcess throw, and
                    // because _bRun is already false the loop then ends.
                    if (_socket != null)
                    {
                        _socket.Close();
                        _socket = null;
                    }

                    if (_serverThread != null && _serverThread.ThreadState != ThreadState.Stopped
                        && _serverThread.Join(THREAD_TIMEOUT))
                    {
                        _serverThread.Abort();
                        _serverThread.Join();
                    }
                    BootServerLog.LogMessage("Stopped.");
                }

                // When the boot server is disabled in settings, Stop returns false at this point
                // without stopping the PXE or TFTP server.
                if (!Enabled) return false;

                // PXE is stopped before TFTP, and a failed PXE stop returns false with TFTP left
                // running.
                if (Running && !_pxeServer.Stop())
                    return false;

                if (TftpRunning && !_tftpServer.Stop())
                    return false;

                return true;
            }
            catch (Exception e) { BootServerLog.LogException(e, false); }

            return false;
        }

        #endregion

        static private void ServerProcess()
        {
            IPEndPoint remoteEP = null;
            BootServerLog.LogMessage("Started.");

            while (_bRun)
            {
                try
                {
                    // Receive blocks until a datagram arrives on the loopback socket, and the
                    // whole datagram is parsed as one command.
                    BootServerCmd cmd = BootServerCmd.Parse(_socket.Receive(ref remoteEP));
                    // WOL and unrecognized type bytes match no case and are ignored.
                    switch (cmd.type)
                    {
                        // STOP ends only this loop; the PXE and TFTP servers keep running.
                        case BootServerCmd.Type.STOP:
                            _bRun = false;
                            break;

                        case BootServerCmd.Type.ADD_MAC:
                            AddMac(cmd.AddressString);
                            break;

                        case BootServerCmd.Type.RM_MAC:
                            RemoveMac(cmd.AddressString);
                            break;

                        case BootServerCmd.Type.CLR_FILTER:
                            ClearFilter();
                            break;
                    }
                }
                catch (SocketException se)
                {
                    // Interrupted system call:
                    if (se.ErrorCode == 10004) break;

                    // Other socket errors are logged, and the loop goes on while _bRun is true.
                    BootServerLog.LogException(se, false);
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception e) { BootServerLog.LogException(e, false); }
            }

            BootServerLog.LogMessage("Stopped.");
        }

        #region MAC Filter

        /// <summary>
        /// Each filter method does nothing while the PXE server is not running, so commands
        /// received before it starts have no effect.
        /// </summary>
        public static void ClearFilter()
        {
            if (Running) _pxeServer.MACFilter.Clear();
        }

        /// <summary>
        /// When called from ServerProcess, the string is the PhysicalAddress.ToString form, e.g.
        /// 001A2B3C4D5E, which NetUtils.ParseMAC turns back into an address.
        /// </summary>
        public static void AddMac(string mac)
        {
            if (Running)
            {
                PhysicalAddress pa = NetUtils.ParseMAC(mac);
                _pxeServer.MACFilter.Add(pa);
            }
        }

        public static void RemoveMac(string mac)
        {
            if (Running)
            {
                PhysicalAddress pa = NetUtils.ParseMAC(mac);
                _pxeServer.MACFilter.Remove(pa);
            }
        }

        #endregion
    }
}
