using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Brimelio.Manager.Server.BootServer;
using Xunit;

namespace BootServer.Tests
{
    /// <summary>
    /// Starts the boot server the way MgrRecovery does (BralaZo.Start), with a MgrSettings.json
    /// that selects the loopback adapter and puts the TFTP root in a temporary folder, and talks
    /// TFTP to it from a raw UDP socket on 127.0.0.1.
    /// </summary>
    public class TftpTests : IDisposable
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "bootsrv-" + Guid.NewGuid().ToString("N"));
        private static readonly string Root = Path.Combine(Dir, "TFTPRoot");

        static TftpTests()
        {
            Directory.CreateDirectory(Root);
            Directory.SetCurrentDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "MgrSettings.json"),
                "{ \"SelectedNetworkAdapter\": \"lo\", \"BootServerEnabled\": true, \"TFTPEnabled\": true, " +
                "\"TFTPHost\": \"127.0.0.1\", \"TFTPMtu\": 1500, \"TFTPTimeout\": 2000, " +
                "\"TFTPRootPath\": \"" + Root.Replace("\\", "\\\\") + "\" }");
        }

        public TftpTests()
        {
            Assert.True(BralaZo.Start());
            Assert.True(BralaZo.TftpRunning);
        }

        public void Dispose()
        {
            BralaZo.Stop();
        }

        private static byte[] ReadRequest(string name)
        {
            return TFTP.BuildRequestPacket(TFTP.OpCode.ReadRequest, name, TFTP.TransferMode.Octet, -1, -1, -1L);
        }

        [Fact]
        public void ServesFileToClientInBlocks()
        {
            // 700 bytes: one full 512-byte block and a short last block.
            byte[] content = Encoding.ASCII.GetBytes(new string('x', 512) + new string('y', 188));
            File.WriteAllBytes(Path.Combine(Root, "boot.img"), content);

            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 5000;
                client.Send(ReadRequest("/boot.img"), ReadRequest("/boot.img").Length, new IPEndPoint(IPAddress.Loopback, TFTP.DEFAULT_PORT));

                MemoryStream received = new MemoryStream();
                IPEndPoint server = null;
                for (int expected = 1; ; expected++)
                {
                    byte[] packet = client.Receive(ref server);
                    Assert.Equal(TFTP.OpCode.Data, TFTP.ReadOpCode(packet));
                    Assert.Equal(expected, TFTP.ReadBlockId(packet));
                    // The transfer runs from the session's own port, not port 69.
                    Assert.NotEqual(TFTP.DEFAULT_PORT, server.Port);
                    received.Write(packet, 4, packet.Length - 4);
                    client.Send(TFTP.BuildAckPacket(expected), 4, server);
                    if (packet.Length - 4 < TFTP.DEFAULT_BLOCK_SIZE) break;
                }
                Assert.Equal(content, received.ToArray());
            }
        }

        [Fact]
        public void RefusesPathOutsideRootAndWriteRequests()
        {
            File.WriteAllText(Path.Combine(Dir, "secret.txt"), "outside the root");

            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 5000;
                IPEndPoint tftp = new IPEndPoint(IPAddress.Loopback, TFTP.DEFAULT_PORT);
                IPEndPoint from = null;

                byte[] request = ReadRequest("../secret.txt");
                client.Send(request, request.Length, tftp);
                Assert.Equal(TFTP.ErrorCode.AccessViolation, TFTP.ReadErrorCode(client.Receive(ref from)));

                // TFTPAllowWrite is off by default.
                request = TFTP.BuildRequestPacket(TFTP.OpCode.WriteRequest, "new.bin", TFTP.TransferMode.Octet, -1, -1, -1L);
                client.Send(request, request.Length, tftp);
                Assert.Equal(TFTP.ErrorCode.AccessViolation, TFTP.ReadErrorCode(client.Receive(ref from)));
                Assert.False(File.Exists(Path.Combine(Root, "new.bin")));
            }
        }

        [Fact]
        public void ClientDownloadsFileAndReportsSuccess()
        {
            // 3000 bytes come down in 1468-byte blocks: two full blocks and a short last block.
            byte[] content = Encoding.ASCII.GetBytes(new string('d', 3000));
            File.WriteAllBytes(Path.Combine(Root, "down.img"), content);
            string local = Path.Combine(Dir, "down.copy");

            TftpRequest request = new TftpRequest(new IPEndPoint(IPAddress.Loopback, TFTP.DEFAULT_PORT), TFTP.OpCode.ReadRequest, local, TFTP.TransferMode.Octet);
            request.RemoteFileName = "down.img";
            using (TftpSession session = new TftpSession())
            {
                Assert.True(session.ClientReadFile(request, null));
            }
            Assert.Equal(content, File.ReadAllBytes(local));
        }

        [Fact]
        public void ClientUploadsFileInLargeBlocksAndReportsSuccess()
        {
            // 2000 bytes go up in 1468-byte blocks: one full block and a short last block.
            byte[] content = Encoding.ASCII.GetBytes(new string('u', 2000));
            string local = Path.Combine(Dir, "up.img");
            File.WriteAllBytes(local, content);

            // A plain TFTP peer that takes the upload and accepts the offered options.
            using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (TftpSession session = new TftpSession())
            {
                peer.Client.ReceiveTimeout = 5000;
                TftpRequest request = new TftpRequest((IPEndPoint) peer.Client.LocalEndPoint, TFTP.OpCode.WriteRequest, local, TFTP.TransferMode.Octet);
                request.RemoteFileName = "up.img";
                Task<bool> upload = Task.Run(() => session.ClientWriteFile(request, null));

                IPEndPoint client = null;
                Assert.Equal(TFTP.OpCode.WriteRequest, TFTP.ReadOpCode(peer.Receive(ref client)));
                byte[] oack = TFTP.BuildOptionAckPacket(1468, -1, content.Length);
                peer.Send(oack, oack.Length, client);

                MemoryStream received = new MemoryStream();
                for (int expected = 1; ; expected++)
                {
                    byte[] packet = peer.Receive(ref client);
                    Assert.Equal(expected, TFTP.ReadBlockId(packet));
                    received.Write(packet, 4, packet.Length - 4);
                    peer.Send(TFTP.BuildAckPacket(expected), 4, client);
                    if (packet.Length - 4 < 1468) break;
                }
                Assert.Equal(content, received.ToArray());
                Assert.True(upload.Result);
            }
        }
    }
}
