using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using MgrService.Tests;
using Xunit;

namespace MgrConsole.Tests
{
    /// <summary>
    /// The host example (out/MgrConsole/MmcHost.exe, its Main on a UI thread of its own) against the running
    /// server, started before any other form of the tests (Mono's Windows Forms posts BackgroundWorker results to
    /// the first thread that made a control, so every test acts on this one thread), signed in through the console's connection dialog. Tests act on the UI thread through Ui()
    /// and answer the dialogs the console opens (modal ones through Modal and Answer, with timeouts).
    /// </summary>
    public sealed class ConsoleFixture : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        public ServerFixture Server { get; }
        /// <summary>The image store: a folder of this run shared as "ImageStore".</summary>
        public string Store { get; } = Path.Combine(Path.GetTempPath(), "mgrconsole-store-" + Guid.NewGuid().ToString("N"));
        private static readonly string RegistryDir = Path.Combine(Path.GetTempPath(), "mgrconsole-registry-" + Guid.NewGuid().ToString("N"));
        public Form Window { get; private set; }
        public SnapinControl Console { get; private set; }
        /// <summary>The console's own connection (the one it signed in last): the tests ask the server through it, since Mono's
        /// Net.TCP listener encodes the messages of all its connections with one binary dictionary, so a second connection busy
        /// at the same time garbles them (README).</summary>
        public RemotingClient Client => (RemotingClient)typeof(RemotingClient).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private Thread ui;

