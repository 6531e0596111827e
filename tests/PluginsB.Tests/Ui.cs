using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace PluginsB.Tests
{
    /// <summary>
    /// Runs test code on one UI thread and answers the modal dialogs that the console and the
    /// plug-ins open: each dialog that comes up is handed to the next expected answer; a dialog
    /// still up after the timeout is cancelled, so nothing is left waiting.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        static readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
        public static readonly List<string> Errors = new List<string>();
        static string stuck;
        static Exception failed;

        /// <summary>
        /// Runs before any other code of this assembly, so before the server starts: Mono keeps
        /// HKEY_LOCAL_MACHINE, where the image-store share is set, in the folder MONO_REGISTRY_PATH
        /// names; this run and its server get one of their own beside the tests, empty at the start.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OwnRegistry()
        {
            string registry = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry");
            if (System.IO.Directory.Exists(registry)) System.IO.Directory.Delete(registry, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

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
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            failed = error;
        }

        /// <summary>
        /// Runs the action on the UI thread with the given answers to the dialogs it opens. The
        /// dialogs are looked at every 100 ms from a thread timer posted to the UI thread, since an
        /// idle modal loop under Xvfb need not wake for a Forms timer.
        /// </summary>
        public static void Run(Action action, params Action<Form>[] dialogAnswers)
        {
            if (failed != null)
                throw new Exception("The UI thread did not start", failed);
            if (stuck != null)
                throw new TimeoutException("The UI thread is still held by an earlier step: " + stuck);
            Exception error = null;
            // Not disposed: a UI thread that outlives the timeout still sets it.
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                Errors.Clear();
                answers.Clear();
                foreach (var a in dialogAnswers) answers.Enqueue(a);
                var ui = SynchronizationContext.Current;
                var ticker = new System.Threading.Timer(_ => ui.Post(__ => { if (!done.IsSet) Answer(); }, null), null, 100, 100);
                try { action(); }
                catch (Exception ex) { error = ex; }
                finally { ticker.Dispose(); done.Set(); }
            });
            if (!done.Wait(120000))
            {
                stuck = "The UI thread did not finish within 120 s; open: " +
                    string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " '" + f.Text + "'" + (f.Visible ? " shown" : "") + (f.Modal ? " modal" : "")));
                throw new TimeoutException(stuck);
            }
            if (error != null)
                throw new Exception("UI thread failed", error);
            Assert.True(Errors.Count == 0, string.Join("; ", Errors));
            Assert.Empty(answers);
        }

        static void Answer()
        {
            // A dialog that is loading behind a progress dialog is answered once that work is done;
            // a progress dialog up for 30 s holds the answers back no longer.
            foreach (Form p in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "ProgressDialogBox").ToList())
            {
                if (!seen.TryGetValue(p, out DateTime up))
                    seen[p] = up = DateTime.UtcNow;
                string left = "progress dialog left open: " + p.Text;
                if (DateTime.UtcNow - up < TimeSpan.FromSeconds(30))
                    return;
                if (!Errors.Contains(left))
                    Errors.Add(left);
            }
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || !f.Modal || f.GetType().Name == "ProgressDialogBox")
                    continue;
                DateTime since;
                if (!seen.TryGetValue(f, out since))
                {
                    seen[f] = DateTime.UtcNow;
                    if (answers.Count == 0)
                    {
                        Errors.Add("unexpected dialog " + f.GetType().Name + ": " + f.Text + " " + Texts(f));
                        f.DialogResult = DialogResult.Cancel;
                        continue;
                    }
                    // Answered after this tick returns, so a dialog the answer opens is answered too.
                    var answer = answers.Dequeue();
                    f.BeginInvoke((Action)(() =>
                    {
                        try { answer(f); }
                        catch (Exception ex) { Errors.Add(f.GetType().Name + ": " + ex.Message + " " + Texts(f)); f.DialogResult = DialogResult.Cancel; }
                    }));
                }
                else if (DateTime.UtcNow - since > TimeSpan.FromSeconds(20))
                {
                    Errors.Add("dialog left open: " + f.GetType().Name + ": " + f.Text);
                    f.DialogResult = DialogResult.Cancel;
                }
            }
        }

        static string Texts(Form f)
        {
            var text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f);
            return text + " " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text));
        }

        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object o, string member)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, Any);
                if (f != null) return (T)f.GetValue(o);
                var p = t.GetProperty(member, Any);
                if (p != null) return (T)p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, member);
        }

        /// <summary>Clicks the form's button or tool-bar button or open menu's item (by field name) as the user does: a greyed-out or hidden one cannot be clicked.</summary>
        public static void Press(object form, string member) => Press(Get<Component>(form, member));

        public static void Press(Component control)
        {
            if (control is ToolStripItem item)
            {
                Assert.True(item.Enabled && item.Available && item.Owner.Visible, item.Name + " cannot be clicked");
                (item.Owner as ToolStripDropDown)?.Close(ToolStripDropDownCloseReason.ItemClicked);
                item.PerformClick();
            }
            else
            {
                var button = (Button)control;
                Assert.True(button.Enabled && button.Visible, button.Name + " cannot be clicked");
                button.PerformClick();
            }
        }

        /// <summary>Clicks the list's row (clicks 2: double-clicks it), raised as the window system raises it (no public call clicks a row).</summary>
        public static void Click(ListView list, ListViewItem row, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            var r = row.Bounds;
            var e = new MouseEventArgs(button, clicks, r.X + 5, r.Y + r.Height / 2, 0);
            foreach (var on in new[] { "OnMouseDown", clicks == 2 ? "OnMouseDoubleClick" : "OnMouseClick", "OnMouseUp" })
                typeof(Control).GetMethod(on, Any).Invoke(list, new object[] { e });
        }

        /// <summary>Presses the dialog's OK (its accept button, else the button that answers OK).</summary>
        public static void Ok(Form f)
        {
            var ok = f.AcceptButton as Button ?? Buttons(f).FirstOrDefault(b => b.DialogResult == DialogResult.OK)
                ?? Buttons(f).FirstOrDefault(b => new[] { "OK", "SAVE" }.Contains(b.Text.Replace("&", "").ToUpperInvariant()));
            if (ok == null)
                f.DialogResult = DialogResult.OK;
            else
                ok.PerformClick();
        }

        public static void Cancel(Form f)
        {
            f.DialogResult = DialogResult.Cancel;
        }

        static IEnumerable<Button> Buttons(Control c)
        {
            foreach (Control child in c.Controls)
            {
                if (child is Button b) yield return b;
                foreach (var inner in Buttons(child)) yield return inner;
            }
        }
    }
}
