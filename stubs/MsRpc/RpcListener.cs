// Stand-in for the native RPC server interface (MS-RPC over rpcrt4) through which the agents on
// thin clients report their events to MgrRpcServer. Here the interface is a TCP endpoint on every
// address, as the RPC runtime's TCP endpoint is: one line per call, "<Event> <host>", where
// Event is Startup, Logon, Logoff, Shutdown, PushConfig, PullConfig or RegisterClient; the
// answer is "OK" or "ERROR <message>".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.XtcServer
{
    public class RpcListener
    {
        private readonly int _port;
        private TcpListener _listener;

        public RpcListener(int port)
        {
            _port = port;
        }

        /// <summary>
        /// Blocks, serving each connection on a thread of its own (as the RPC runtime serves calls
        /// at once), until Rpcrt4.RpcMgmtStopServerListening.
        /// </summary>
        public void Listen()
        {
            try
            {
                _listener = new TcpListener(IPAddress.Any, _port);
                _listener.Start();
                Rpcrt4.Listening = this;
                ServerLog.LogMessage("MgrRpcServer listening on {0}.", _listener.LocalEndpoint);

                while (true)
                {
                    TcpClient accepted = _listener.AcceptTcpClient();
                    new Thread(() => Serve(accepted)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex)
            {
                // Stopping the listener ends the wait for a call.
                if (Rpcrt4.Listening == this)
                    ServerLog.LogException(ex, true, "(MgrRpcServer port {0})", _port);
            }
            finally
            {
                if (Rpcrt4.Listening == this) Rpcrt4.Listening = null;
            }
        }

        private static void Serve(TcpClient accepted)
        {
            try
            {
                using (TcpClient client = accepted)
                using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\n" })
                {
                    client.ReceiveTimeout = MgrRpcServer.g_iRpcTimeout;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(Call(line.Trim()));
                    }
                }
            }
            catch (IOException)
            {
                // The caller went away or stayed silent past the timeout.
            }
        }

        internal void StopListening()
        {
            Rpcrt4.Listening = null;
            _listener?.Stop();
        }

        private static string Call(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 2);
            if (parts.Length < 2 || parts[1].Trim().Length == 0)
                return "ERROR host missing";

            string host = parts[1].Trim();
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "startup": MgrRpcServer.ProcessStartup(host); break;
                    case "logon": MgrRpcServer.ProcessLogon(host); break;
                    case "logoff": MgrRpcServer.ProcessLogoff(host); break;
                    case "shutdown": MgrRpcServer.ProcessShutdown(host); break;
                    case "pushconfig": MgrRpcServer.PushConfig(host); break;
                    case "pullconfig": MgrRpcServer.PullConfig(host); break;
                    case "registerclient": MgrRpcServer.RegisterClient(host); break;
                    default: return "ERROR unknown call " + parts[0];
                }
                return "OK";
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true, "(MgrRpcServer call '{0}')", line);
                return "ERROR " + ex.Message;
            }
        }
    }
}
