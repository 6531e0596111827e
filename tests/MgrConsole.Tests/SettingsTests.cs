using System;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Xunit;
using static MgrConsole.Tests.ConsoleFixture;

namespace MgrConsole.Tests
{
    /// <summary>Settings: an IP range added in the settings dialog is stored, and its scan finds the device there; the about box.</summary>
    [Collection("console")]
    public class SettingsTests
    {
        private readonly ConsoleFixture c;

        public SettingsTests(ConsoleFixture c) => this.c = c;

        [Fact]
        public void IpRangeAddedAndScanned_AboutBoxOpens()
        {
            ThinClient tc = c.Device("02AB34CD5712", "tc-console-scan", "127.0.0.7", () =>
            {
                IAsyncResult shown = c.Begin(() => c.Press("settingsToolStripButton"));
                SettingsForm f = c.WaitFor<SettingsForm>();
                c.Ui(() =>
                {
                    TextBox port = Field<TextBox>(f, "portTextBox");
                    port.SelectAll();
                    Type(port, c.Server.Port.ToString());
                    Assert.Equal(c.Server.Port.ToString(), port.Text);
                    Press(Field<ToolStripItem>(f, "addToolStripButton"));
                    Field<Control>(f, "startRangeTextBox").Text = "127.0.0.7";
                    Field<Control>(f, "endRangeTextBox").Text = "127.0.0.7";
                    Field<Control>(f, "netMaskTextBox").Text = "255.0.0.0";
                });
                c.Wait(c.Begin(() => Press(f, "saveButton")));
                c.Wait(c.Begin(() => Press(Field<ToolStripItem>(f, "scanAllToolStripButton"))));
                c.Ui(() => Press(f, "okButton"));
                // The changed settings reload the console, which signs in again.
                c.SignIn(c.RemotingConnectionDialog(), MgrService.Tests.ServerFixture.AdminPassword);
                c.Wait(shown);
            });
            IpRange range = c.Client.IPRange_GetList().Single(r => r.Start == "127.0.0.7");
            Assert.Equal("127.0.0.7", tc.LastIP);
            c.Client.IPRange_Delete(range);
            c.Client.ThinClient_Delete(tc.Id);

            // It lists the plug-ins beside the console.
            c.Modal<MgrAboutDlg>(() => c.Press("aboutToolStripButton"), f =>
            {
                Assert.Contains(Field<ListView>(f, "modulesListView").Items.Cast<ListViewItem>(), i => i.Text == "XmlConfigEditor_plg.dll");
                f.Close();
            });
        }
    }
}
