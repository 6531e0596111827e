using System;
using System.Collections.Generic;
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
        public RemotingClient Client { get; private set; }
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
            // The settings dialog takes 60..1200 s; the code's default (10 s) is out of its range.
            ConsoleSettings.Instance.RefreshInterval = 60000;
            Client = Server.SignIn();
            Assert.True(Client.Start(false));

            MethodInfo main = Assembly.LoadFrom(Path.Combine(ServerFixture.ServerDir, "..", "MgrConsole", "MmcHost.exe"))
                .GetType("MmcHost.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Exception failed = null;
            ui = new Thread(() => { try { main.Invoke(null, new object[] { new[] { typeof(SnapinControl).Assembly.Location } }); } catch (Exception e) { failed = e; } }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Until(() => failed != null || Application.OpenForms.Count > 0, "the host window");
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
        public IAsyncResult Begin(Action action) => Window.BeginInvoke(action);

        public void Wait(IAsyncResult r)
        {
            if (!r.AsyncWaitHandle.WaitOne(Timeout)) throw new TimeoutException("UI action did not end; open: " + OpenForms());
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

        public T WaitFor<T>(Func<T, bool> ready = null) where T : Form
        {
            T form = null;
            Until(() => (form = Ui(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && (ready == null || ready(f))))) != null, typeof(T).Name);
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

        /// <summary>Calls the console's (or a form's) own event handler.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(i => i.Name == method && i.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public void Click(string handler) => Ui(() => Call(Console, handler, null, EventArgs.Empty));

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
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("waited for " + what + "; open: " + OpenForms());
                Thread.Sleep(100);
            }
        }

        /// <summary>Whether the server lists a succeeded job of this type for the client.</summary>
        public bool Succeeded(string id, ThinClientOperationType type) => Client.RPC_GetOpList().Any(o => o.ThinClientId == id && o.Type == type && o.Status == ThinClientOperationStatus.SUCCEEDED);

        /// <summary>Lists the client alone in the thin-client list and selects it as a click on its row does (which also makes it the clicked client).</summary>
        public void ClickClient(ThinClient tc)
        {
            ObjectListView list = Field<ObjectListView>("tcObjectListView");
            Ui(() => { list.SetObjects(new[] { tc }); list.SelectObject(tc); typeof(SnapinControl).GetField("olvTcClicked", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Console, tc); });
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
            try { Client?.Close(); } catch { }
            Server?.Dispose();
            foreach (string dir in new[] { Store, RegistryDir })
                try { Directory.Delete(dir, true); } catch { }
        }
    }

    [CollectionDefinition("console")]
    public class ConsoleCollection : ICollectionFixture<ConsoleFixture> { }
}
