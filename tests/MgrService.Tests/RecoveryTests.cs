using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// Recovery with the boot server on: a second server run on the same database whose boot
    /// server listens on loopback ("lo"), with TFTP on 127.0.0.1 and Wake-on-LAN sent to a port of
    /// this test.
    /// </summary>
    [Collection("server")]
    public class RecoveryTests
    {
        private readonly ServerFixture server;

        public RecoveryTests(ServerFixture server) => this.server = server;

        [Fact]
        public void MacFilterTftpAndWakeOnLan()
        {
            string dir = Path.Combine(server.WorkDir, "boot");
            string root = Path.Combine(dir, "TFTPRoot");
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "pxelinux.0"), "boot loader");

            using (var wol = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var boot = new ServerProcess(dir, ServerFixture.FreePort(), ServerFixture.FreePort());
                string settingsFile = Path.Combine(dir, "MgrSettings.json");
                var settings = JObject.Parse(File.ReadAllText(settingsFile));
                settings["BootServerEnabled"] = true;
                settings["SelectedNetworkAdapter"] = "lo";
                settings["TFTPEnabled"] = true;
                settings["TFTPRootPath"] = root;
                settings["TFTPTimeout"] = 2000;
                settings["WakeOnLanPort"] = ((IPEndPoint)wol.Client.LocalEndPoint).Port;
                File.WriteAllText(settingsFile, settings.ToString());
                boot.Start();
                var client = RemotingClient.Create(null, "127.0.0.1", boot.Port, ServerFixture.AdminUser, ServerFixture.AdminPassword, false);
                try
                {
                    Assert.True(client.Start(false));
                    // The first range holding the address decides, so only this one is kept.
                    client.IPRange_GetList().ForEach(client.IPRange_Delete);
                    client.IPRange_Insert(new IpRange("127.0.0.1", "127.0.0.1", "255.255.255.255", true));
                    // Wake-on-LAN: the /32 range for 127.0.0.1 makes the packet go to 127.0.0.1.
                    client.Recovery_WakeOnLANWithIp("001A2B3C4D5E", "127.0.0.1");
                    wol.Client.ReceiveTimeout = 5000;
                    IPEndPoint sender = null;
                    byte[] magic = wol.Receive(ref sender);
                    Assert.Equal(102, magic.Length);
                    Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, magic.Take(12).ToArray());

                    // PXE filter: add, switch off, remove, clear (database, list and boot server);
                    // the PXE server on 127.0.0.1:67 acknowledges only the MACs its filter allows.
                    client.Recovery_Add("00:1A:2B:3C:4D:5E");
                    Assert.Contains("001A2B3C4D5E", client.Recovery_GetAddressList());
                    Assert.True(client.Recovery_Get("001A2B3C4D5E").PXE);
                    client.Recovery_Add("001A2B3C4D5F");
                    Assert.Equal(new[] { "001A2B3C4D5E", "001A2B3C4D5F" }, PxeAcks("001A2B3C4D5E", "001A2B3C4D5F"));
                    client.Recovery_EnablePXE("001A2B3C4D5E", false);
                    Assert.False(client.Recovery_Get("001A2B3C4D5E").PXE);
                    Assert.Equal(new[] { "001A2B3C4D5F" }, PxeAcks("001A2B3C4D5E", "001A2B3C4D5F"));
                    // The boot server's command socket (127.0.0.1:3000) takes the same filter commands.
                    using (var cmd = new UdpClient()) cmd.Send(new byte[] { 1, 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, 7, new IPEndPoint(IPAddress.Loopback, 3000));
                    Thread.Sleep(2000);
                    Assert.Equal(new[] { "001A2B3C4D5E", "001A2B3C4D5F" }, PxeAcks("001A2B3C4D5E", "001A2B3C4D5F"));
                    client.Recovery_Remove("001A2B3C4D5E");
                    Assert.DoesNotContain("001A2B3C4D5E", client.Recovery_GetAddressList());
                    Assert.Equal(new[] { "001A2B3C4D5F" }, PxeAcks("001A2B3C4D5E", "001A2B3C4D5F"));
                    client.Recovery_Clear();
                    Assert.Empty(client.Recovery_GetClientList());

                    // TFTP: one read request on 127.0.0.1:69 gives the file in one block.
                    using (var tftp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                    {
                        tftp.Client.ReceiveTimeout = 5000;
                        byte[] rrq = new byte[] { 0, 1 }.Concat(Encoding.ASCII.GetBytes("pxelinux.0\0octet\0")).ToArray();
                        tftp.Send(rrq, rrq.Length, new IPEndPoint(IPAddress.Loopback, 69));
                        IPEndPoint from = null;
                        byte[] data = tftp.Receive(ref from);
                        Assert.Equal(new byte[] { 0, 3, 0, 1 }, data.Take(4).ToArray());
                        Assert.Equal("boot loader", Encoding.ASCII.GetString(data, 4, data.Length - 4));
                        tftp.Send(new byte[] { 0, 4, 0, 1 }, 4, from);
                    }
                }
                finally
                {
                    client.Close();
                    boot.Stop();
                }
            }
        }

        [Fact]
        public void ARecoveryClientKeepsATerabyteDiskAndIsDownOnceShutDown()
        {
            // A recovery client at 127.0.0.71 (its cgi on port 80, port 443 open) asks to register.
            var address = IPAddress.Parse("127.0.0.71");
            var http = new TcpListener(address, 80);
            var https = new TcpListener(address, 443);
            http.Start();
            https.Start();
            var answers = new Dictionary<string, string> { ["getmac"] = "001A2B3C4D71", ["hdcap"] = "1024GB", ["hdmodel"] = "disk-71", ["isbusy"] = "false" };
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (var c = http.AcceptTcpClient())
                        {
                            var reader = new StreamReader(c.GetStream());
                            string name = Regex.Match(reader.ReadLine() ?? "", @"/cgi-bin/(\w+)\.cgi").Groups[1].Value;
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            answers.TryGetValue(name, out string body);
                            byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n" + body);
                            c.GetStream().Write(reply, 0, reply.Length);
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var client = server.SignIn();
            try
            {
                Assert.True(client.Start(false));
                using (var udp = new UdpClient(new IPEndPoint(address, 0)))
                    udp.Send(Encoding.ASCII.GetBytes("XTCR\u0001RRR"), 8, new IPEndPoint(IPAddress.Loopback, LoopbackDevice.DiscoveryPort(server)));
                RecoveryClient rcv = null;
                for (int i = 0; i < 60 && rcv?.HDDDescription != "disk-71"; i++, Thread.Sleep(500))
                    rcv = client.Recovery_GetClientList().FirstOrDefault(r => r.MAC == "001A2B3C4D71");
                Assert.Equal(1024L * 1024 * 2048, rcv.HDDCapacity);

                client.Recovery_Shutdown("001A2B3C4D71", true);
                Assert.False(client.Recovery_Get("001A2B3C4D71").Alive);
                client.Recovery_Remove("001A2B3C4D71");
            }
            finally
            {
                client.Close();
                http.Stop();
                https.Stop();
            }
        }

        /// <summary>
        /// PXE clients' DHCPREQUESTs from 127.0.0.1:68, 300 ms apart, the last MAC an allowed one: the MACs the
        /// boot server acknowledges, waiting for the last one's answer and 2 s more (10 s at most).
        /// </summary>
        private static string[] PxeAcks(params string[] macs)
        {
            var acked = new System.Collections.Generic.SortedSet<string>();
            using (var pxe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 68)))
            {
                foreach (string mac in macs)
                {
                    var request = new byte[240];
                    request[0] = 1; request[1] = 1; request[2] = 6;
                    for (int i = 0; i < 6; i++) request[28 + i] = Convert.ToByte(mac.Substring(2 * i, 2), 16);
                    new byte[] { 99, 130, 83, 99 }.CopyTo(request, 236);
                    request = request.Concat(new byte[] { 53, 1, 3, 60, 9 }).Concat(Encoding.ASCII.GetBytes("PXEClient")).Concat(new byte[] { 255 }).ToArray();
                    pxe.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 67));
                    // The PXE server posts its next receive before its callback has read the last
                    // datagram from the UdpClient's one buffer: requests arriving together can be read as one.
                    Thread.Sleep(300);
                }
                var until = DateTime.UtcNow.AddSeconds(10);
                while (DateTime.UtcNow < until)
                {
                    pxe.Client.ReceiveTimeout = (int)(until - DateTime.UtcNow).TotalMilliseconds + 1;
                    IPEndPoint from = null;
                    try { acked.Add(BitConverter.ToString(pxe.Receive(ref from), 28, 6).Replace("-", "")); }
                    catch (SocketException) { break; }
                    if (acked.Contains(macs.Last())) until = DateTime.UtcNow.AddMilliseconds(2000);
                }
            }
            return acked.ToArray();
        }
    }
}
