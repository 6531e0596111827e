using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Brimelio.Controls;
using Brimelio.Manager.Controller;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.Service;
using Tools.Tests;
using Xunit;

namespace ToolsB.Tests
{
    /// <summary>
    /// The controller (MgrCtrl): its start/stop switches, tray poll, settings, firewall and about
    /// dialogs, against a manager service installed in a fresh service table of this machine.
    /// </summary>
    public class ControllerTests : IDisposable
    {
        const string MGR_SERVICE = "telveNiaMgr";
        const string RELAY_SERVICE = "MgrWsRelay";
        static readonly Type MgrCtrlType = typeof(MgrAboutDlg).Assembly.GetType("Brimelio.Manager.Controller.MgrCtrl");
        readonly string dir = Ui.TempDir();

        public ControllerTests()
        {
            Environment.SetEnvironmentVariable("MGR_SERVICE_TABLE", Path.Combine(dir, "services"));
        }

        public void Dispose()
        {
            foreach (var name in new[] { MGR_SERVICE, RELAY_SERVICE })
                using (var service = new ServiceControllerEx(name))
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
                    }
            Environment.SetEnvironmentVariable("MGR_SERVICE_TABLE", null);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Installs a small ServiceBase program as the named service (the manager by default); it logs its starts and
        /// stops.
        /// </summary>
        string InstallManagerService(string name = MGR_SERVICE)
        {
            var log = Path.Combine(dir, name + ".log");
            var exe = Path.Combine(dir, name + ".exe");
            var source = "using System.ServiceProcess; class S : ServiceBase { S() { ServiceName = \"" + name + "\"; }"
                + " protected override void OnStart(string[] a) { System.IO.File.AppendAllText(@\"" + log + "\", \"start;\"); }"
                + " protected override void OnStop() { System.IO.File.AppendAllText(@\"" + log + "\", \"stop;\"); }"
                + " static void Main() { ServiceBase.Run(new S()); } }";
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(new[] { "System.dll", "System.ServiceProcess.dll" }, exe) { GenerateExecutable = true }, source);
            Assert.False(result.Errors.HasErrors);
            Assert.True(WindowsService.Install(name, "telveNia Manager", null, SERVICE_TYPE.SERVICE_WIN32_OWN_PROCESS, START_TYPE.SERVICE_AUTO_START, "\"" + exe + "\""));
            return log;
        }

        static ServiceControllerStatus? Status(string name = MGR_SERVICE)
        {
            using (var service = new ServiceControllerEx(name))
                return service.Status;
        }

        [Fact]
        public void StartAndStopSwitchesRunTheManagerServiceThroughTheServiceTable()
        {
            var log = InstallManagerService();

            Ui.Run(() => Assert.True((bool)Ui.CallStatic(MgrCtrlType, "StartService")));
            Assert.Equal(ServiceControllerStatus.Running, Status());

            Ui.Run(() => Assert.True((bool)Ui.CallStatic(MgrCtrlType, "StopService", false)));
            using (var service = new ServiceControllerEx(MGR_SERVICE))
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
            Assert.Equal("start;stop;", File.ReadAllText(log));
        }

        [Fact]
        public void RelaySwitchesStartAndStopTheRelayService()
        {
            var log = InstallManagerService(RELAY_SERVICE);
            Ui.Run(() => Assert.True((bool)Ui.CallStatic(MgrCtrlType, "StartRelayService")));
            Assert.Equal(ServiceControllerStatus.Running, Status(RELAY_SERVICE));
            Ui.Run(() => Assert.True((bool)Ui.CallStatic(MgrCtrlType, "StopRelayService")));
            using (var service = new ServiceControllerEx(RELAY_SERVICE))
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
            Assert.Equal("start;stop;", File.ReadAllText(log));
        }

        [Fact]
        public void StartFailsWhenNeitherTheManagerNorTheRelayServiceIsInstalled()
        {
            Ui.Run(() =>
            {
                Assert.False((bool)Ui.CallStatic(MgrCtrlType, "StartService"));
                Assert.False((bool)Ui.CallStatic(MgrCtrlType, "StopRelayService"));
            });
        }

