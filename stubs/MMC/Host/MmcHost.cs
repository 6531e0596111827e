// Stand-in for the MMC host program: does MMC's part for one snap-in and no more. It loads the
// snap-in assembly (default MgrConsole.dll beside this program), creates the class that carries
// SnapInSettingsAttribute, expands the root node, creates the default form view's control and shows
// it in a window. With --mmc the control is handed its FormView, as MMC does (the control then signs
// in as the current Windows identity, which WCF under Mono cannot pass). Without it the control is
// started through its own stand-alone entry, Initialize(Form, bool), which signs in through its
// sign-in dialog; that is how the console signs in on this machine.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace MmcHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            bool mmc = args.Contains("--mmc");
            args = args.Where(a => a != "--mmc").ToArray();
            string path = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MgrConsole.dll"));
            Type snapInType = Assembly.LoadFrom(path).GetTypes()
                .FirstOrDefault(t => typeof(SnapIn).IsAssignableFrom(t) && t.GetCustomAttribute<SnapInSettingsAttribute>() != null);
            if (snapInType == null)
            {
                Console.Error.WriteLine($"No snap-in class (SnapIn with SnapInSettings) in {path}.");
                return 1;
            }

            SnapInSettingsAttribute settings = snapInType.GetCustomAttribute<SnapInSettingsAttribute>();
            Form window = new Form { Text = settings.DisplayName, Width = 1200, Height = 800, StartPosition = FormStartPosition.CenterScreen };
            StatusStrip statusStrip = new StatusStrip();
            ToolStripStatusLabel statusLabel = new ToolStripStatusLabel();
            statusStrip.Items.Add(statusLabel);
            window.Controls.Add(statusStrip);

            SnapIn snapIn = (SnapIn)Activator.CreateInstance(snapInType);
            snapIn.Console = new Microsoft.ManagementConsole.Advanced.Console(window);
            window.Shown += (s, e) =>
            {
                AsyncStatus status = new AsyncStatus();
                status.Changed += (o, a) => { statusLabel.Text = status.Text; statusStrip.Refresh(); };
                snapIn.RootNode.Expand(status);

                ViewDescriptionCollection views = snapIn.RootNode.ViewDescriptions;
                if (views.Count > 0 && views[views.DefaultIndex] is FormViewDescription description)
                {
                    window.Text = $"{settings.DisplayName} - {description.DisplayName}";
                    MethodInfo standAlone = description.ControlType.GetMethod("Initialize", new[] { typeof(Form), typeof(bool) });
                    Control control = mmc || standAlone == null ? FormView.Create(snapIn.RootNode, description).Control
                        : (Control)Activator.CreateInstance(description.ControlType);
                    control.Dock = DockStyle.Fill;
                    window.Controls.Add(control);
                    control.BringToFront();
                    if (!mmc && standAlone != null)
                        standAlone.Invoke(control, new object[] { window, false });
                }
            };
            Application.Run(window);
            return 0;
        }
    }
}
