using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.PelteVel;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Device actions: log off, the write-protection prompt before a rename, rename (WinComputerNameForm), power on.</summary>
    [Collection("console")]
    public class DeviceActionTests
    {
        private readonly ConsoleFixture c;

        public DeviceActionTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void LogOffEwfPromptRenameAndPowerOn()
        {
            const string id = "02AB34CD5715", ip = "127.0.0.10";
            Func<string, string> device = name =>
            {
                using (var agent = new XtcRemoting(ip, XtcRemoting.DEFAULT_AGENT_PORT, 1000))
                    return agent.Connect() ? agent.GetRegValue(name == "ComputerName" ? XtcRemoting.COMPUTER_NAME_KEY : XtcRemoting.AGENT_KEY, name) : null;
            };
            ThinClient tc = c.Device(id, "tc-actions", ip, () =>
            {
                using (var agent = new XtcRemoting(ip, XtcRemoting.DEFAULT_AGENT_PORT, 1000))
                {
                    Assert.True(agent.Connect());
                    agent.SetRegValue(XtcRemoting.AGENT_KEY, "MAC", id);
                    agent.SetRegValue(XtcRemoting.AGENT_KEY, "ActiveUser", "bob");
                    agent.SetRegValue(XtcRemoting.AGENT_KEY, "OSVersion", "\"PlatformId\"=Win32NT;\"WinVer\"=6.1.7601;");
                }
                c.Client.ThinClient_Reregister(new List<string> { ip });
            });
            c.Menu(tc, "tcTakeOwnershipToolStripMenuItem");
            Until(() => c.Succeeded(id, ThinClientOperationType.TAKE_OWNERSHIP), "the ownership job");
            tc = c.Device(id, "tc-actions", ip, reset: false);
            Assert.True(tc.Authorized);
            c.ClickClient(tc);

            IAsyncResult logoff = c.Begin(() => c.Press("tcLogOffToolStripButton"));
            Assert.Contains("log off the current user from", c.Answer(DialogResult.OK));
            c.Wait(logoff);
            Until(() => device("ActiveUser") == null, "the logged-off user");

            // With write protection on, a rename first asks to switch it off; cancelling drops the rename.
            tc.EWFState = EWFState.Enabled;
            c.ClickClient(tc, MouseButtons.Right);
            c.Modal<EWFDisableForm>(() => c.Press("tcRenameToolStripMenuItem"), f => Press(f, "bAbort"));
            tc.EWFState = EWFState.NotAvailable;
            c.ClickClient(tc, MouseButtons.Right);
            c.Modal<WinComputerNameForm>(() => c.Press("tcRenameToolStripMenuItem"), f =>
            {
                Field<TextBox>(f, "nameTextBox").Text = "tc-renamed2";
                Press(f, "okButton");
            });
            Until(() => device("ComputerName") == "tc-renamed2", "the renamed device");

            // Power on an offline client: the magic packet goes to the broadcast address of its /32 range.
            c.Client.IPRange_Insert(new IpRange(ip, ip, "255.255.255.255", true));
            IpRange range = c.Client.IPRange_GetList().Single(r => r.Start == ip);
            using (var wol = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 9)))
            {
                wol.Client.ReceiveTimeout = 10000;
                tc.Alive = false;
                c.ClickClient(tc);
                IAsyncResult on = c.Begin(() => c.Press("tcPowerOnToolStripButton"));
                Assert.Contains("power on", c.Answer(DialogResult.OK));
                c.Wait(on);
                IPEndPoint from = null;
                Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0xAB, 0x34, 0xCD, 0x57, 0x15 }, wol.Receive(ref from).Take(12).ToArray());
            }
            c.Client.IPRange_Delete(range);
            c.Client.ThinClient_Delete(id);
        }
    }
}