        [Fact]
        public void TrayPollShowsTheServiceState()
        {
            InstallManagerService();
            Ui.Run(() =>
            {
                using (var tray = new AboutDialog())
                {
                    var exec = Ui.Get<ToolStripMenuItem>(tray, "miExec");
                    Ui.Raise(Ui.Get<Timer>(tray, "tWatch"), "Tick", EventArgs.Empty);
                    Assert.Equal("Start", exec.Text);

                    using (var service = new ServiceControllerEx(MGR_SERVICE))
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    }
                    Ui.Raise(Ui.Get<Timer>(tray, "tWatch"), "Tick", EventArgs.Empty);
                    Assert.Equal("Stop", exec.Text);
                }
            });
        }

        [Fact]
        public void TrayStartStopItemStartsAndStopsTheService()
        {
            var log = InstallManagerService();
            Ui.Run(() =>
            {
                using (var tray = new AboutDialog())
                {
                    Ui.Get<ToolStripMenuItem>(tray, "miExec").PerformClick();
                    using (var service = new ServiceControllerEx(MGR_SERVICE))
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                    Ui.Raise(Ui.Get<Timer>(tray, "tWatch"), "Tick", EventArgs.Empty);
                    Ui.Get<ToolStripMenuItem>(tray, "miExec").PerformClick();
                    using (var service = new ServiceControllerEx(MGR_SERVICE))
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
                }
            });
            Assert.Equal("start;stop;", File.ReadAllText(log));
        }

        [Fact]
        public void TrayDoubleClickOpensTheConsoleOfTheInstallFolder()
        {
            // The console host the tray starts (mmc.exe, found on PATH) records what it was given.
            var bin = Directory.CreateDirectory(Path.Combine(dir, "bin")).FullName;
            var mmc = Path.Combine(bin, "mmc.exe");
            File.WriteAllText(mmc, "#!/bin/sh\necho \"$@\" > \"" + Path.Combine(dir, "mmc.args") + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + mmc).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\telveNia\telveNia Manager"))
                    key.SetValue("Path", dir);
                Ui.Run(() =>
                {
                    using (var tray = new AboutDialog())
                        Ui.Raise(Ui.Get<NotifyIcon>(tray, "niMgr"), "MouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                });
                Assert.True(Ui.PumpUntil(() => File.Exists(Path.Combine(dir, "mmc.args")) && File.ReadAllText(Path.Combine(dir, "mmc.args")).Length > 0));
                // A Windows path (folder\MgrConsole.msc), which MONO_IOMAP resolves.
                Assert.Equal(Path.Combine(dir, "MgrConsole.msc"), File.ReadAllText(Path.Combine(dir, "mmc.args")).Trim().Replace('\\', '/'));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\telveNia", false);
            }
        }

        [Fact]
        public void StopCloseSwitchStopsTheServiceAndEnds()
        {
            var log = InstallManagerService();
            using (var service = new ServiceControllerEx(MGR_SERVICE))
            {
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
            }
            Ui.Run(() => Ui.CallStatic(MgrCtrlType, "Main", (object)new[] { "-x" }));
            using (var service = new ServiceControllerEx(MGR_SERVICE))
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(20));
            Assert.Equal("start;stop;", File.ReadAllText(log));
        }

        [Fact]
        public void SettingDialogSavesTheEditedSettings()
        {
            var tftpRoot = Directory.CreateDirectory(Path.Combine(dir, "tftp")).FullName;
            try
            {
                Ui.Run(() =>
                {
                    var dialog = new SettingDialog();
                    dialog.Show();
                    Ui.Get<FilteredTextBox>(dialog, "remotingPortTextBox").Text = "11150";
                    Ui.Get<TextBox>(dialog, "tftpRootTextBox").Text = tftpRoot;
                    Ui.Get<Button>(dialog, "okButton").PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    dialog.Dispose();
                });

                var saved = MgrSettings.LoadJson();
                Assert.Equal(11150, saved.RemotingPort);
                Assert.Equal(tftpRoot, saved.TFTPRootPath);
            }
            finally
            {
                File.Delete(MgrSettings.DEFAULT_FILEPATH);
            }
        }

        [Fact]
        public void PasteOfOnlyFilteredCharactersKeepsTheClipboard()
        {
            Ui.Run(() =>
            {
                using (var form = new Form())
                {
                    var box = new FilteredTextBox { Filtering = FilteredTextBox.FilterStyle.Numeric, Text = "12" };
                    form.Controls.Add(box);
                    form.Show();
                    Clipboard.SetText("abc");
                    Ui.Call(box, "WndProc", Message.Create(box.Handle, 0x0302 /* WM_PASTE */, IntPtr.Zero, IntPtr.Zero));
                    Assert.Equal("abc", Clipboard.GetText());
                    Assert.Equal("12", box.Text);
                }
            });
        }

        [Fact]
        public void FirewallUpdateKeepsTheManagerRulesForTheCurrentPorts()
        {
            MgrSettings.Instance.RemotingPort = 11160;
            Assert.True(MgrFirewallHelper.Instance.NeedToUpdateFirewall());

            Ui.Run(() => FirewallUpdateDialog.DoFirewallUpdate(MgrSettings.Instance));

            Assert.False(MgrFirewallHelper.Instance.NeedToUpdateFirewall());
            Assert.StartsWith("11160,", AdvFirewallHelper.Instance.GetRule("telveNia Manager Service (TCP-In)").LocalPorts);
        }

        [Fact]
        public void AboutDialogListsTheModuleVersions()
        {
            InstallManagerService();
            // a plug-in in the plugins folder beside the controller, as the server's build puts them
            string plugins = Path.Combine(Path.GetDirectoryName(typeof(MgrAboutDlg).Assembly.Location), "plugins");
            Directory.CreateDirectory(plugins);
            File.Copy(Path.Combine(plugins, "..", "BlueZone_plg.dll"), Path.Combine(plugins, "BlueZone_plg.dll"), true);
            string[] rows = null;
            Ui.Run(() =>
            {
                using (var about = new MgrAboutDlg())
                {
                    about.Show();
                    rows = Ui.Get<ListView>(about, "modulesListView").Items.Cast<ListViewItem>()
                        .Select(i => i.SubItems[0].Text + " v" + i.SubItems[1].Text).ToArray();
                }
            });
            Assert.Contains(rows, r => r.StartsWith("MgrLib.dll v") && r.Length > "MgrLib.dll v".Length);
            Assert.Contains(rows, r => r.StartsWith("MgrCtrl.exe v"));
            Assert.Contains(rows, r => r.StartsWith("BlueZone_plg.dll v"));
            Directory.Delete(plugins, true);
        }
    }
}
