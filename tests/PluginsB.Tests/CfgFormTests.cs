using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Plugins.XmlConfigPlugin;
using MgrService.Tests;
using Xunit;

namespace PluginsB.Tests
{
    /// <summary>
    /// The console's configuration window (CfgForm) on configuration groups of the running server:
    /// New through the plug-in picker and the plug-in's own dialog, Edit (values read back), Copy
    /// and Paste into a second group, Delete, and the connection list, as far as CanDo allows.
    /// </summary>
    [Collection("server")]
    public class CfgFormTests
    {
        static readonly string PluginDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
        static ServerFixture signedIn;

        public CfgFormTests(ServerFixture fx)
        {
            if (signedIn == fx)
                return;
            signedIn = fx;
            // Settings read before the server ran (other tests of this run) are set to it.
            var cs = Brimelio.Manager.Settings.ConsoleSettings.Instance;
            cs.WcfSecurityMode = System.ServiceModel.SecurityMode.None;
            cs.WcfPerCallPort = fx.PerCallPort;
            cs.Host = "127.0.0.1";
            cs.Port = fx.Port;
            RemotingClient.CreateInstance(null, "127.0.0.1", fx.Port, ServerFixture.AdminUser, ServerFixture.AdminPassword, false);
        }

        static int Group(string name)
        {
            var rem = RemotingClient.Instance;
            return rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Unknown,
                ConfigGroupType.ThinClientGroup, name, name, "", "");
        }

        /// <summary>
        /// A field "member.Property" is a property of the settings object a dialog edits (a property
        /// grid's); "@Name" is XmlConfigForm's field control of the definition's property Name.
        /// </summary>
        static void Set(Form f, string field, string text)
        {
            var path = field.Split('.');
            if (field[0] == '@') XmlField(f, field.Substring(1)).Value = text;
            else if (path.Length == 1) Ui.Get<Control>(f, field).Text = text;
            else { var o = Ui.Get<object>(f, path[0]); o.GetType().GetProperty(path[1]).SetValue(o, text); }
        }

        static IXmlConfigField XmlField(Control c, string name)
        {
            return c.Controls.Cast<Control>().Select(x => x is IXmlConfigControl xc && xc.Property.Name == name ? (IXmlConfigField)x : XmlField(x, name)).FirstOrDefault(x => x != null);
        }

        static string Read(Form f, string field)
        {
            var path = field.Split('.');
            if (field[0] == '@') return XmlField(f, field.Substring(1)).Value;
            if (path.Length == 1) return Ui.Get<Control>(f, field).Text;
            var o = Ui.Get<object>(f, path[0]);
            return (string)o.GetType().GetProperty(path[1]).GetValue(o);
        }

        static Action<Form> Pick(string plugin)
        {
            return f =>
            {
                var list = Ui.Get<ListBox>(f, "pluginListBox");
                list.SelectedIndex = Enumerable.Range(0, list.Items.Count).First(i => list.GetItemText(list.Items[i]).StartsWith(plugin + " - "));
                Ui.Ok(f);
            };
        }

        /// <summary>A connection that two plug-ins of one file list alike (they share a key) counts once.</summary>
        static ListViewItem[] Items(CfgForm form, string plugin)
        {
            var all = Ui.Get<ListView>(form, "appsListView").Items.Cast<ListViewItem>().Where(i => ((ClientConnection)i.Tag).PluginName == plugin).ToList();
            return all.Where((i, n) => !all.Take(n).Any(p => ((ClientConnection)p.Tag).MemeberwiseEquals((ClientConnection)i.Tag))).ToArray();
        }

        static void Select(CfgForm form, ListViewItem item)
        {
            foreach (ListViewItem i in Ui.Get<ListView>(form, "appsListView").Items) i.Selected = i == item;
        }

        /// <summary>The window lists the plug-ins of one file (the filter is CfgForm's own parameter), which keeps each refresh short.</summary>
        static CfgForm Open(int grp, string dll)
        {
            var form = new CfgForm(PluginDir, dll + "_plg.dll", grp, false, true);
            form.Show();
            return form;
        }

