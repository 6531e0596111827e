using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console.ClientConfiguration;

// Windows Forms and the console's shared plug-in loader: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PluginsA.Tests
{
    /// <summary>
    /// Drives the console's CfgForm of one configuration group as a user does: its toolbar buttons
    /// and list, and answers each modal dialog that opens (plug-in picker, plug-in dialog,
    /// confirmation) in turn. A dialog nobody expects, or one left open, is cancelled.
    /// </summary>
    internal sealed class ConsoleDriver : IDisposable
    {
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();
        private DateTime deadline;
        public readonly List<string> Unexpected = new List<string>();
        public CfgForm Form { get; }

        /// <summary>The console on a plug-in folder holding the given plug-in file only (each list refresh asks every plug-in).</summary>
        public ConsoleDriver(int grpId, string pluginFile)
        {
            string dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins-" + pluginFile);
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins", pluginFile), System.IO.Path.Combine(dir, pluginFile), true);
            // plug-ins made anew, with the current connection
            Brimelio.Manager.Console.ConsolePluginLoader.GetInstance(dir, "none");
            Form = new CfgForm(dir, "*_plg.dll", grpId, false, true);
            Show();
        }

        /// <summary>The console on a client configuration object (XML), with the console's own plug-in folder.</summary>
        public ConsoleDriver(int xmlConfigObjectId)
        {
            Brimelio.Manager.Console.ConsolePluginLoader.GetInstance(AppDomain.CurrentDomain.BaseDirectory, "none");
            Form = new CfgForm(xmlConfigObjectId, -1, false, false);
            Show();
        }

        private void Show()
        {
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>
        /// Signs the console in (RemotingClient.Instance) to the test's server, which is also where
        /// the console reconnects to.
        /// </summary>
        public static Brimelio.Manager.Client.RemotingClient SignIn(MgrService.Tests.ServerFixture server)
        {
            // as the fixture's ConsoleSettings.json (read once, maybe before the fixture wrote it)
            var settings = Brimelio.Manager.Settings.ConsoleSettings.Instance;
            settings.Host = "127.0.0.1";
            settings.Port = server.Port;
            settings.WcfSecurityMode = System.ServiceModel.SecurityMode.None;
            settings.WcfPerCallPort = server.PerCallPort;
            // one sign-in for the tests on this server, while the console's connection is still it
            if (signedIn != null && signedInPort == server.Port && Brimelio.Manager.Client.RemotingClient.Instance == signedIn && signedIn.State == System.ServiceModel.CommunicationState.Opened)
                return signedIn;
            signedInPort = server.Port;
            return signedIn = Brimelio.Manager.Client.RemotingClient.CreateInstance(null, "127.0.0.1", server.Port, MgrService.Tests.ServerFixture.AdminUser, MgrService.Tests.ServerFixture.AdminPassword, false)
                ?? throw new InvalidOperationException("sign-in failed");
        }

        private static Brimelio.Manager.Client.RemotingClient signedIn;
        private static int signedInPort;

        public T Get<T>(string field) => Field<T>(Form, field);

        /// <summary>A private field of a form the console opened.</summary>
        public static T Field<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        public List<ClientConnection> Connections => Get<ListView>("appsListView").Items.Cast<ListViewItem>().Select(i => (ClientConnection)i.Tag).ToList();

        /// <summary>Clicks a toolbar button (when enabled) with the given dialogs answered in turn.</summary>
        public bool Click(string button, params Action<Form>[] dialogs)
        {
            var item = Get<ToolStripButton>(button);
            if (!item.Enabled) return false;
            Run(() => item.PerformClick(), dialogs);
            return true;
        }

        /// <summary>Selects the one connection of the plug-in in the list (as a click does).</summary>
        public ClientConnection Select(string plugin)
        {
            var items = Get<ListView>("appsListView").Items.Cast<ListViewItem>().ToList();
            items.ForEach(i => i.Selected = false);
            var item = items.SingleOrDefault(i => ((ClientConnection)i.Tag).PluginName == plugin)
                ?? throw new InvalidOperationException(plugin + " not listed; dialogs: " + string.Join(" | ", Unexpected) + "; connection " + Brimelio.Manager.Client.RemotingClient.Instance.State + "; stored: "
                    + string.Join(",", Get<Brimelio.Manager.Console.ConsolePluginLoader>("loader")[plugin].EnumerateConnections(Get<int>("grpId")).Select(c => c.Name)));
            item.Selected = true;
            Application.DoEvents();
            return (ClientConnection)item.Tag;
        }

        /// <summary>Opens the connection's editor: a double click on its row, raised as the window system raises it (no public call clicks a row).</summary>
        public void Edit(ClientConnection conn, params Action<Form>[] dialogs)
        {
            var row = Get<ListView>("appsListView").Items.Cast<ListViewItem>().First(i => i.Tag == conn || ((ClientConnection)i.Tag).MemeberwiseEquals(conn)).Bounds;
            var e = new MouseEventArgs(MouseButtons.Left, 2, row.X + 5, row.Y + row.Height / 2, 0);
            Run(() => typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<ListView>("appsListView"), new object[] { e }), dialogs);
        }

        private void Run(Action action, Action<Form>[] dialogs)
        {
            foreach (var d in dialogs) answers.Enqueue(d);
            deadline = DateTime.UtcNow.AddSeconds(30);
            // Ticks from a thread timer posted to the form's thread: an idle modal loop under Xvfb
            // need not wake for a Forms timer.
            var ticker = new System.Threading.Timer(_ => Form.BeginInvoke((Action)Answer), null, 100, 100);
            try { action(); }
            finally { using (var gone = new System.Threading.ManualResetEvent(false)) { ticker.Dispose(gone); gone.WaitOne(); } }
            Application.DoEvents();
            foreach (var f in OpenModal()) f.Close();
            answers.Clear();
        }

        private static List<Form> OpenModal() => Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();

        private void Answer()
        {
            foreach (var f in OpenModal())
            {
                // a dialog is answered once it has settled (its Load has bound its fields)
                if (!shown.ContainsKey(f)) shown[f] = DateTime.UtcNow;
                if (DateTime.UtcNow - shown[f] < TimeSpan.FromMilliseconds(300)) continue;
                if (seen.Add(f))
                {
                    if (answers.Count > 0)
                    {
                        try { answers.Dequeue()(f); }
                        catch (Exception ex) { Unexpected.Add(f.Text + ": " + ex.Message); f.DialogResult = DialogResult.Cancel; }
                    }
                    else
                    {
                        Unexpected.Add(f.Text + ": " + f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                        f.DialogResult = DialogResult.Cancel;
                    }
                }
                else if (DateTime.UtcNow > deadline)
                {
                    Unexpected.Add(f.Text + ": left open");
                    f.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>The plug-in picker: chooses the plug-in and confirms.</summary>
        public static Action<Form> Pick(string plugin) => f =>
        {
            var list = All<ListBox>((PluginListForm)f).Single();
            list.SelectedItem = list.Items.Cast<object>().SingleOrDefault(i => ItemPlugin(i) == plugin)
                ?? throw new InvalidOperationException(plugin + " not offered: " + string.Join(", ", list.Items.Cast<object>().Select(ItemPlugin)));
            Ok(f);
        };

        private static string ItemPlugin(object item) =>
            ((Brimelio.Manager.Console.IMgrConsolePlugin)item.GetType().GetField("Plugin").GetValue(item)).GetPluginName();

        /// <summary>Confirms a dialog with its OK / accept button.</summary>
        public static void Ok(Form f)
        {
            var ok = (f.AcceptButton as Button) ?? All<Button>(f).First(b => b.Name == "okButton" || b.Text.Replace("&", "").ToUpperInvariant() == "OK");
            ok.PerformClick();
            if (f.Visible && f.DialogResult == DialogResult.None && ok.DialogResult != DialogResult.None)
                f.DialogResult = ok.DialogResult;
        }

        /// <summary>Sets the dialog's fields (by control name, else by settings property), then OK.</summary>
        public static Action<Form> Fill(IDictionary<string, string> values, IDictionary<string, string> expect = null) => f =>
        {
            if (expect != null)
                foreach (var kv in expect)
                    if (Read(f, kv.Key) != kv.Value) throw new InvalidOperationException(kv.Key + " reads '" + Read(f, kv.Key) + "', expected '" + kv.Value + "'");
            foreach (var kv in values) Write(f, kv.Key, kv.Value);
            Ok(f);
        };

        /// <summary>Checks the stored values the dialog shows, and cancels it.</summary>
        public static Action<Form> Expect(IDictionary<string, string> expect) => f =>
        {
            foreach (var kv in expect)
                if (Read(f, kv.Key) != kv.Value) throw new InvalidOperationException(kv.Key + " reads '" + Read(f, kv.Key) + "', expected '" + kv.Value + "'");
            f.DialogResult = DialogResult.Cancel;
        };

        /// <summary>Answers a confirmation (message box) with OK.</summary>
        public static void Confirm(Form f) => f.DialogResult = DialogResult.OK;

        private static IEnumerable<T> All<T>(Control c) => c.Controls.Cast<Control>().SelectMany(x => (x is T t ? new[] { t } : new T[0]).Concat(All<T>(x)));

        private static string Read(Form f, string key)
        {
            var c = f.Controls.Find(key, true).FirstOrDefault();
            if (c != null) return c is CheckBox cb ? cb.Checked.ToString() : c is RadioButton rb ? rb.Checked.ToString() : c.Text;
            var (obj, prop) = SettingsProperty(f, key);
            return Convert.ToString(prop.GetValue(obj));
        }

        private static void Write(Form f, string key, string value)
        {
            var c = f.Controls.Find(key, true).FirstOrDefault();
            if (c is CheckBox cb) cb.Checked = bool.Parse(value);
            else if (c is RadioButton rb) rb.Checked = bool.Parse(value);
            else if (c is NumericUpDown n) n.Value = decimal.Parse(value);
            else if (c is ComboBox box && box.DropDownStyle == ComboBoxStyle.DropDownList) box.SelectedIndex = box.FindStringExact(value);
            else if (c != null) c.Text = value;
            else
            {
                var (obj, prop) = SettingsProperty(f, key);
                prop.SetValue(obj, prop.Converter.ConvertFromInvariantString(value));
            }
            // as typing does: the bound settings take the value
            c?.DataBindings.Cast<Binding>().ToList().ForEach(b => b.WriteValue());
        }

        private static (object, PropertyDescriptor) SettingsProperty(Form f, string key)
        {
            foreach (object obj in new[] { f.GetType().GetProperty("Settings")?.GetValue(f) ?? f.GetType().GetField("settings", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f), All<PropertyGrid>(f).FirstOrDefault()?.SelectedObject, f })
                if (obj != null && TypeDescriptor.GetProperties(obj)[key] != null) return (obj, TypeDescriptor.GetProperties(obj)[key]);
            throw new InvalidOperationException("no field " + key);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Application.DoEvents();
        }
    }
}
