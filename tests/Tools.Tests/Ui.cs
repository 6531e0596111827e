using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Linked into MgrRoleAdminTool.Tests and ToolsB.Tests.
namespace Tools.Tests
{
    /// <summary>
    /// Runs test code on one UI thread (Mono's Windows Forms serves the thread that first used
    /// it), reaches the forms' private members, and answers the message boxes and common dialogs
    /// the code shows by closing them (Cancel/No).
    /// </summary>
    static class Ui
    {
        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        static bool stuck;
        static Exception failed;
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static Ui()
        {
            var ready = new ManualResetEventSlim();
            Exception error = null;
            var thread = new Thread(() =>
            {
                // Windows Forms opens the X display here, before the test goes on; a UI thread
                // that cannot open it fails the test at once. Not stored in a static field here:
                // that waits for this constructor, which waits for the thread.
                try { SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext()); }
                catch (Exception ex) { error = ex; return; }
                finally { ready.Set(); }
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true, Name = "UI thread" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            failed = error;
        }

        /// <summary>
        /// Runs the action on the UI thread. Every 300 ms the open dialogs are offered to answer
        /// (which returns true for those it answered); the other message boxes and common dialogs
        /// are closed once they have been up for a tick (a test's own timer may answer them first),
        /// and so is a dialog it has answered once it answers it no more, or after 20 answers. The
        /// ticks come from a thread timer posted to the UI thread, since an idle modal loop under
        /// Xvfb need not wake for a Forms timer.
        /// </summary>
        public static void Run(Action action, Func<Form, bool> answer = null)
        {
            if (failed != null)
                throw new Exception("The UI thread did not start", failed);
            if (stuck)
                throw new TimeoutException("The UI thread is still held by an earlier test");
            Exception error = null;
            // Not disposed: a UI thread that outlives the timeout still sets it.
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                var ui = SynchronizationContext.Current;
                var answers = new System.Collections.Generic.Dictionary<Form, int>();
                var seen = new System.Collections.Generic.HashSet<Form>();
                SendOrPostCallback tick = _ =>
                {
                    if (done.IsSet)
                        return;
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal || f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        answers.TryGetValue(box, out int n);
                        if (n < 20 && answer != null && answer(box))
                            answers[box] = n + 1;
                        else if ((n > 0 || box.GetType().Assembly == typeof(Form).Assembly) && !seen.Add(box))
                            box.Close();
                    }
                };
                var closer = new System.Threading.Timer(_ => ui.Post(tick, null), null, 300, 300);
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { closer.Dispose(); done.Set(); }
            });
            if (!done.Wait(TimeSpan.FromSeconds(90)))
            {
                stuck = true;
                throw new TimeoutException("The UI thread did not finish within 90 s; open: " +
                    string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'")) + "\n" + Dump());
            }
            if (error != null)
                throw new Exception("UI thread failed", error);
        }

        [System.Runtime.InteropServices.DllImport("libc")] static extern int dup(int fd);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int dup2(int fd, int to);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int open(string path, int flags, int mode);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int close(int fd);
        [System.Runtime.InteropServices.DllImport("libc")] static extern int fflush(IntPtr stream);

        /// <summary>
        /// Where every thread waits, and the processes of the machine: Mono writes the stack of every
        /// thread to stdout (buffered) on SIGQUIT, which the test runner drops, so stdout goes to a file meanwhile.
        /// </summary>
        static string Dump()
        {
            string file = Path.GetTempFileName();
            int saved = dup(1), fd = open(file, 0x241 /* O_WRONLY|O_CREAT|O_TRUNC */, 420);
            dup2(fd, 1);
            Process.Start("kill", "-QUIT " + Process.GetCurrentProcess().Id).WaitForExit();
            Thread.Sleep(2000);
            fflush(IntPtr.Zero);
            dup2(saved, 1);
            close(fd);
            close(saved);
            string threads = File.ReadAllText(file);
            File.Delete(file);
            using (var ps = Process.Start(new ProcessStartInfo("ps", "-eo pid,ppid,etime,stat,args") { UseShellExecute = false, RedirectStandardOutput = true }))
                return threads + ps.StandardOutput.ReadToEnd();
        }

        /// <summary>Clicks the dialog's button with this text (without its mnemonic); false if it has none.</summary>
        public static bool Click(Form dialog, string text)
        {
            var button = All(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
            button?.PerformClick();
            return button != null;
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (var child in All(c))
                    yield return child;
            }
        }

        public static bool PumpUntil(Func<bool> done, int timeoutMs = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > timeoutMs)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Raises the control's event as Windows Forms does on the user's input that has no
        /// PerformClick (a key, a drop, a mouse click at a point, a timer's tick), through its
        /// On&lt;event&gt; method, so the handlers attached to the event run.
        /// </summary>
        public static void Raise(object control, string evt, EventArgs e) => Call(control, "On" + evt, e);

        /// <summary>A field of the object's class or of one of its base classes.</summary>
        public static T Get<T>(object o, string field)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Any);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        /// <summary>A method (by its name and number of parameters) of the object's class or of one of its base classes.</summary>
        public static object Call(object o, string method, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(Any).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null)
                    return m.Invoke(o, args);
            }
            throw new MissingMethodException(o.GetType().Name, method);
        }

        public static object CallStatic(Type t, string method, params object[] args)
        {
            return t.GetMethod(method, Any).Invoke(null, args);
        }

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tools-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A certificate (PEM) with the given extended key usage, made by openssl.</summary>
        public static string MakeCertificate(string dir, string name, string usage)
        {
            var cert = Path.Combine(dir, name + ".pem");
            var psi = new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN={name} -addext extendedKeyUsage={usage} -keyout \"{Path.Combine(dir, name + ".key")}\" -out \"{cert}\"")
            { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
            return cert;
        }
    }
}
