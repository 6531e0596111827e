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
        [InlineData("NxcTime_plg.dll", "NxcTime", "cbNTP=True;tbServer=127.0.0.1", "cbTZ=GMT +05:30: Bombay, New Delhi")]
        [InlineData("NxcDesktop_plg.dll", "NxcDesktop", "cbTheme=10ZiG 9;cbShowClock=True;cbAutoHide=True", "cbAutoHide=False")]
        [InlineData("Linux_v10_plg.dll", "ObderenVncShadowing_v10", "onBootRadioButton=True;showAcceptCheckBox=True", "showAcceptCheckBox=False")]
        [InlineData("Linux_v10_plg.dll", "ObderenSecurity_v10", "Protected=True;NewPassword=pw-a", "Protected=False")]
        [InlineData("Linux_v10_plg.dll", "CloudAgentConfig_v10", "Enabled=True;ProxyServer=127.0.0.1", "ProxyServer=127.0.0.2")]
        [InlineData("Linux_v10_plg.dll", "ObderenDpms_v10", "enableCheckBox=True;standbyNumericUpDown=5", "standbyNumericUpDown=7")]
        [InlineData("Linux_v10_plg.dll", "ObderenTimeDate_v10", "UseNTP=True;TimeServer=127.0.0.1", "TimeServer=127.0.0.2")]
        [InlineData("Solriza_plg.dll", "SolrizaConfig", "DefaultHostName=AS400;TelnetProxyEnabled=True;TelnetProxyAddress=127.0.0.1", "TelnetProxyAddress=127.0.0.2")]
        [InlineData("Linux_v10_plg.dll", "ObderenKeyboard_v10", "modelComboBox=Generic 104-key PC", "modelComboBox=Generic 105-key PC (intl.)")]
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
        /// NxcWebConnect's New and Edit start the setup tool from the console's Nxc folder ("-w",
        /// "-e name") in the group's exported configuration (a script there records its arguments
        /// and adds or changes a connection in the sessions); what the tool wrote is stored and
        /// listed, and Copy, Paste and Delete act on it.
        /// </summary>
        [Fact]
        public void WebConnectNewEditCopyDelete()
        {
            int a = NewGroup("PlgA NxcWebConnect"), b = NewGroup("PlgB NxcWebConnect");
            // a device's configuration (by its serial; a group's own is a path with '\' that only this process maps)
            client.Reg_SetValue(client.Reg_CreateKey(client.Reg_OpenRoot(a, true), "properties"), Microsoft.Win32.RegistryValueKind.String, "Serial", "WC" + a);
            string dir = System.IO.Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.FLTK_UTILS_PATH, Brimelio.Manager.NxcApi.NxcConsolePlugin.DEF_FLTK);
            string tool = System.IO.Path.Combine(dir, "webConnectClient.exe"), record = System.IO.Path.Combine(dir, "args.txt");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(tool, "#!/bin/sh\ncase \"$1\" in\n" +
                "-w) printf '[HKEY_LOCAL_MACHINE\\\\Software\\\\Microsoft\\\\WBT\\\\Clients\\\\Registration\\\\EricomWebConnect\\\\Connections\\\\Web A]\\nName=1Web A\\nURL=1http://127.0.0.1/a\\n' >> \"$REGISTRYPATH\";;\n" +
                "-e) sed -i 's|^URL=1.*|URL=1http://127.0.0.1/b|' \"$REGISTRYPATH\";;\nesac\n" +
                "echo \"$*|$REGISTRYPATH\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
            int Key(int grp) => client.Reg_OpenKey(client.Reg_OpenRoot(grp, false), Brimelio.Manager.NxcApi.NxcLinuxConsolePlugin.CLIENT_REG_PATH + @"\EricomWebConnect\Connections\Web A", false);
            string Url(int grp) => client.Reg_GetValue(Key(grp), "URL")?.String;
            // the tool runs on the plug-in's own thread, which then imports what it wrote and refreshes the list
            string[] Run(Action start, string url)
            {
                System.IO.File.Delete(record);
                start();
                for (var until = DateTime.UtcNow.AddSeconds(30); !(System.IO.File.Exists(record) && Url(a) == url) && DateTime.UtcNow < until;) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                for (var until = DateTime.UtcNow.AddSeconds(1); DateTime.UtcNow < until;) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                return System.IO.File.ReadAllText(record).Trim().Split('|');
            }
            try
            {
                using (var console = new ConsoleDriver(a, "NxcWebConnect_plg.dll"))
                {
                    var args = Run(() => Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("NxcWebConnect"))), "http://127.0.0.1/a");
                    Assert.Equal("-w", args[0]);
                    Assert.EndsWith("sessions.conf", args[1]);
                    console.Form.RefreshConnectionList();
                    var conn = console.Select("NxcWebConnect");
                    Assert.Equal(("Web A", a), (conn.Name, conn.UserId));

                    Assert.Equal("-e Web A", Run(() => console.Edit(conn), "http://127.0.0.1/b")[0]);
                    // the exported sessions end in their own closing section, which no connection takes in
                    Assert.Equal(new[] { "Name", "URL" }, client.Reg_EnumerateValues(Key(a)).OrderBy(n => n));
                    console.Form.RefreshConnectionList();

                    console.Select("NxcWebConnect");
                    Assert.True(console.Click("copyToolStripButton"));
                    using (var other = new ConsoleDriver(b, "NxcWebConnect_plg.dll"))
                    {
                        Assert.True(other.Click("pasteToolStripButton"));
                        Assert.Equal(b, other.Select("NxcWebConnect").UserId);
                        Assert.Equal("http://127.0.0.1/b", Url(b));
                    }

                    console.Select("NxcWebConnect");
                    Assert.True(console.Click("deleteToolStripButton", ConsoleDriver.Confirm));
                    Assert.DoesNotContain(console.Connections, c => c.PluginName == "NxcWebConnect");
                    Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
                }
            }
            finally
            {
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.UTILS_PATH, true);
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath("WC" + a), true);
            }
        }

        /// <summary>
        /// NxcTermProp is listed for a configuration that holds a device's settings; its Edit
        /// fetches the configuration's files.tar.gz from the server, runs the terminal properties
        /// tool (term.exe, a script here) in the unpacked files, and sends the sessions and the
        /// repacked archive back.
        /// </summary>
        [Fact]
        public void TermPropEditRunsTheToolAndStoresItsChanges()
        {
            int a = NewGroup("PlgA NxcTermProp");
            string serial = "TP" + a, work = System.IO.Path.Combine(System.IO.Path.GetTempPath(), serial);
            // the configuration as a device's retrieve leaves it: serial, sessions and files on the server
            int root = client.Reg_OpenRoot(a, true);
            client.Reg_SetValue(client.Reg_CreateKey(root, "properties"), Microsoft.Win32.RegistryValueKind.String, "Serial", serial);
            client.Reg_SetValue(client.Reg_CreateKey(root, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\Term"), Microsoft.Win32.RegistryValueKind.String, "Font", "fixed");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(work, "tmp", "config"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(work, "tmp", "config", "term.cfg"), "font=fixed\n");
            new Brimelio.Manager.Toolkit.TarGzArchive(System.IO.Path.Combine(work, "files.tar.gz")).CreateFrom(System.IO.Path.Combine(work, "tmp"));
            Assert.True(client.ClientCfg_PutConfigFile(serial, "files.tar.gz", System.IO.File.ReadAllBytes(System.IO.Path.Combine(work, "files.tar.gz"))));
            string dir = System.IO.Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.FLTK_UTILS_PATH, Brimelio.Manager.NxcApi.NxcConsolePlugin.DEF_FLTK), tool = System.IO.Path.Combine(dir, "term.exe");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(tool, "#!/bin/sh\necho font=big > tmp/config/term.cfg\nsed -i 's/^Font=1fixed/Font=1big/' \"$REGISTRYPATH\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
            try
            {
                using (var console = new ConsoleDriver(a, "NxcTermProp_plg.dll"))
                {
                    console.Edit(console.Select("NxcTermProp"));
                    // the tool runs on the plug-in's own thread, which then stores what it changed
                    string sent = null, back = System.IO.Path.Combine(work, "back");
                    for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until && sent?.Contains("big") != true; System.Threading.Thread.Sleep(200))
                    {
                        System.Windows.Forms.Application.DoEvents();
                        if (System.IO.Directory.Exists(back)) System.IO.Directory.Delete(back, true);
                        System.IO.Directory.CreateDirectory(back);
                        System.IO.File.WriteAllBytes(System.IO.Path.Combine(back, "files.tar.gz"), client.ClientCfg_GetConfigFile(serial, "files.tar.gz"));
                        new Brimelio.Manager.Toolkit.TarGzArchive(System.IO.Path.Combine(back, "files.tar.gz")).Extract();
                        sent = System.IO.File.ReadAllText(System.IO.Path.Combine(back, "tmp", "config", "term.cfg"));
                    }
                    Assert.Equal("font=big", sent?.Trim());
                    int term = client.Reg_OpenKey(client.Reg_OpenRoot(a, false), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\Term", false);
                    Assert.Equal("big", client.Reg_GetValue(term, "Font").String);
                    Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
                }
            }
            finally
            {
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.UTILS_PATH, true);
                System.IO.Directory.Delete(work, true);
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath(serial), true);
            }
        }

        /// <summary>
        /// A device whose Info.txt names a tool version with no folder in the console's Nxc folder:
        /// NxcWebConnect's New runs the setup tool from the default folder, in the exported
        /// configuration with its sessions file in REGISTRYPATH, which are the tool's own: the
        /// console's working folder and environment, which tools of other clients started at the
        /// same time share, stay as they were.
        /// </summary>
        [Fact]
        public void WebConnectNewRunsTheDefaultToolInTheClientsOwnFolderForAnUnknownToolVersion()
        {
            int a = NewGroup("PlgA NxcWebConnect version");
            int root = client.Reg_OpenRoot(a, true);
            client.Reg_SetValue(client.Reg_CreateKey(root, "properties"), Microsoft.Win32.RegistryValueKind.String, "Serial", "WF" + a);
            client.Reg_SetValue(client.Reg_CreateKey(root, @"Info.txt\WIN32.ZIP"), Microsoft.Win32.RegistryValueKind.String, "ID", "<ID>0123456789abcdef0123456789abcdef");
            string dir = System.IO.Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.FLTK_UTILS_PATH, Brimelio.Manager.NxcApi.NxcConsolePlugin.DEF_FLTK);
            string tool = System.IO.Path.Combine(dir, "webConnectClient.exe"), record = System.IO.Path.Combine(dir, "args.txt");
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllText(tool, "#!/bin/sh\necho \"$*|$(pwd)|$REGISTRYPATH\" > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
            string cwd = Environment.CurrentDirectory;
            try
            {
                using (var console = new ConsoleDriver(a, "NxcWebConnect_plg.dll"))
                {
                    Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("NxcWebConnect")));
                    for (var until = DateTime.UtcNow.AddSeconds(30); !System.IO.File.Exists(record) && DateTime.UtcNow < until;) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                    for (var until = DateTime.UtcNow.AddSeconds(1); DateTime.UtcNow < until;) { System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                    string[] got = System.IO.File.Exists(record) ? System.IO.File.ReadAllText(record).Trim().Split('|') : new string[3];
                    Assert.Equal("-w", got[0]);
                    Assert.EndsWith("WF" + a, got[1]);
                    Assert.Equal(System.IO.Path.Combine(got[1], "sessions.conf"), got[2]);
                    Assert.Equal((cwd, (string)null), (Environment.CurrentDirectory, Environment.GetEnvironmentVariable("REGISTRYPATH")));
                }
            }
            finally
            {
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.UTILS_PATH, true);
                System.IO.Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath("WF" + a), true);
            }
        }

        /// <summary>
        /// XmlConfigEditor is the one entry of a client configuration object (CfgForm on the
        /// object); its Edit opens the object's registry keys, and Save stores a changed value.
        /// </summary>
        [Fact]
        public void XmlConfigEditorOpensTheObjectsKeysAndSaves()
        {
            string uid = client.XMLConfig_CreateTemplate(
                new XmlConfigObject { Name = "PlgA xml", Description = "xml", Platform = XmlConfigPlatform.NOS_C },
                new XmlConfigRegKey("user/software/kiosk", XmlConfigRegKey.DEFAULT_VALUE_NAME, "<kiosk mode=\"locked\"/>"));
            try
            {
                using (var console = new ConsoleDriver(client.XMLConfig_GetConfigObjectId(uid)))
                {
                    var conn = console.Connections.Single();
                    Assert.Equal("XmlConfigEditor", conn.PluginName);
                    console.Edit(conn);
                    var editor = System.Windows.Forms.Application.OpenForms.OfType<Brimelio.Manager.Plugins.XmlConfigEditPlugin.Console.XmlConfigEditorForm>().Single();
                    var keys = ConsoleDriver.Field<System.Windows.Forms.ListBox>(editor, "keyList");
                    keys.SelectedItem = keys.Items.Cast<XmlConfigRegKey>().Single(k => k.KeyPath == "user/software/kiosk");
                    Assert.Equal("<kiosk mode=\"locked\"/>", ConsoleDriver.Field<System.Windows.Forms.TextBox>(editor, "valueTextBox").Text);
                    ConsoleDriver.Field<System.Windows.Forms.TextBox>(editor, "valueTextBox").Text = "<kiosk mode=\"open\"/>";
                    ConsoleDriver.Field<System.Windows.Forms.Button>(editor, "saveButton").PerformClick();
                    Assert.Equal("<kiosk mode=\"open\"/>", client.XMLConfig_GetRegKeys(uid).Single(k => k.KeyPath == "user/software/kiosk").Value);
                    Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
                }
            }
            finally
            {
                client.XMLConfig_DeleteConfig(uid);
            }
        }

        /// <summary>
        /// GroupDebug's one "Groups" entry opens the group explorer on the server's group tree:
        /// the group shows under its root with its fields, and a double click opens its registry.
        /// </summary>
        [Fact]
        public void GroupDebugExploresTheGroupTree()
        {
            // under a root the explorer shows (a fresh server has no thin-client root yet)
            int a = client.ConfigGroup_Insert(client.ConfigGroup_GetRootId(ConfigGroupType.DomainRoot), ClientPlatform.Unknown, ConfigGroupType.DomainGroup, "PlgA GroupDebug", "PlgA GroupDebug", "", "");
            groups.Add(a);
            using (var console = new ConsoleDriver(a, "GroupDebug_plg.dll"))
            {
                console.Edit(console.Select("GroupDebug"));
                var explorer = System.Windows.Forms.Application.OpenForms.OfType<Brimelio.Manager.Plugins.Debug.GrpExplorer>().Single();
                var tv = ConsoleDriver.Field<System.Windows.Forms.TreeView>(explorer, "tv");
                var top = tv.Nodes.Cast<System.Windows.Forms.TreeNode>().Single(n => ((ConfigGroup)n.Tag).Type == ConfigGroupType.DomainRoot);
                top.Expand();
                var node = top.Nodes.Cast<System.Windows.Forms.TreeNode>().Single(n => (n.Tag as ConfigGroup)?.Id == a);
                tv.SelectedNode = node;
                Assert.Equal("PlgA GroupDebug", ((ConfigGroup)ConsoleDriver.Field<System.Windows.Forms.PropertyGrid>(explorer, "pg").SelectedObject).Name);
                // a double click on the node, raised as the window system raises it
                var dbl = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2, node.Bounds.X + 3, node.Bounds.Y + node.Bounds.Height / 2, 0);
                foreach (var on in new[] { "OnMouseDown", "OnMouseDoubleClick", "OnMouseUp" })
                    typeof(System.Windows.Forms.Control).GetMethod(on, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tv, new object[] { dbl });
                Assert.Single(System.Windows.Forms.Application.OpenForms.OfType<Brimelio.Manager.Console.Debug.RegExplorer>());
                explorer.Close();
                Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
            }
        }

        /// <summary>
        /// The v10 display plug-in edits the display settings over the status a device reported
        /// (its display_0.stat key, as a retrieve stores it): New opens them, OK stores the change,
        /// and Edit shows it.
        /// </summary>
        [Fact]
        public void DisplayEditStoresSettingsOverTheReportedStatus()
        {
            int a = NewGroup("PlgA ObderenDisplay_v10");
            var DWord = Microsoft.Win32.RegistryValueKind.DWord;
            int stat = client.Reg_CreateKey(client.Reg_CreateKey(client.Reg_OpenRoot(a, true), Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig.DisplaySettings.REG_KEY), "display_0.stat");
            client.Reg_SetValue(stat, DWord, "outputs", "00000001");
            client.Reg_SetValue(stat, DWord, "active_outputs", "00000001");
            client.Reg_SetValue(stat, DWord, "depth", "00000018");
            client.Reg_SetValue(stat, Microsoft.Win32.RegistryValueKind.String, "output_0", "HDMI-1");
            using (var console = new ConsoleDriver(a, "Linux_v10_plg.dll"))
            {
                Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("ObderenDisplay_v10"), ConsoleDriver.Fill(Values("DisplayColorDepth=16"), Values("DisplayColorDepth=24"))));
                console.Edit(console.Select("ObderenDisplay_v10"), ConsoleDriver.Expect(Values("DisplayColorDepth=16")));
                Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
            }
        }

        /// <summary>
        /// The v10 certificate plug-in opens on the certificate files that the configuration's
        /// archive on the server holds.
        /// </summary>
        [Fact]
        public void CertificatesListTheConfigurationsCertificateFiles()
        {
            int a = NewGroup("PlgA ObderenCertConfig_v10");
            string work = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PlgACert" + a), certs = System.IO.Path.Combine(work, "tmp", "config", "files", "cacerts");
            System.IO.Directory.CreateDirectory(certs);
            System.IO.File.WriteAllText(System.IO.Path.Combine(certs, "root.crt"), "");
            new Brimelio.Manager.Toolkit.TarGzArchive(System.IO.Path.Combine(work, "files.tar.gz")).CreateFrom(System.IO.Path.Combine(work, "tmp"));
            Assert.True(client.ClientCfg_PutConfigFile(client.ConfigGroup_Get(a).Name, "files.tar.gz", System.IO.File.ReadAllBytes(System.IO.Path.Combine(work, "files.tar.gz"))));
            System.IO.Directory.Delete(work, true);
            List<string> listed = null;
            using (var console = new ConsoleDriver(a, "Linux_v10_plg.dll"))
            {
                Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("ObderenCertConfig_v10"), f =>
                {
                    var view = f.Controls.Find("filesObjectListView", true).Single();
                    listed = ((System.Collections.IEnumerable)view.GetType().GetProperty("Objects").GetValue(view)).Cast<System.IO.FileInfo>().Select(fi => fi.Name).ToList();
                    f.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }));
                Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
            }
            Assert.Equal(new[] { "root.crt" }, listed);
        }

        /// <summary>
        /// The v10 keyboard dialog shows the layouts of the keyboard resource's xkb list as a tree
        /// with each layout's variants under it: a variant chosen there is stored on the server,
        /// and Edit shows it chosen.
        /// </summary>
        [Fact]
        public void KeyboardVariantChosenInTheLayoutTreeIsStored()
        {
            int a = NewGroup("PlgA keyboard layout");
            var de = Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig.ObderenKeyboardSettings.LayoutList["de"];
            using (var console = new ConsoleDriver(a, "Linux_v10_plg.dll"))
            {
                Assert.True(console.Click("addToolStripButton", ConsoleDriver.Pick("ObderenKeyboard_v10"), f =>
                {
                    var tree = f.Controls.Find("layoutTreeListView", true).Single();
                    tree.GetType().GetMethod("Expand").Invoke(tree, new object[] { de });
                    tree.GetType().GetMethod("SelectObject").Invoke(tree, new object[] { de.Variants["de:nodeadkeys"], false });
                    ConsoleDriver.Ok(f);
                }));
                int key = client.Reg_OpenKey(client.Reg_OpenRoot(a, false), Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig.ObderenKeyboardSettings.REG_KEY, false);
                Assert.Equal("de:nodeadkeys", client.Reg_GetValue(key, "layout").String);
                console.Edit(console.Select("ObderenKeyboard_v10"), ConsoleDriver.Expect(Values("layoutTextBox=German (no dead keys)")));
                Assert.True(console.Unexpected.Count == 0, string.Join(" | ", console.Unexpected));
            }
        }
    }
}
