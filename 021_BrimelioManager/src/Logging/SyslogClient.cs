using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Logging
{
    /// <summary>
    /// Send log messages to syslog server
    /// INFO | WARN | ERR | DBG
    /// </summary>
    public class SyslogClient
    {
        /// <summary>
        /// Standard UDP syslog port.
        /// </summary>
        private static int SYSLOG_PORT = 514;

        private bool bRun;
        private IPEndPoint localEndPoint;
        private IPEndPoint remoteEndPoint;

        private System.Net.Sockets.Socket socket;

        private static Level DefaultLevel = Level.Info;
        public static bool DebugLogging { get { return DefaultLevel == Level.Debug; } }

        public SyslogClient(IPAddress host)
        {
            localEndPoint = new IPEndPoint(IPAddress.Any, 0);
            remoteEndPoint = new IPEndPoint(host, SYSLOG_PORT);

            // IPv4 UDP socket bound to any local address with a system-chosen port (port 0).
            socket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(localEndPoint);

            bRun = true;
        }

        /// <summary>
        /// Reads the level once from the 32-bit registry view of HKLM. If the key is missing, the
        /// exception is caught and the level stays Info.
        /// </summary>
        static SyslogClient()
        {
            // Get Default Debug Level
            try
            {
                using (var key = RegistryKey
                        .OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                        .OpenSubKey(@"SOFTWARE\telveNia\MgrService"))
                {
                    // Falls back to Info when the value is absent.
                    DefaultLevel = (Level)key.GetValue("LoggingLevel", (int)Level.Info);
                }
            }
            catch { /* Logging Service will handle debug logging */ }
        }

        /// <summary>
        /// 발송한다.
        /// </summary>
        /// <param name="facility">메세지 출처 구분</param>
        /// <param name="level">메세지 상태 구분</param>
        /// <param name="msg">발송할 메세지</param>
        public void SendMsg(Facility facility, Level level, string msg)
        {
            // Sends nothing unless the socket was set up, and any send failure is swallowed.
            if (bRun)
            {
                try
                {
                    // Only levels ordered at or before DefaultLevel go out, so Debug lines need
                    // LoggingLevel set to Debug.
                    if (level <= DefaultLevel)
                    {
                        // Local time as month-day-year, with milliseconds after a colon, then
                        // "<Level>" and the message.
                        var strBuff = $"{DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss:fff")} <{level.GetName()}> {msg}";
                        // ASCII encoding turns every non-ASCII character into '?'.
                        socket.SendTo(Encoding.ASCII.GetBytes(strBuff), remoteEndPoint);           // RFC 5425 says UTF-8 is allowed for syslog 
                    }
                }
                catch { }
            }
        }
    }
}
