// Stand-in for the discovery side of the agent on a thin client (the device): it answers the
// manager's discovery request on UDP for the devices of this machine (see XtcRemoting.cs; a device
// is a folder <devices>/<loopback address>_<port>). Request: "XTCR", version 1, type 'M' (manager), "DC";
// answer: "XTCR", version 1, type 'A' (XTC agent; or the type given, e.g. 'W' for a WTC agent), "RR" (register request), sent to the
// manager's discovery port.
// The manager listens on the same port of this machine (on all addresses), and the device holds
// the port on its own loopback address from its constructor for its life: it answers to the loopback broadcast address,
// which reaches the manager's socket but no socket bound to one address (as the device's are).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Brimelio.Manager.PelteVel
{
    public sealed class XtcDiscoveryResponder : IDisposable
    {
        private static readonly byte[] Request = Encoding.ASCII.GetBytes("XTCR\u0001MDC");
        private readonly byte[] Answer;
        internal static readonly IPAddress LoopbackBroadcast = IPAddress.Parse("127.255.255.255");
        private readonly int _port;
        private readonly IPAddress _address;
        private readonly Thread _thread;
        private volatile bool _run = true;
        private readonly UdpClient _listener = new UdpClient(AddressFamily.InterNetwork);

        /// <summary>
        /// Answers on port, the manager's discovery port (its BroadcastDiscoveryPort setting), for the
        /// devices at address (a loopback address; 127.0.0.1 when not given) as agents of type.
        /// </summary>
        public XtcDiscoveryResponder(int port, IPAddress address = null, char type = 'A')
        {
            Answer = Encoding.ASCII.GetBytes("XTCR\u0001" + type + "RR");
            _port = port;
            _address = address ?? IPAddress.Loopback;
            // The port is held before the constructor returns, so a request sent after it is not missed.
            _listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Client.Bind(new IPEndPoint(_address, _port));
            _listener.Client.ReceiveTimeout = 300;
            _listener.EnableBroadcast = true;
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>
        /// Number of requests answered.
        /// </summary>
        public int Answered { get; private set; }

        private void Run()
        {
            using (var listener = _listener)
            {
                while (_run)
                {
                    IPEndPoint from = null;
                    byte[] data;
                    try
                    {
                        data = listener.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }
                    if (!IsRequest(data) || !System.IO.Directory.Exists(XtcRemoting.DevicesRoot)
                        || System.IO.Directory.GetDirectories(XtcRemoting.DevicesRoot, _address + "_*").Length == 0)
                        continue;
                    listener.Send(Answer, Answer.Length, new IPEndPoint(LoopbackBroadcast, _port));
                    Answered++;
                }
            }
        }

        /// <summary>
        /// Tells the manager (on this machine, at its discovery port) that the device at address goes down:
        /// the discovery notice "OF" of an agent of type, sent as the answers are; the device is gone a moment later.
        /// </summary>
        public static void SendOffline(IPAddress address, int port, char type = 'A')
        {
            byte[] offline = Encoding.ASCII.GetBytes("XTCR\u0001" + type + "OF");
            using (var udp = new UdpClient(new IPEndPoint(address, 0)) { EnableBroadcast = true })
                udp.Send(offline, offline.Length, new IPEndPoint(LoopbackBroadcast, port));
            Thread.Sleep(200);
        }

        private static bool IsRequest(byte[] data)
        {
            if (data == null || data.Length != Request.Length)
                return false;
            for (int i = 0; i < data.Length; i++)
                if (data[i] != Request[i])
                    return false;
            return true;
        }

        public void Dispose()
        {
            _run = false;
            _thread.Join();
        }
    }
}
