using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
    }
}
