using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.PelteVel;
using CmDevice;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>IP ranges and discovery: a scan of a loopback range finds the thin client there.</summary>
    [Collection("server")]
    public class DiscoveryTests : IDisposable
    {
        private readonly ServerFixture server;
        private readonly RemotingClient client;

        public DiscoveryTests(ServerFixture server)
        {
            this.server = server;
            client = server.SignIn();
            Assert.True(client.Start(false));
        }

        public void Dispose() => client.Close();

        [Fact]
        public void IpRangesAndAScanOfLoopbackFindsTheClient()
        {
            var range = new IpRange("127.0.0.1", "127.0.0.1", "255.0.0.0");
            client.IPRange_Insert(range);
            Assert.Contains(client.IPRange_GetList(), r => r.Start == "127.0.0.1" && r.End == "127.0.0.1");
            Assert.Equal("127.255.255.255", client.IPRange_GetBroadcastAddress("127.0.0.1"));

            var wider = new IpRange("127.0.0.1", "127.0.0.4", "255.0.0.0");
            client.IPRange_Update(range, wider);
            Assert.Contains(client.IPRange_GetList(), r => r.End == "127.0.0.4");
            client.IPRange_Enable(wider, false);
            Assert.False(client.IPRange_GetList().Single(r => r.End == "127.0.0.4").Enabled);
            client.IPRange_Enable(wider, true);

            // The client at the end of the range (an address no other test's client has) answers.
            using (var device = new LoopbackDevice("02AB34CD56EF", "tc-scan", "127.0.0.4"))
            {
                Assert.Null(client.ThinClient_Get(device.Id));
                var tc = device.Discover(server, () => Assert.True(client.IPRange_Scan(wider)), client);
                Assert.Equal("tc-scan", tc.Name);
                Assert.Equal("127.0.0.4", tc.LastIP);
                Assert.Equal(AgentType.XTC, tc.AgentType);
                client.ThinClient_Delete(device.Id);
            }

            client.IPRange_Delete(wider);
            Assert.DoesNotContain(client.IPRange_GetList(), r => r.Start == "127.0.0.1");
        }

        [Fact]
        public void AWtcClientFoundByAScanRegistersAsWinCe()
        {
            var range = new IpRange("127.0.0.60", "127.0.0.60", "255.0.0.0");
            client.IPRange_Insert(range);
            using (new Brimelio.Manager.Devices.WtcDevice(IPAddress.Parse("127.0.0.60"), "0080641A2B60", "wtc-scan", "WT-3125", "7.1.04", "00:80:64:1a:2b:60", LoopbackDevice.DiscoveryPort(server)))
            {
                Assert.True(client.IPRange_Scan(range));
                var tc = WtcDeviceTests.Online(client, "0080641A2B60");
                Assert.Equal("wtc-scan", tc.Name);
                Assert.Equal("WT-3125", tc.Model);
                Assert.Equal("7.1.04", tc.VersionString);
                Assert.Equal("0080641A2B60", tc.MAC);
                Assert.Equal(ClientPlatform.WinCE, tc.Platform);
                Assert.Equal(AgentType.WTC, tc.AgentType);
                client.ThinClient_Delete(tc.Id);
            }
            client.IPRange_Delete(range);
        }

        [Fact]
        public void ALinuxClientAnsweringTheBrowsingRequestRegistersAsLinux()
        {
            using (var device = CmDevices.Start(server, "0002AB34CD5A0100", "ltc-scan", "127.0.0.40"))
            {
                var tc = device.Register(client);
                Assert.Equal("ltc-scan", tc.Name);
                Assert.Equal(ClientPlatform.Linux, tc.Platform);
                Assert.Equal(AgentType.Linux, tc.AgentType);
                Assert.Equal("02AB34CD5A01", tc.MAC);
                Assert.Equal("1.2.3", tc.VersionString);
                Assert.Equal(1024000, tc.RAMCap); // from the device's meminfo, read over FTP
                client.ThinClient_Delete(device.Id);
            }
        }

        [Fact]
        public void ATcpProbeOfAnAddressThatDoesNotAnswerEndsAtTheDiscoveryTimeout()
        {
            // A server of its own that probes over TCP and waits 2 s for an answer.
            string dir = Path.Combine(server.WorkDir, "tcp-discovery");
            var second = new ServerProcess(dir, ServerFixture.FreePort(), ServerFixture.FreePort());
            string settingsFile = Path.Combine(dir, "MgrSettings.json");
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            settings["TCPDiscovery"] = true;
            settings["DiscoveryTimeout"] = 2000;
            File.WriteAllText(settingsFile, settings.ToString());
            // A listener whose queue is full and never accepted: a further connect gets no answer at all.
            var silent = new TcpListener(IPAddress.Parse("127.0.0.73"), (int)settings["NxcTCPPort"]);
            silent.Start(0);
            var queued = Enumerable.Range(0, 3).Select(i => new TcpClient()).ToList();
            queued.ForEach(c => c.ConnectAsync(IPAddress.Parse("127.0.0.73"), (int)settings["NxcTCPPort"]));
            second.Start();
            try
            {
                var other = RemotingClient.Create(null, "127.0.0.1", second.Port, ServerFixture.AdminUser, ServerFixture.AdminPassword, false);
                Assert.True(other.Start(false));
                var watch = Stopwatch.StartNew();
                Assert.True(other.IPRange_Scan(new IpRange("127.0.0.73", "127.0.0.73", "255.0.0.0")));
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "the scan took " + watch.Elapsed);
                other.Close();
            }
            finally
            {
                second.Stop();
                queued.ForEach(c => c.Close());
                silent.Stop();
            }
        }
    }
}
