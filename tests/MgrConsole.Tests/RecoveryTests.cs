using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.Recovery;
using Brimelio.Manager.PelteVel;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>The recovery tab: a MAC added to the list, PXE off and on, Wake-on-LAN to the device's address and its properties.</summary>
    [Collection("console")]
    public class RecoveryTests
    {
        private readonly ConsoleFixture c;

        public RecoveryTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void RecoveryList_PxeWolAndProperties()
        {
            const string mac = "02AB34CD5713", ip = "127.0.0.8";
            ThinClient tc = c.Device(mac, "tc-rcv", ip, () =>
            {
                using (var agent = new XtcRemoting(ip, XtcRemoting.DEFAULT_AGENT_PORT, 1000))
                    Assert.True(agent.Connect() && agent.SetRegValue(XtcRemoting.AGENT_KEY, "MAC", mac));
                c.Client.ThinClient_Reregister(new System.Collections.Generic.List<string> { ip });
            });
            // The packet goes to the broadcast address of the range holding the device: this /32 one keeps it on 127.0.0.8.
            c.Client.IPRange_Insert(new IpRange(ip, ip, "255.255.255.255", true));
            IpRange range = c.Client.IPRange_GetList().Single(r => r.Start == ip);

            c.Tab("rcvTabPage");
            c.Modal<AddMACForm>(() => c.Press("rcvAddToolStripButton"), f => { f.Controls.OfType<ComboBox>().Single().Text = "02:ab:34:cd:57:13"; Ok(f); });
            Assert.Contains(mac, c.Client.Recovery_GetAddressList());
            ObjectListView list = c.Field<ObjectListView>("rcvObjectListView");
            Func<RecoveryClient> rcv = () => c.Ui(() => list.Objects.Cast<RecoveryClient>().Single(r => r.MAC == mac));
            c.Click(list, rcv());

            IAsyncResult r1 = c.Begin(() => c.Press("rcvDisablePXEToolStripButton"));
            Assert.Contains("recovery mode PXE", c.Answer(DialogResult.OK));
            c.Wait(r1);
            Until(() => !c.Client.Recovery_Get(mac).PXE, "PXE off");
            c.Click(list, rcv());
            IAsyncResult r2 = c.Begin(() => c.Press("rcvEnablePXEToolStripButton"));
            c.Answer(DialogResult.OK);
            c.Wait(r2);
            Until(() => c.Client.Recovery_Get(mac).PXE, "PXE on");

            using (var wol = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 9)))
            {
                wol.Client.ReceiveTimeout = 5000;
                c.Click(list, rcv());
                IAsyncResult r3 = c.Begin(() => c.Press("rcvWOLToolStripButton"));
                c.Answer(DialogResult.OK);
                c.Wait(r3);
                IPEndPoint from = null;
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0xAB, 0x34, 0xCD, 0x57, 0x13 }, wol.Receive(ref from).Take(12).ToArray());
            }

            c.Click(list, rcv(), MouseButtons.Right);
            c.Modal<RcvInfoForm>(() => c.Press("rcvPropertiesToolStripMenuItem"), f => f.Close());

            c.Client.Recovery_Remove(mac);
            c.Client.IPRange_Delete(range);
            c.Client.ThinClient_Delete(tc.Id);
        }
    }
}
