using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Console.ClientConfiguration;
using Brimelio.Manager.Console.Debug;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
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

        static int Group(string name, ConfigGroupType type = ConfigGroupType.ThinClientGroup)
        {
            var rem = RemotingClient.Instance;
            return rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Unknown,
                type, name, name, "", "");
        }

        /// <summary>
        /// A field "member.Property" is a property of the settings object a dialog edits (a property
        /// grid's); "@Name" is XmlConfigForm's field control of the definition's property Name. A
        /// field's data bindings are written as when the user leaves it.
        /// </summary>
        static void Set(Form f, string field, string text)
        {
            var path = field.Split('.');
            if (field[0] == '@') XmlField(f, field.Substring(1)).Value = text;
            else if (path.Length == 1)
            {
                var c = Shown(Ui.Get<Control>(f, field));
                if (c is CheckBox box) box.Checked = bool.Parse(text); else c.Text = text;
                foreach (Binding b in c.DataBindings) b.WriteValue();
            }
            else { var o = Ui.Get<object>(f, path[0]); o.GetType().GetProperty(path[1]).SetValue(o, text); }
        }

        /// <summary>A control on a tab page is bound once its page has been shown, as the user does.</summary>
        static Control Shown(Control c)
        {
            for (var p = c.Parent; p != null; p = p.Parent)
                if (p is TabPage page) ((TabControl)page.Parent).SelectedTab = page;
            return c;
        }

        static IXmlConfigField XmlField(Control c, string name)
        {
            return c.Controls.Cast<Control>().Select(x => x is IXmlConfigControl xc && xc.Property.Name == name ? (IXmlConfigField)x : XmlField(x, name)).FirstOrDefault(x => x != null);
        }

        static string Read(Form f, string field)
        {
            var path = field.Split('.');
            if (field[0] == '@') return XmlField(f, field.Substring(1)).Value;
            if (path.Length == 1) { var c = Shown(Ui.Get<Control>(f, field)); return c is CheckBox box ? box.Checked.ToString() : c.Text; }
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

        /// <summary>Opens the connection's editor: a double click on its row (as the list shows it now).</summary>
        static void Edit(CfgForm form, ListViewItem item)
        {
            var list = Ui.Get<ListView>(form, "appsListView");
            Ui.Click(list, list.Items.Cast<ListViewItem>().First(i => ((ClientConnection)i.Tag).MemeberwiseEquals((ClientConnection)item.Tag)), MouseButtons.Left, 2);
        }

        /// <summary>The files page's Add button.</summary>
        static void AddFiles(Form f) => Ui.Press(All(f).OfType<Button>().Single(b => b.Text == "Add..."));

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
        [InlineData("ObderenQuest", "ObderenQuestConfig", "nameTextBox", "serverTextBox", "127.0.0.1", "127.0.0.2")]
        [InlineData("ObderenRdp", "ObderenRdpConfig", "connNameTextBox", "serverComboBox", "127.0.0.1", "127.0.0.2")]
        // v10 shares v9's settings, dialog and storage, and lists them under v9's name (EnumerateConnections is v9's).
        [InlineData("ObderenImprivata", "ObderenImprivataConfig_v10", null, "settings.PasswordText", "Badge or password", "Password", "ObderenImprivataConfig_v9")]
        // 055's Linux v9 plug-ins. Hostname offers New on client groups only and deletes from other groups only.
        [InlineData("Linux_v9", "ObderenTimeDate_v9", null, "settings.TimeServer", "127.0.0.1", "127.0.0.2")]
        [InlineData("Linux_v9", "ObderenSecurity_v9", null, "hideConnConfigCheckBox", "True", "False")]
        [InlineData("Linux_v9", "ObderenDesktop_v9", null, "autoHideCheckBox", "True", "False")]
        [InlineData("Linux_v9", "ObderenVncShadowing_v9", null, "protectedCheckBox", "True", "False")]
        [InlineData("Linux_v9", "ObderenHostname_v9", null, "hostnameTextBox", "pc-1", "pc-2", null, ConfigGroupType.XmlConfigClient)]
        // 057: the server keeps the XML definitions (under "xprop"); XmlConfig_plg makes one plug-in of each.
        [InlineData("XmlConfig", "demo_sig", null, "@Host", "127.0.0.3", "127.0.0.4")]
        public void NewEditCopyDelete(string dll, string plugin, string nameField, string valueField, string v1, string v2, string listedAs = null, ConfigGroupType g1Type = ConfigGroupType.ThinClientGroup)
        {
            string listed = listedAs ?? plugin;
            int g1 = Group("B1-" + plugin, g1Type), g2 = Group("B2-" + plugin);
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
                Ui.Run(() => Ui.Press(form, "addToolStripButton"), Pick(plugin),
                    f => { if (nameField != null) Set(f, nameField, "Conn1"); Set(f, valueField, v1); Ui.Ok(f); });
                ListViewItem item = null;
                Ui.Run(() => item = Items(form, listed).Single());
                var conn = (ClientConnection)item.Tag;
                Assert.Equal(new object[] { nameField == null ? conn.Name : "Conn1", g1 }, new object[] { conn.Name, conn.UserId });

                // Edit shows the stored value and stores the new one.
                Ui.Run(() => Edit(form, item), f => { read = Read(f, valueField); Set(f, valueField, v2); Ui.Ok(f); });
                Assert.Equal(v1, read);
                Ui.Run(() => Edit(form, Items(form, listed).Single()), f => { read = Read(f, valueField); Ui.Cancel(f); });
                Assert.Equal(v2, read);

                // Copy, then paste into the second group; the copy is that group's own.
                Assert.True(loaded.CanDo(g1, MgrConsolePluginOperation.COPY));
                Ui.Run(() => { Select(form, Items(form, listed).Single()); Ui.Press(form, "copyToolStripButton"); form2 = Open(g2, dll); Ui.Press(form2, "pasteToolStripButton"); });
                Assert.True(loaded.Exists(g2, conn.Name));
                Ui.Run(() => Edit(form2, Items(form2, listed).Single(i => ((ClientConnection)i.Tag).UserId == g2)),
                    f => { read = Read(f, valueField); Ui.Cancel(f); });
                Assert.Equal(v2, read);

                // Delete asks first; the first group keeps its connection.
                Ui.Run(() => { Select(form2, Items(form2, listed).Single()); Ui.Press(form2, "deleteToolStripButton"); }, f => f.DialogResult = DialogResult.OK);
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

        /// <summary>New display settings start from the group's session values, also where display settings are stored.</summary>
        [Fact]
        public void NxcDisplayNewShowsTheSessionTheme()
        {
            var rem = RemotingClient.Instance;
            int g = Group("D1-NxcDisplay"), root = rem.Reg_OpenRoot(g, true);
            CfgForm form = null;
            string read = null;
            try
            {
                rem.Reg_SetValue(rem.Reg_CreateKey(root, @"properties\display"), Microsoft.Win32.RegistryValueKind.String, "theme", "LookXP-BOS");
                rem.Reg_SetValue(rem.Reg_CreateKey(root, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Compumaster\WM"), Microsoft.Win32.RegistryValueKind.String, "THEME", "LookXP-WXPBlue");
                Ui.Run(() => { form = Open(g, "NxcDisplay"); Ui.Press(form, "addToolStripButton"); }, Pick("NxcDisplay"), f => { read = Read(f, "cbTheme"); Ui.Cancel(f); });
                Assert.Equal("XP Style Blue", read);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                rem.ConfigGroup_DeleteGroup(g);
            }
        }

        /// <summary>A connection copied into a Linux template gives the template a new uuid, so its clients take the change.</summary>
        [Theory]
        [InlineData("ObderenRdp", "ObderenRdpConfig", @"rdesktop\Connections")]
        [InlineData("Nxc2x", "Nxc2xConfig", @"2X\Connections")]
        [InlineData("ObderenKaviza", "ObderenKavizaConfig", @"kaviza\Connections")]
        public void CopyIntoATemplateRenewsItsUuid(string dll, string plugin, string connections)
        {
            var rem = RemotingClient.Instance;
            int g = Group("C1-" + plugin), t = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Linux, ConfigGroupType.Template, "C2-" + plugin, "C2-" + plugin, "", "");
            Func<string> uuid = () => { int k = rem.Reg_OpenKey(rem.Reg_OpenRoot(t, false), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template", false); return k > 0 ? rem.Reg_GetValue(k, "template_uuid").String : null; };
            try
            {
                rem.Reg_SetValue(rem.Reg_CreateKey(rem.Reg_OpenRoot(g, true), connections + @"\Conn1"), Microsoft.Win32.RegistryValueKind.String, "Server", "127.0.0.1");
                string before = uuid();
                var loaded = ConsolePluginLoader.GetInstance(PluginDir, dll + "_plg.dll")[plugin];
                Ui.Run(() => loaded.Copy(g, "Conn1", t));
                Assert.True(loaded.Exists(t, "Conn1"));
                Assert.NotEqual(before, uuid() ?? before);
            }
            finally
            {
                rem.ConfigGroup_DeleteGroup(g);
                rem.ConfigGroup_DeleteGroup(t);
            }
        }

        /// <summary>
        /// The global registry view (GRDebug) lists one entry; Edit opens the console's registry
        /// explorer on the server's registry roots, where a value under a group's root is edited
        /// through the value dialog and deleted.
        /// </summary>
        [Fact]
        public void GlobalRegistryExplorerEditsAndDeletesAValue()
        {
            var rem = RemotingClient.Instance;
            int g = Group("B-GRDebug");
            int root = rem.Reg_OpenRoot(g, true), key = rem.Reg_CreateKey(root, "B-GRDebug");
            rem.Reg_SetValue(key, Microsoft.Win32.RegistryValueKind.String, "V", "1");
            CfgForm form = null;
            RegExplorer explorer = null;
            string read = null;
            try
            {
                Ui.Run(() =>
                {
                    form = Open(g, "GRDebug");
                    Edit(form, Items(form, "GlobalRegDebug").Single());
                    explorer = Application.OpenForms.OfType<RegExplorer>().Single();
                    var tv = Ui.Get<TreeView>(explorer, "tv");
                    tv.SelectedNode = tv.Nodes.Cast<TreeNode>().Single(n => n.Name == root.ToString());
                    tv.SelectedNode = tv.SelectedNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "B-GRDebug");
                    Ui.Click(Ui.Get<ListView>(explorer, "lv"), Ui.Get<ListView>(explorer, "lv").Items["V"], MouseButtons.Right);
                    Ui.Press(explorer, "tsmiLvModify");
                }, f => { read = Ui.Get<TextBox>(f, "tbData").Text; Ui.Get<TextBox>(f, "tbData").Text = "2"; Ui.Ok(f); });
                Assert.Equal("1", read);
                Assert.Equal("2", rem.Reg_GetValue(key, "V").String);

                Ui.Run(() => { Ui.Click(Ui.Get<ListView>(explorer, "lv"), Ui.Get<ListView>(explorer, "lv").Items["V"], MouseButtons.Right); Ui.Press(explorer, "tsmiLvDelete"); });
                Assert.DoesNotContain("V", rem.Reg_EnumerateValues(key));
            }
            finally
            {
                Ui.Run(() => { explorer?.Dispose(); form?.Dispose(); });
                rem.ConfigGroup_DeleteGroup(g);
            }
        }

        /// <summary>
        /// The licence page (055) adds a device's licence files through its own file dialog; files
        /// that make no licence are refused with the page's message and nothing is queued.
        /// </summary>
        [Fact]
        public void LicencePageRefusesFilesThatAreNoLicence()
        {
            int g = Group("B-Licence");
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "cert.pem"), "not a certificate");
            File.WriteAllText(Path.Combine(dir, "key.pem"), "not a key");
            CfgForm form = null;
            string message = null;
            int queued = -1;
            try
            {
                Ui.Run(() => form = Open(g, "Linux_v9"));
                Ui.Run(() => Ui.Press(form, "addToolStripButton"), Pick("LicenseConfig_v9"),
                    f => { AddFiles(f); queued = Ui.Get<ListBox>(f, "filesListBox").Items.Count; Ui.Ok(f); },
                    OpenFiles(dir, "cert.pem", "key.pem"),
                    f => { message = Ui.Get<string>(f, "msgbox_text"); Ui.Ok(f); });
                Assert.StartsWith("No licence found", message);
                Assert.Equal(0, queued);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
                Directory.Delete(dir, true);
                DropArchive("B-Licence");
            }
        }

        /// <summary>
        /// The certificate page (055) adds a certificate to the group's configuration archive: the
        /// console copies it into the image-store share (a folder of this run shared as ImageStore),
        /// the server moves it into the group's archive; removing it takes it out again.
        /// </summary>
        [Fact]
        public void CertificatePageAddsAndRemovesACertificate()
        {
            int g = Group("B-Cert");
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cert-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "ca.pem"), "-----BEGIN CERTIFICATE-----");
            Func<string[]> archive = () => RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList("B-Cert", @"tmp\config\files\cacerts\*.pem").ToArray();
            CfgForm form = null;
            string[] listed = null;
            try
            {
                ShareStore();
                Ui.Run(() => { form = Open(g, "Linux_v9"); Edit(form, Items(form, "ObderenCertConfig_v9").Single()); },
                    f => { AddFiles(f); Ui.Ok(f); }, OpenFiles(dir, "ca.pem"));
                Assert.Equal(new[] { "tmp/config/files/cacerts/ca.pem" }, archive().Select(p => p.Replace('\\', '/')));

                Ui.Run(() => Edit(form, Items(form, "ObderenCertConfig_v9").Single()),
                    f => { var list = Ui.Get<ListBox>(f, "filesListBox"); listed = list.Items.Cast<string>().ToArray(); list.SelectedIndex = 0; All(f).OfType<Button>().Single(b => b.Text == "Remove").PerformClick(); Ui.Ok(f); });
                Assert.Single(listed);
                Assert.Empty(archive());
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
                Directory.Delete(dir, true);
                DropArchive("B-Cert");
            }
        }

        /// <summary>
        /// The v10 certificate page (016) of an XML-configured client's group: an imported
        /// certificate is written as PEM (.crt) and goes through the share into the group's
        /// archive; removing it (after the page asks) takes it out again.
        /// </summary>
        [Fact]
        public void V10CertificatePageAddsAndRemovesACertificate()
        {
            int g = Group("B-Cert10", ConfigGroupType.XmlConfigClient);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cert-" + Guid.NewGuid().ToString("N"))).FullName;
            // Any certificate will do; a public CA certificate of this machine is used.
            File.Copy(Directory.GetFiles("/etc/ssl/certs", "*.pem").First(), Path.Combine(dir, "ca.pem"));
            Func<string[]> archive = () => RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList("B-Cert10", @"tmp\config\files\cacerts\*.crt").ToArray();
            CfgForm form = null;
            try
            {
                ShareStore();
                Ui.Run(() => { form = Open(g, "Linux_v10"); Edit(form, Items(form, "ObderenCertConfig_v10").Single()); },
                    f => { Ui.Press(f, "importButton"); Ui.Ok(f); }, OpenFiles(dir, "ca.pem"));
                Assert.Equal(new[] { "tmp/config/files/cacerts/ca.crt" }, archive().Select(p => p.Replace('\\', '/')));

                // The form loads its list behind a progress dialog: the answer waits until the list is filled.
                Action<Form> remove = null;
                remove = f =>
                {
                    var list = Ui.Get<ListView>(f, "filesObjectListView");
                    if (list.Items.Count == 0) { System.Threading.Tasks.Task.Delay(200).ContinueWith(_ => { if (!f.IsDisposed) f.BeginInvoke((Action)(() => remove(f))); }); return; }
                    list.Items[0].Selected = true; Ui.Press(f, "deleteButton"); Ui.Ok(f);
                };
                Ui.Run(() => Edit(form, Items(form, "ObderenCertConfig_v10").Single()),
                    remove, f => f.DialogResult = DialogResult.Yes);
                Assert.Empty(archive());
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
                Directory.Delete(dir, true);
                DropArchive("B-Cert10");
            }
        }

        /// <summary>The server keeps a group's archive in the repository beside its program.</summary>
        static void DropArchive(string group)
        {
            string archive = Path.Combine(ServerFixture.ServerDir, "repository", group);
            if (Directory.Exists(archive)) Directory.Delete(archive, true);
        }

        /// <summary>The image store: a folder of the server's run, shared as ImageStore on this machine.</summary>
        static void ShareStore()
        {
            string store = Path.Combine(signedIn.WorkDir, "ImageStore");
            Directory.CreateDirectory(store);
            ShareSettings.Instance.SharePath = store;
            ShareSettings.Instance.Save();
            NetShare.Delete(ShareSettings.DEFAULT_SHARE_NAME);
            NetShare.Add(store, ShareSettings.DEFAULT_SHARE_NAME, "");
            // Mono writes registry changes to disk later; the server reads them from there.
            foreach (string key in new[] { ShareSettings.REG_SHARE_KEY, @"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares" })
                using (var k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key)) k.Flush();
        }

        /// <summary>Answers Mono's open-file dialog: goes to the folder, then opens the files.</summary>
        static Action<Form> OpenFiles(string dir, params string[] names)
        {
            return f =>
            {
                var combos = All(f).OfType<ComboBox>().ToList();
                var name = combos[combos.Count - 2];
                var open = All(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open");
                name.Text = dir;
                open.PerformClick();
                name.Text = string.Join(" ", names.Select(n => "\"" + n + "\""));
                open.PerformClick();
            };
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        /// <summary>
        /// The template information page (055) shows what the server keeps of a Linux template: its
        /// name, and the id, manager version and date the server sets when the template changes.
        /// </summary>
        [Fact]
        public void TemplateInfoShowsWhatTheServerKeeps()
        {
            var rem = RemotingClient.Instance;
            int t = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Linux, ConfigGroupType.Template, "B-Tmpl", "B-Tmpl", "", "");
            // The name is stored as the server's template generation stores it.
            int key = rem.Reg_OpenKey(rem.Reg_OpenRoot(t, true), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template", true);
            rem.Reg_SetValue(key, Microsoft.Win32.RegistryValueKind.String, "template_name", "B-Tmpl");
            CfgForm form = null;
            string[] shown = null;
            try
            {
                Assert.True(rem.ClientCfg_UpdateConfigUuid(t));
                Ui.Run(() => { form = Open(t, "Linux_v9"); Edit(form, Items(form, "ObderenTemplateInfo_v9").Single()); },
                    f => { shown = new[] { "TemplateName", "TemplateUuid", "TemplateManagerVersion" }.Select(p => Ui.Get<string>(f, p)).ToArray(); Ui.Ok(f); });
                Assert.Equal(new[] { "B-Tmpl", rem.Reg_GetValue(key, "template_uuid").String }, shown.Take(2));
                Assert.NotEmpty(shown[2]);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                rem.ConfigGroup_DeleteGroup(t);
            }
        }

        /// <summary>
        /// The template information page (055) of a template whose id is blank shows no id, also
        /// after the page has shown another template's.
        /// </summary>
        [Fact]
        public void TemplateInfoShowsNoIdOfAnotherTemplate()
        {
            var rem = RemotingClient.Instance;
            int[] t = new[] { "B-TmplA", "B-TmplB" }.Select(n => rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Linux, ConfigGroupType.Template, n, n, "", "")).ToArray();
            foreach (int id in t)
                rem.Reg_SetValue(rem.Reg_OpenKey(rem.Reg_OpenRoot(id, true), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template", true), Microsoft.Win32.RegistryValueKind.String, "template_name", "B-Tmpl");
            CfgForm form = null;
            string shown = null;
            try
            {
                Assert.True(rem.ClientCfg_UpdateConfigUuid(t[0]));
                foreach (int id in t)
                    Ui.Run(() => { form?.Dispose(); form = Open(id, "Linux_v9"); Edit(form, Items(form, "ObderenTemplateInfo_v9").Single()); },
                        f => { shown = Ui.Get<string>(f, "TemplateUuid"); Ui.Ok(f); });
                Assert.Equal("", shown);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                foreach (int id in t)
                    rem.ConfigGroup_DeleteGroup(id);
            }
        }

        /// <summary>
        /// The network page (055): New adds a wireless connection (its SSID, then its settings
        /// dialog) and stores the configuration; Edit lists it; Delete removes the configuration.
        /// </summary>
        [Fact]
        public void NetworkPageAddsAWirelessConnection()
        {
            int g = Group("B-Network");
            CfgForm form = null;
            string[] listed = null;
            try
            {
                Ui.Run(() => form = Open(g, "Linux_v9"));
                Ui.Run(() => Ui.Press(form, "addToolStripButton"), Pick("ObderenNetwork_v9"),
                    f => { Ui.Press(f, "addButton"); Ui.Ok(f); },
                    f => { Ui.Get<ComboBox>(f, "ssidComboBox").Text = "B-WLAN"; Ui.Press(f, "okButton"); },
                    Ui.Ok);
                Func<ListViewItem> item = () => Ui.Get<ListView>(form, "appsListView").Items.Cast<ListViewItem>().Single(i => ((ClientConnection)i.Tag).PluginName == "ObderenNetwork_v9");
                Ui.Run(() => Edit(form, item()),
                    f => { listed = Ui.Get<Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig.NetworkConfig>(f, "settings").Connections.OfType<Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig.WirelessConnection>().Select(c => c.Essid).ToArray(); Ui.Cancel(f); });
                Assert.Equal(new[] { "B-WLAN" }, listed);

                Ui.Run(() => { Select(form, item()); Ui.Press(form, "deleteToolStripButton"); }, f => f.DialogResult = DialogResult.OK);
                Assert.False(Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig.NetworkConfig.Exists(g));
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
                DropArchive("B-Network");
            }
        }

        /// <summary>The network page (055): OK that stores an added connection renews the Linux template's id.</summary>
        [Fact]
        public void NetworkPageOkRenewsTheTemplateId()
        {
            var rem = RemotingClient.Instance;
            int t = rem.ConfigGroup_Insert(rem.ConfigGroup_GetRootId(ConfigGroupType.Hierarchical), ClientPlatform.Linux, ConfigGroupType.Template, "B-NetTmpl", "B-NetTmpl", "", "");
            Func<string> uuid = () => { int k = rem.Reg_OpenKey(rem.Reg_OpenRoot(t, false), @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia\template", false); return k > 0 ? rem.Reg_GetValue(k, "template_uuid").String : null; };
            CfgForm form = null;
            try
            {
                string before = uuid();
                Ui.Run(() => form = Open(t, "Linux_v9"));
                Ui.Run(() => Ui.Press(form, "addToolStripButton"), Pick("ObderenNetwork_v9"),
                    f => { Ui.Press(f, "addButton"); Ui.Ok(f); },
                    f => { Ui.Get<ComboBox>(f, "ssidComboBox").Text = "B-WLAN"; Ui.Press(f, "okButton"); },
                    Ui.Ok);
                Assert.NotEqual(before, uuid() ?? before);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                rem.ConfigGroup_DeleteGroup(t);
                DropArchive("B-NetTmpl");
            }
        }

        /// <summary>
        /// The desktop page (055) keeps a stored wallpaper that its list does not show (no such
        /// file in the share) when OK is pressed, and stores the page's other changes with it.
        /// </summary>
        [Fact]
        public void DesktopPageKeepsAWallpaperItDoesNotList()
        {
            int g = Group("B-Desktop");
            CfgForm form = null;
            try
            {
                Assert.True(new Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.ObderenDesktopSettings { WallpaperPath = "/config/files/gone.jpg" }.Save(g));
                string wallpaper = Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.ObderenDesktopSettings.Load(g).WallpaperPath;
                Ui.Run(() => { form = Open(g, "Linux_v9"); Edit(form, Items(form, "ObderenDesktop_v9").Single()); },
                    f => { Set(f, "autoHideCheckBox", "True"); Ui.Ok(f); });
                var stored = Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig.ObderenDesktopSettings.Load(g);
                Assert.Equal(new object[] { wallpaper, true }, new object[] { stored.WallpaperPath, stored.AutoHideTaskbar });
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
            }
        }

        /// <summary>A network configuration (055) saved without certificates stores the encoded "none" for both.</summary>
        [Fact]
        public void NetworkSaveStoresNoneForMissingCertificates()
        {
            int g = Group("B-NetNone");
            try
            {
                Assert.True(new Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig.NetworkConfig(g).Save());
                var lan = Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig.NetworkConfig.LoadFromDatabase(g).LanConnection;
                Assert.Equal(new[] { "none", "none" }, new[] { ObderenStringBlur.Decode(lan.CACert), ObderenStringBlur.Decode(lan.CLCert) });
            }
            finally
            {
                RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
            }
        }

        /// <summary>
        /// A group whose client has this serial, with the terminal applet (term.exe) a script of
        /// this machine; record is where the scripts write the arguments they get.
        /// </summary>
        static int TerminalGroup(string serial, string script, out string record)
        {
            int g = Group(serial);
            var rem = RemotingClient.Instance;
            string fltk = Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.FLTK_UTILS_PATH, Brimelio.Manager.NxcApi.NxcConsolePlugin.DEF_FLTK);
            string tool = Path.Combine(fltk, "term.exe");
            record = Path.Combine(fltk, "args.txt");
            rem.Reg_SetValue(rem.Reg_CreateKey(rem.Reg_OpenRoot(g, true), "properties"), Microsoft.Win32.RegistryValueKind.String, "Serial", serial);
            Directory.CreateDirectory(fltk);
            File.WriteAllText(tool, script);
            System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
            return g;
        }

        /// <summary>
        /// Removes the group, the applet and the exported sessions.
        /// </summary>
        static void DropTerminalGroup(int g, string serial)
        {
            RemotingClient.Instance.ConfigGroup_DeleteGroup(g);
            Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.UTILS_PATH, true);
            Directory.Delete(Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath(serial), true);
        }

        /// <summary>
        /// New of a terminal plug-in (here Telnet) runs the terminal applet (term.exe, a script
        /// here) with the client type, in the group's exported sessions; the session it adds is
        /// imported and listed as the group's own.
        /// </summary>
        [Fact]
        public void TerminalNewRunsTheAppletAndListsItsSession()
        {
            string serial = "B-TelnetNew";
            int g = TerminalGroup(serial, "#!/bin/sh\nprintf '[HKEY_LOCAL_MACHINE\\\\Software\\\\Microsoft\\\\WBT\\\\Clients\\\\Registration\\\\Telnet\\\\Connections\\\\Host2]\\nDescription=1Host2\\n' >> \"$REGISTRYPATH\"\necho \"$*\" > \"$(dirname \"$0\")/args.txt\"\n", out string record);
            CfgForm form = null;
            try
            {
                Ui.Run(() => form = Open(g, "NxcTelnet"));
                Ui.Run(() => Ui.Press(form, "addToolStripButton"), Pick("NxcTelnet"));
                // The applet runs on the plug-in's own thread, which then imports its sessions.
                var loaded = ConsolePluginLoader.GetInstance(PluginDir, "NxcTelnet_plg.dll")["NxcTelnet"];
                for (var until = DateTime.UtcNow.AddSeconds(30); !loaded.Exists(g, "Host2") && DateTime.UtcNow < until;) System.Threading.Thread.Sleep(200);
                Assert.Equal("-c telnet", File.ReadAllText(record).Trim());
                Assert.Equal(g, loaded.EnumerateConnections(g).Single(c => c.Name == "Host2").UserId);
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                DropTerminalGroup(g, serial);
            }
        }

        /// <summary>Edit of a session whose name has a space hands the applet that name as one argument after -s.</summary>
        [Fact]
        public void TerminalEditPassesANameWithASpaceAsOneArgument()
        {
            string serial = "B-TelnetEdit";
            int g = TerminalGroup(serial, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args.tmp\"; mv \"$(dirname \"$0\")/args.tmp\" \"$(dirname \"$0\")/args.txt\"\n", out string record);
            CfgForm form = null;
            try
            {
                File.WriteAllText(Path.Combine(Brimelio.Manager.NxcApi.NxcConsolePlugin.GetConfigPath(serial), "sessions.conf"), "[HKEY_LOCAL_MACHINE\\Software\\Microsoft\\WBT\\Clients\\Registration\\Telnet\\Connections\\Host 1]\r\nDescription=1Host 1\r\n");
                Brimelio.Manager.NxcApi.NxcLinuxConsolePlugin.ImportSessions(RemotingClient.Instance, serial, g);
                Ui.Run(() => form = Open(g, "NxcTelnet"));
                Ui.Run(() => Edit(form, Items(form, "NxcTelnet").Single()));
                for (var until = DateTime.UtcNow.AddSeconds(30); !File.Exists(record) && DateTime.UtcNow < until;) System.Threading.Thread.Sleep(200);
                Assert.Equal(new[] { "-c", "telnet", "-s", "Host 1" }, File.ReadAllLines(record));
            }
            finally
            {
                Ui.Run(() => form?.Dispose());
                DropTerminalGroup(g, serial);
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
        [InlineData("NxcTN5250E", "NxcTN5250EDisplayCfg", "TN5250DSP")]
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

                Ui.Run(() => { Select(form, Items(form, plugin).Single()); Ui.Press(form, "copyToolStripButton"); form2 = Open(g2, dll); Ui.Press(form2, "pasteToolStripButton"); });
                Assert.True(loaded.Exists(g2, "Host1"));
                Ui.Run(() => { Select(form2, Items(form2, plugin).Single()); Ui.Press(form2, "deleteToolStripButton"); }, f => f.DialogResult = DialogResult.OK);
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
