using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ToolsB.Tests
{
    /// <summary>
    /// Runs test code on one UI thread (Mono's Windows Forms serves the thread that first used
    /// it), reaches the forms' private members, and answers message boxes with their default.
    /// </summary>
    static class Ui
    {
        static readonly System.Collections.Concurrent.BlockingCollection<Action> work = new System.Collections.Concurrent.BlockingCollection<Action>();
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static Ui()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // Message boxes the code shows are closed, which answers them with Cancel/No.
                    var closer = new System.Windows.Forms.Timer { Interval = 300 };
                    closer.Tick += (s, e) =>
                    {
                        foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                            box.Close();
                    };
                    closer.Start();
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { closer.Dispose(); done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("UI thread failed", error);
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

        public static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, Any).GetValue(target);

        public static object Call(Type type, object target, string name, params object[] args) => type.GetMethod(name, Any).Invoke(target, args);

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "toolsb-" + Guid.NewGuid().ToString("N"));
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