        static ConsoleFixture()
        {
            // Mono keeps the machine registry in files: this run and the server it starts get their own (other programs' tests set the share there too).
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryDir);
        }

        public ConsoleFixture()
        {
            try
            {
                // The share is set before the server starts: the server reads the share's account once, on first use.
                Directory.CreateDirectory(Path.Combine(Store, "XtaPackages"));
                ShareSettings.Instance.SharePath = Store;
                ShareSettings.Instance.FullUsername = "mgrshare";
                ShareSettings.Instance.Save();
                NetShare.Add(Store, ShareSettings.DEFAULT_SHARE_NAME, "");
                Server = new ServerFixture();
                Start();
            }
            catch { Dispose(); throw; }
        }

        private void Start()
        {
            ConsoleSettings.Instance.Host = "127.0.0.1";
            ConsoleSettings.Instance.Port = Server.Port;
            ConsoleSettings.Instance.AlwaysPromptForCreds = true;
            ConsoleSettings.Instance.ShowConfigView = true;
            // BIOS jobs show only with this console setting.
            ConsoleSettings.Instance.ShowBiosOperations = true;
            // The settings dialog takes 60..1200 s; the code's default (10 s) is out of its range.
            ConsoleSettings.Instance.RefreshInterval = 60000;

            MethodInfo main = Assembly.LoadFrom(Path.Combine(ServerFixture.ServerDir, "..", "MgrConsole", "MmcHost.exe"))
                .GetType("MmcHost.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Exception failed = null;
            ui = new Thread(() => { try { main.Invoke(null, new object[] { new[] { typeof(SnapinControl).Assembly.Location } }); } catch (Exception e) { failed = e; } }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Until(() => failed != null || Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated, "the host window");
            if (failed != null) throw failed;
            Window = Application.OpenForms[0];
            SignIn(RemotingConnectionDialog(), ServerFixture.AdminPassword);
            Until(() => Ui(() => (Console = Window.Controls.OfType<SnapinControl>().FirstOrDefault())?.Visible == true
                && !Application.OpenForms.OfType<RemotingConnectionDialog>().Any(d => d.Visible)), "the signed-in console", 90);
        }

        /// <summary>The connection dialog's login panel as the console shows it.</summary>
        public RemotingConnectionDialog RemotingConnectionDialog() => WaitFor<RemotingConnectionDialog>(d => Find<TextBox>(d, "usernameTextBox").Visible);

        /// <summary>Types the credentials and presses Login, as the user does.</summary>
        public void SignIn(RemotingConnectionDialog dialog, string password)
        {
            Ui(() =>
            {
                dialog.Username = ServerFixture.AdminUser;
                dialog.Password = password;
                Find<Button>(dialog, "loginButton").PerformClick();
            });
        }

        public void Ui(Action action) => Ui(() => { action(); return 0; });

        public T Ui<T>(Func<T> func)
        {
            if (Thread.CurrentThread == ui) return func();
            IAsyncResult r = Window.BeginInvoke(func);
            if (!r.AsyncWaitHandle.WaitOne(Timeout))
                throw new TimeoutException("UI call did not return; open: " + OpenForms());
            return (T)Window.EndInvoke(r);
        }

        /// <summary>Starts an action that opens modal dialogs on the UI thread; Wait(result) waits for its end.</summary>
        public IAsyncResult Begin(Action action) => Window.BeginInvoke((Action)(() =>
        {
            try { action(); }
            catch (Exception e) { began = e; throw; }
        }));

        /// <summary>The failure of the last action begun, which waits for its dialogs report.</summary>
        private static Exception began;

        public void Wait(IAsyncResult r, double seconds = 30)
        {
            if (!r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(seconds))) throw new TimeoutException("UI action did not end; open: " + OpenForms());
            began = null;
            Window.EndInvoke(r);
        }

        /// <summary>Runs the action and drives the dialog of type T it opens; returns when both have ended.</summary>
        public void Modal<T>(Action open, Action<T> drive, Func<T, bool> ready = null) where T : Form
        {
            IAsyncResult r = Begin(open);
            T form = null;
            try
            {
                form = WaitFor(ready);
                Ui(() => drive(form));
            }
            catch
            {
                // Leave no dialog open for the next test.
                Ui(() => Application.OpenForms.OfType<T>().ToList().ForEach(f => f.Close()));
                throw;
            }
            Wait(r);
        }

        /// <summary>
        /// Waits until a form of type T can be used. A form that loads behind a progress box is
        /// disabled (Mono disables the other forms while a modal one is up) and still in its Load;
        /// closed then, it stayed open.
        /// </summary>
        public T WaitFor<T>(Func<T, bool> ready = null) where T : Form
        {
            T form = null;
            Until(() => (form = Ui(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && f.Enabled && (ready == null || ready(f))))) != null, typeof(T).Name);
            return form;
        }

        /// <summary>Answers the next message box; returns its text.</summary>
        public string Answer(DialogResult answer)
        {
            Form box = null;
            Until(() => (box = Ui(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible))) != null, "a message box");
            return Ui(() =>
            {
                string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.DialogResult = answer;
                return text;
            });
        }

        /// <summary>Clicks the console's tool-bar button or menu item as the user does (see Press(ToolStripItem)).</summary>
        public void Press(string item) => Ui(() => Press(Field<ToolStripItem>(item)));

        /// <summary>Clicks a tool-bar button, or an item of an open context menu (its sub-menus opened first), as the user does: a greyed-out or hidden item cannot be clicked, and the menu closes as the click closes it.</summary>
        public static void Press(ToolStripItem item)
        {
            List<ToolStripItem> path = new List<ToolStripItem>();
            for (ToolStripItem i = item; i != null; i = i.OwnerItem) path.Insert(0, i);
            ToolStrip top = path[0].Owner;
            ShowTab(top);
            if (path[0].IsOnOverflow) top.OverflowButton.ShowDropDown();
            Assert.True(top.Visible, item.Name + ": its tool strip or menu is not shown");
            foreach (ToolStripItem i in path)
            {
                Assert.True(i.Enabled && i.Available, $"{i.Name} cannot be clicked (enabled {i.Enabled}, shown {i.Available}); open: {OpenForms()}");
                if (i != item) ((ToolStripDropDownItem)i).ShowDropDown();
            }
            (top as ToolStripDropDown)?.Close(ToolStripDropDownCloseReason.ItemClicked);
            if (path[0].IsOnOverflow) top.OverflowButton.HideDropDown();
            item.PerformClick();
        }

        /// <summary>Clicks a button of a form (by field name) as the user does: a greyed-out one cannot be clicked.</summary>
        public static void Press(Control form, string button) => Press(Find<Button>(form, button));

        /// <summary>Clicks the form's OK (accept) button.</summary>
        public static void Ok(Form form) => Press((Button)form.AcceptButton);

        /// <summary>Clicks the form's button that shows the text.</summary>
        public static void PressText(Control form, string text) => Press(All(form).OfType<Button>().Single(b => b.Text == text));

        public static void Press(Button button)
        {
            ShowTab(button);
            Assert.True(button.Enabled && button.Visible, button.Name + " cannot be clicked");
            button.PerformClick();
        }

        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>A click of the mouse on the control at the point, raised as the window system raises it (no public call clicks a row or a node).</summary>
        public static void Mouse(Control control, Point at, MouseButtons button = MouseButtons.Left)
        {
            var e = new MouseEventArgs(button, 1, at.X, at.Y, 0);
            foreach (string on in new[] { "OnMouseDown", "OnMouseClick", "OnMouseUp" })
                typeof(Control).GetMethod(on, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>Types the text into the control, each character as the window system delivers a key (key down, character, key up).</summary>
        public static void Type(Control control, string text)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char ch in text)
            {
                int key = char.IsLetterOrDigit(ch) ? char.ToUpperInvariant(ch) : (int)Keys.OemSemicolon;
                foreach (int[] m in new[] { new[] { 0x100, key }, new[] { 0x102, ch }, new[] { 0x101, key } })
                    wndProc.Invoke(control, new object[] { Message.Create(control.Handle, m[0], (IntPtr)m[1], IntPtr.Zero) });
            }
        }

        private static Point Inside(Rectangle r) => new Point(r.Left + Math.Min(5, r.Width / 2), r.Top + r.Height / 2);

        /// <summary>Shows the tab page of the console (its tool strip with it).</summary>
        public void Tab(string page) => Ui(() => { TabPage p = Field<TabPage>(page); ((TabControl)p.Parent).SelectedTab = p; });

        private static void ShowTab(Control control)
        {
            for (Control p = control.Parent; p != null; p = p.Parent)
                if (p is TabPage page && page.Parent is TabControl tabs && tabs.SelectedTab != page) tabs.SelectedTab = page;
        }

        /// <summary>The node of the console's tree whose object matches, once the tree shows it.</summary>
        public TreeNode Node(string tree, Func<object, bool> tag)
        {
            TreeNode node = null;
            Until(() => (node = Ui(() => All(Field<TreeView>(tree).Nodes).FirstOrDefault(n => tag(n.Tag)))) != null, "the node in " + tree);
            return node;
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        /// <summary>Clicks the tree node, scrolled into view (the right button opens the tree's context menu).</summary>
        public void Click(TreeNode node, MouseButtons button = MouseButtons.Left) => Ui(() =>
        {
            ShowTab(node.TreeView);
            node.EnsureVisible();
            Mouse(node.TreeView, Inside(node.Bounds), button);
        });

        /// <summary>Selects the row of the model and clicks it (the right button opens the list's context menu).</summary>
        public void Click(ObjectListView list, object model, MouseButtons button = MouseButtons.Left)
        {
            Ui(() => { ShowTab(list); list.Focus(); list.SelectObject(model); });
            Ui(() => Mouse(list, Inside(list.ModelToItem(model).Bounds), button));
        }

        public static T Field<T>(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public T Field<T>(string name) => Field<T>(Console, name);

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        private static string OpenForms() => string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => f.GetType().Name + " '" + f.Text + "'"
            + (f.GetType().Name == "MessageBoxForm" ? " " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f) : "")));

        public static void Until(Func<bool> condition, string what, double seconds = 30)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Exception e = Interlocked.Exchange(ref began, null);
                if (e != null) throw new InvalidOperationException("the action begun failed while waiting for " + what, e);
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("waited for " + what + "; open: " + OpenForms());
                Thread.Sleep(100);
            }
        }

        /// <summary>Whether the server lists a succeeded job of this type for the client.</summary>
        public bool Succeeded(string id, ThinClientOperationType type) => Client.RPC_GetOpList().Any(o => o.ThinClientId == id && o.Type == type && o.Status == ThinClientOperationStatus.SUCCEEDED);

        /// <summary>Opens the context menu the control holds, as a right click on it does.</summary>
        public static void OpenMenu(Control control)
        {
            ShowTab(control);
            control.ContextMenuStrip.Show(control, new Point(5, 5));
        }

        /// <summary>Lists the client alone in the thin-client list and clicks its row (the right button opens its context menu).</summary>
        public void ClickClient(ThinClient tc, MouseButtons button = MouseButtons.Left)
        {
            ObjectListView list = Field<ObjectListView>("tcObjectListView");
            Ui(() => list.SetObjects(new[] { tc }));
            Click(list, tc, button);
        }

        /// <summary>Right-clicks the client's row and clicks the item of its context menu.</summary>
        public void Menu(ThinClient tc, string item)
        {
            ClickClient(tc, MouseButtons.Right);
            Press(item);
        }

        /// <summary>A thin client of the device stand-in (stubs/XtcRemoting) at a loopback address, registered with the server (by register, or re-registration); reset starts it afresh.</summary>
        public ThinClient Device(string id, string name, string address, Action register = null, bool reset = true)
        {
            string dir = XtcRemoting.GetDeviceDir(new IPEndPoint(IPAddress.Parse(address), XtcRemoting.DEFAULT_AGENT_PORT));
            if (reset && Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            using (XtcRemoting agent = new XtcRemoting(address, XtcRemoting.DEFAULT_AGENT_PORT, 1000))
            {
                Assert.True(agent.Connect());
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "Id", id);
                agent.SetRegValue(XtcRemoting.AGENT_KEY, "Model", "TX-1");
                agent.SetRegValue(XtcRemoting.COMPUTER_NAME_KEY, "ComputerName", name);
            }
            using (new XtcDiscoveryResponder(LoopbackDevice.DiscoveryPort(Server), IPAddress.Parse(address)))
            {
                Thread.Sleep(100);
                (register ?? (() => Client.ThinClient_Reregister(new List<string> { address })))();
                ThinClient tc = null;
                Until(() => (tc = Client.ThinClient_Get(id)) != null && tc.Alive, "device " + id, 60);
                return tc;
            }
        }

        public string ExecLog(string address)
        {
            string log = Path.Combine(XtcRemoting.GetDeviceDir(new IPEndPoint(IPAddress.Parse(address), XtcRemoting.DEFAULT_AGENT_PORT)), "exec.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        public void Dispose()
        {
            try { Ui(() => Window.Close()); } catch { }
            ui?.Join(5000);
            Server?.Dispose();
            foreach (string dir in new[] { Store, RegistryDir })
                try { Directory.Delete(dir, true); } catch { }
        }
    }

    [CollectionDefinition("console")]
    public class ConsoleCollection : ICollectionFixture<ConsoleFixture> { }
}
