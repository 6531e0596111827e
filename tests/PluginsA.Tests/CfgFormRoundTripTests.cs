using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using MgrService.Tests;
using Xunit;

namespace PluginsA.Tests
{
    /// <summary>
    /// Each plug-in through the console's CfgForm on configuration groups of the running manager
    /// server: New (plug-in picker, then the plug-in's dialog), Edit (the dialog shows the stored
    /// values; a change is stored), Copy and Paste into a second group, Delete — as far as the
    /// plug-in's CanDo allows.
    /// </summary>
    [Collection("server")]
    public class CfgFormRoundTripTests : IDisposable
    {
        private readonly RemotingClient client;
        private readonly List<int> groups = new List<int>();

        public CfgFormRoundTripTests(ServerFixture server)
        {
            client = ConsoleDriver.SignIn(server);
        }


        public void Dispose()
        {
            groups.ForEach(g => client.ConfigGroup_DeleteGroup(g));
        }

        private int NewGroup(string name)
        {
            int root = client.ConfigGroup_GetRootId(ConfigGroupType.ThinClientsRoot);
            int grp = client.ConfigGroup_Insert(root, ClientPlatform.Unknown, ConfigGroupType.ThinClientGroup, name, name, "", "");
            Assert.True(grp > 0);
            groups.Add(grp);
            return grp;
        }

        private static Dictionary<string, string> Values(string pairs) =>
            pairs.Split(';').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);

        /// <summary>plug-in file; plug-in; the dialog's fields for New; one field changed by Edit.</summary>
        [Theory]
        [InlineData("HorizonView_plg.dll", "HorizonViewConnection", "connectionNameTextBox=View A;serverURLComboBox=127.0.0.1", "serverURLComboBox=127.0.0.2")]
        [InlineData("Vworkspace_plg.dll", "vWorkspaceFarmSettings", "Name=Farm A;ServerURL=http://127.0.0.1/a", "ServerURL=http://127.0.0.1/b")]
        [InlineData("Linux_v10_plg.dll", "ObderenSmartCard_v10", "SmartCardEnabled=True", "SmartCardEnabled=False")]
        [InlineData("HorizonView_plg.dll", "HorizonViewClient", "HelpURL=http://127.0.0.1/help", "HelpURL=http://127.0.0.1/other")]
        [InlineData("NxcVMware_plg.dll", "NxcVMware", "connectionTextBox=Desk A;serverComboBox=127.0.0.1", "serverComboBox=127.0.0.2")]
        [InlineData("NxcPn_plg.dll", "NxcPn", "ConnectionName=Pn A;Broker0=127.0.0.1", "Broker0=127.0.0.2")]
        [InlineData("Linux_v10_plg.dll", "ObderenHostname_v10", "Hostname=tc-a", "Hostname=tc-b")]
        [InlineData("BlueZone_plg.dll", "BzIDisplayCfg", "hostAddressComboBox=127.0.0.1;connNameTextBox=Display A", "luNameTextBox=LU2")]
        [InlineData("BlueZone_plg.dll", "BzIPrinterCfg", "hostAddressComboBox=127.0.0.1;backupHostComboBox=127.0.0.2;connNameTextBox=Printer A", "luNameTextBox=LU3")]
        [InlineData("NxcTime_plg.dll", "NxcTime", "cbNTP=True;tbServer=127.0.0.1", "tbServer=127.0.0.2")]
        [InlineData("NxcDesktop_plg.dll", "NxcDesktop", "cbTheme=10ZiG 9;cbShowClock=True;cbAutoHide=True", "cbAutoHide=False")]
        [InlineData("Linux_v10_plg.dll", "ObderenVncShadowing_v10", "onBootRadioButton=True;showAcceptCheckBox=True", "showAcceptCheckBox=False")]
        [InlineData("Linux_v10_plg.dll", "ObderenSecurity_v10", "Protected=True;NewPassword=pw-a", "Protected=False")]
        [InlineData("Linux_v10_plg.dll", "CloudAgentConfig_v10", "Enabled=True;ProxyServer=127.0.0.1", "ProxyServer=127.0.0.2")]
        [InlineData("Linux_v10_plg.dll", "ObderenDpms_v10", "enableCheckBox=True;standbyNumericUpDown=5", "standbyNumericUpDown=7")]
        public void NewEditCopyDelete(string file, string plugin, string created, string edited)
        {
            var newValues = Values(created);
            var editValues = Values(edited);
            int a = NewGroup("PlgA " + plugin), b = NewGroup("PlgB " + plugin);

            using (var console = new ConsoleDriver(a, file))
            {
                Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick(plugin), ConsoleDriver.Fill(newValues)));
                var conn = console.Select(plugin);
                Assert.Equal(a, conn.UserId);

