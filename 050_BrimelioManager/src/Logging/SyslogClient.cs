/*
 * Sends log lines as UDP datagrams to port 514 on a given host, and drops those less severe than a
 * threshold. The threshold is read once from the registry in the static constructor. It is shared
 * by all instances and by DebugLogging, while each instance binds its own socket. Each datagram is
 * ASCII text: a local timestamp, the level name in angle brackets, then the message.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;

namespace Brimelio.Manager.Logging
{
    public class SyslogClient
    {
        private static readonly int SYSLOG_PORT = 514;

        private const string
            REG_SRV_KEY = "SOFTWARE\\telveNia\\MgrService",
            REG_LOGGING_LEVEL_VALUE = "LoggingLevel"
            ;

		private bool bRun;
		private IPEndPoint localEndPoint;
		private IPEndPoint remoteEndPoint;
		private Socket socket;

        /// <summary>
        /// Stays Warning unless the registry supplies another value; DebugLogging is true only when
        /// it is Debug.
        /// </summary>
        private static Level DefaultLevel = Level.Warning;

        public static Boolean DebugLogging
        {
            get
            {
                return DefaultLevel == Level.Debug;
            }
        }

        static SyslogClient()
        {
            try
            {
                // If the key is absent, key is null and the call throws, so the catch leaves
                // Warning in place; the same happens when the value cannot be cast to Level.
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SRV_KEY))
                    DefaultLevel = (Level)key.GetValue(REG_LOGGING_LEVEL_VALUE, Level.Warning);
            }
            catch
            {
            }
        }

        public SyslogClient(IPAddress host)
        {
            // Creat endpoints
            localEndPoint = new IPEndPoint(IPAddress.Any, 0);
            remoteEndPoint = new IPEndPoint(host, SYSLOG_PORT);

            // Create the socket
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(localEndPoint);

            bRun = true;
        }

        public void SendMsg(Facility facility, Level level, string msg)
        {
            if (bRun)
            {
                try
                {
                    // With the default threshold Warning (4), an Error (3) is sent and an Info (6)
                    // is dropped.
                    if (level <= DefaultLevel)
                    {
                        string log = string.Format("{0} <{1}> {2}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss:fff"), level.ToString(), msg);

                        socket.SendTo(Encoding.ASCII.GetBytes(log), remoteEndPoint);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