        /// <summary>Plug-ins whose dialog names a connection: name field, value field (private members of the dialog).</summary>
        [Theory]
        [InlineData("Nxc2x", "Nxc2xConfig", "tbConnection", "tbServer", "127.0.0.1", "127.0.0.2")]
        [InlineData("ObderenKaviza", "ObderenKavizaConfig", "connNameTextBox", "serverComboBox", "127.0.0.1", "127.0.0.2")]
        [InlineData("RdpCfg", "RdpConfig", "connNameTextBox", "computerComboBox", "127.0.0.1", "127.0.0.2")]
        [InlineData("CitrixPlugin", "CitrixPluginServerSettings", null, "tbServerURL", "http://127.0.0.1", "https://127.0.0.1:8443")]
        [InlineData("NxcDisplay", "NxcDisplay", null, "cbTheme", "XP Style Blue", "telveNia Dark")]
        // v10 shares v9's settings, dialog and storage, and lists them under v9's name (EnumerateConnections is v9's).
        [InlineData("ObderenImprivata", "ObderenImprivataConfig_v10", null, "settings.PasswordText", "Badge or password", "Password", "ObderenImprivataConfig_v9")]
        // 055's Linux v9 plug-ins (Hostname is left out: New is meant for client groups only, which CfgForm does not check).
        [InlineData("Linux_v9", "ObderenTimeDate_v9", null, "settings.TimeServer", "127.0.0.1", "127.0.0.2")]
        // 057: the server keeps the XML definitions (under "xprop"); XmlConfig_plg makes one plug-in of each.
        [InlineData("XmlConfig", "demo_sig", null, "@Host", "127.0.0.3", "127.0.0.4")]
        public void NewEditCopyDelete(string dll, string plugin, string nameField, string valueField, string v1, string v2, string listedAs = null)
        {
            string listed = listedAs ?? plugin;
            int g1 = Group("B1-" + plugin), g2 = Group("B2-" + plugin);
            int xprop = dll == "XmlConfig" ? RemotingClient.Instance.Reg_OpenRootWithName("xprop", true) : -1;
            if (xprop > 0)
                RemotingClient.Instance.Reg_SetValue(xprop, Microsoft.Win32.RegistryValueKind.String, plugin, XmlConfigTests.Definition);
            CfgForm form = null, form2 = null;
            string read = null;
            try
            {
                Ui.Run(() => { form = Open(g1, dll); });
                var loaded = ConsolePluginLoader.GetInstance(PluginDir, dll + "_plg.dll")[plugin];
                Assert.True(loaded.CanDo(g1, MgrConsolePluginOperation.ADD));
                Ui.Run(() => { Ui.Call(form, "AddConnection"); }, Pick(plugin),
                    f => { if (nameField != null) Set(f, nameField, "Conn1"); Set(f, valueField, v1); Ui.Ok(f); });
                ListViewItem item = null;
                Ui.Run(() => item = Items(form, listed).Single());
                var conn = (ClientConnection)item.Tag;
                Assert.Equal(new object[] { nameField == null ? conn.Name : "Conn1", g1 }, new object[] { conn.Name, conn.UserId });

                // Edit shows the stored value and stores the new one.
                Ui.Run(() => Ui.Call(form, "EditConn", conn), f => { read = Read(f, valueField); Set(f, valueField, v2); Ui.Ok(f); });
                Assert.Equal(v1, read);
                Ui.Run(() => Ui.Call(form, "EditConn", conn), f => { read = Read(f, valueField); Ui.Cancel(f); });
                Assert.Equal(v2, read);

                // Copy, then paste into the second group; the copy is that group's own.
                Assert.True(loaded.CanDo(g1, MgrConsolePluginOperation.COPY));
                Ui.Run(() => { Select(form, Items(form, listed).Single()); Ui.Call(form, "CopyConnection"); form2 = Open(g2, dll); Ui.Call(form2, "PasteConnection"); });
                Assert.True(loaded.Exists(g2, conn.Name));
                Ui.Run(() => Ui.Call(form2, "EditConn", Items(form2, listed).Single(i => ((ClientConnection)i.Tag).UserId == g2).Tag),
                    f => { read = Read(f, valueField); Ui.Cancel(f); });
                Assert.Equal(v2, read);

                // Delete asks first; the first group keeps its connection.
                Ui.Run(() => { Select(form2, Items(form2, listed).Single()); Ui.Call(form2, "DeleteConnection"); }, f => f.DialogResult = DialogResult.OK);
                Ui.Run(() => Assert.Empty(Items(form2, listed)));
                Assert.False(loaded.Exists(g2, conn.Name));
                Assert.True(loaded.Exists(g1, conn.Name));
            }
            finally
            {
                Ui.Run(() => { form?.Dispose(); form2?.Dispose(); });
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g1);
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g2);
                if (xprop > 0)
                    RemotingClient.Instance.Reg_DeleteValue(xprop, plugin);
            }
        }

        /// <summary>
        /// The terminal plug-ins edit sessions in the device's own terminal applet (term.exe), which
        /// this machine lacks; a session comes in as the plug-ins import the applet's sessions.conf.
        /// </summary>
        [Theory]
        [InlineData("NxcTelnet", "NxcTelnet", "Telnet")]
        [InlineData("NxcRexec", "NxcRexec", "Rexec")]
        [InlineData("NxcICA", "NxcICA", "ICA")]
        [InlineData("NxcFirefox", "NxcFirefox", "Browser")]
        [InlineData("NxcRDP", "NxcRDP", "RDP")]
        [InlineData("NxcTN5250E", "NxcTN5250EPrinterCfg", "TN5250PRT")]
        [InlineData("NxcVNC", "NxcVNC", "VNCviewer")]
        public void TerminalSessionsListCopyDelete(string dll, string plugin, string type)
        {
            int g1 = Group("T1-" + plugin), g2 = Group("T2-" + plugin);
            string serial = "B-" + plugin, dir = Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath(serial);
            CfgForm form = null, form2 = null;
            try
            {
                File.WriteAllText(Path.Combine(dir, "sessions.conf"), "[HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Clients\\Registration\\" + type + "\\Connections\\Host1]\r\nDescription=1Host1\r\n");
                Brimelio.Manager.NxcApi.NxcLinuxConsolePlugin.ImportSessions(RemotingClient.Instance, serial, g1);
                Ui.Run(() => form = Open(g1, dll));
                var loaded = ConsolePluginLoader.GetInstance(PluginDir, dll + "_plg.dll")[plugin];
                Ui.Run(() => Assert.Equal("Host1", ((ClientConnection)Items(form, plugin).Single().Tag).Name));

                Ui.Run(() => { Select(form, Items(form, plugin).Single()); Ui.Call(form, "CopyConnection"); form2 = Open(g2, dll); Ui.Call(form2, "PasteConnection"); });
                Assert.True(loaded.Exists(g2, "Host1"));
                Ui.Run(() => { Select(form2, Items(form2, plugin).Single()); Ui.Call(form2, "DeleteConnection"); }, f => f.DialogResult = DialogResult.OK);
                Assert.Empty(loaded.EnumerateConnections(g2));
                Assert.Equal("Host1", loaded.EnumerateConnections(g1).Single().Name);
            }
            finally
            {
                Ui.Run(() => { form?.Dispose(); form2?.Dispose(); });
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g1);
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g2);
                Directory.Delete(dir, true);
            }
        }
    }
}