                console.Edit(conn, ConsoleDriver.Fill(editValues, newValues));

                var p = console.Get<ConsolePluginLoader>("loader")[plugin];
                bool canCopy = p.CanDo(a, MgrConsolePluginOperation.COPY), canDelete = p.CanDo(a, MgrConsolePluginOperation.DELETE);
                console.Select(plugin);
                Assert.Equal(canCopy, console.Click("copyToolStripButton"));
                if (canCopy)
                {
                    // the copy in the second group holds the edited values
                    using (var other = new ConsoleDriver(b, file))
                    {
                        Assert.True(other.Click("pasteToolStripButton"));
                        var copy = other.Select(plugin);
                        Assert.Equal(b, copy.UserId);
                        Assert.Equal(conn.Name, copy.Name);
                        other.Edit(copy, ConsoleDriver.Expect(editValues));
                        Assert.True(other.Unexpected.Count == 0, string.Join(" | ", other.Unexpected));
                    }
                }
                else
                {
                    console.Edit(console.Select(plugin), ConsoleDriver.Expect(editValues));
                }

                console.Select(plugin);
                Assert.Equal(canDelete, console.Click("deleteToolStripButton", ConsoleDriver.Confirm));
                Assert.Equal(!canDelete, console.Connections.Any(c => c.PluginName == plugin && c.UserId == a));
                Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
            }
        }

        /// <summary>
        /// NxcWebConnect's New starts the setup tool from the console's Nxc folder with "-w", in the
        /// group's exported configuration (a script there records its arguments).
        /// </summary>
        [Fact]
        public void WebConnectNewStartsTheSetupTool()
        {
            int a = NewGroup("PlgA NxcWebConnect");
            string dir = System.IO.Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.FLTK_UTILS_PATH, Brimelio.Manager.NxcApi.NxcConsolePlugin.DEF_FLTK);
            string tool = System.IO.Path.Combine(dir, "webConnectClient.exe"), record = System.IO.Path.Combine(dir, "args.txt");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.Delete(record);
            System.IO.File.WriteAllText(tool, "#!/bin/sh\necho \"$*|$REGISTRYPATH\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
            string cwd = Environment.CurrentDirectory;
            try
            {
                using (var console = new ConsoleDriver(a, "NxcWebConnect_plg.dll"))
                {
                    Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("NxcWebConnect")));
                    // the tool runs on the plug-in's own thread, which then imports and refreshes the list
                    var until = DateTime.UtcNow.AddSeconds(30);
                    while (!System.IO.File.Exists(record) && DateTime.UtcNow < until) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                    until = DateTime.UtcNow.AddSeconds(3);
                    while (DateTime.UtcNow < until) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                    var args = System.IO.File.ReadAllText(record).Trim().Split('|');
                    Assert.Equal("-w", args[0]);
                    Assert.EndsWith("sessions.conf", args[1]);
                    Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
                }
            }
            finally
            {
                // the plug-in moves the console's working folder to the configuration it exported
                Environment.CurrentDirectory = cwd;
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.UTILS_PATH, true);
            }
        }
    }
}
