using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// A private MariaDB (own data folder and port under /tmp) with the manager's database, and an
    /// install folder laid out as the backup program reads it from the registry.
    /// </summary>
    public class BackupFixture : IDisposable
    {
        public const string RegKey = @"Software\Brimelio\BrimelioManager";
        public readonly string Root = Path.Combine(Path.GetTempPath(), "dbbk-" + Guid.NewGuid().ToString("N"));
        public string Run => Path.Combine(Root, "run");
        public string Home => Path.Combine(Root, "home");
        readonly Process server;

        static void Exec(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                p.StandardOutput.ReadToEnd();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(file + " " + args + ": " + err);
            }
        }

        public BackupFixture()
        {
            string inst = Path.Combine(Root, "inst"), db = Path.Combine(Root, "db"), sock = Path.Combine(Root, "mysqld.sock");
            foreach (var dir in new[] { Path.Combine(inst, "mysql", "bin"), Path.Combine(inst, "mysql", "data"), Run, Home })
                Directory.CreateDirectory(dir);
            Exec("ln", "-s /usr/sbin/mariadbd \"" + Path.Combine(inst, "mysql", "bin", "mysqld.exe") + "\"");
            Exec("ln", "-s /usr/bin/mysqldump \"" + Path.Combine(inst, "mysql", "bin", "mysqldump.exe") + "\"");
            // The program joins "mysql\bin" to the install path; Mono starts programs by the path
            // with '/', so both spellings lead to the same folder.
            Exec("ln", "-s mysql/bin \"" + Path.Combine(inst, "mysql\\bin") + "\"");
            Exec("ln", "-s mysql/data \"" + Path.Combine(inst, "mysql\\data") + "\"");

            int port;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Exec("mariadb-install-db", "--no-defaults --datadir=\"" + db + "\" --user=root --auth-root-authentication-method=socket");
            server = Process.Start(new ProcessStartInfo("mariadbd", "--no-defaults --datadir=\"" + db + "\" --user=root --bind-address=127.0.0.1 --port=" + port + " --socket=\"" + sock + "\" --skip-log-bin") { UseShellExecute = false, RedirectStandardError = true });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            for (int i = 0; i < 100 && !File.Exists(sock); i++)
                System.Threading.Thread.Sleep(100);
            Exec("mariadb", "--no-defaults --socket=\"" + sock + "\" -e \"CREATE DATABASE BrimelioMgr; CREATE TABLE BrimelioMgr.Clients (Id INT PRIMARY KEY, Name VARCHAR(40)); INSERT INTO BrimelioMgr.Clients VALUES (1,'tc-lab-01');\"");

            // The server's settings (the database's address) and mysqldump's client options.
            File.WriteAllText(Path.Combine(Run, "MgrSettings.json"), "{\"DBC\":\"SERVER=127.0.0.1;PORT=" + port + ";SSLMODE=Disabled;DATABASE=BrimelioMgr;USER=root\"}");
            File.WriteAllText(Path.Combine(Home, ".my.cnf"), "[client]\nsocket=" + sock + "\n");
            using (var key = Registry.LocalMachine.CreateSubKey(RegKey))
                key.SetValue("TzMySql", inst);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(RegKey, false);
            if (!server.HasExited)
            {
                server.Kill();
                server.WaitForExit(10000);
            }
            Directory.Delete(Root, true);
        }
    }

    public class DataBackupTests : IClassFixture<BackupFixture>
    {
        readonly BackupFixture fx;

        public DataBackupTests(BackupFixture fx)
        {
            this.fx = fx;
        }

        static string Exe()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(DataBackupTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "out", "DataBackup", "MgrDbBackup.exe");
        }

        void Backup(string args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Exe() + "\" " + args) { UseShellExecute = false, WorkingDirectory = fx.Run };
            psi.EnvironmentVariables["HOME"] = fx.Home;
            using (var p = Process.Start(psi))
                Assert.True(p.WaitForExit(60000));
        }

        string Out(string name) => Path.Combine(fx.Root, name);

        [Fact]
        public void SilentBackupDumpsTheDatabaseIntoADatedFolder()
        {
            Backup("-s -d \"" + Out("silent") + "\"");
            var folder = Path.Combine(Out("silent"), "tenzigmgr" + DateTime.Now.ToString("_yyyyMMdd"));
            var dump = Directory.GetFiles(folder, "MgrDatabase_*.sql").Single();
            Assert.Contains("'tc-lab-01'", File.ReadAllText(dump));
        }

        [Fact]
        public void ZipSwitchArchivesTheDumpWithATimedName()
        {
            Backup("-s -z -t \"" + Out("zip") + "\"");
            var archive = Directory.GetFiles(Out("zip"), "tenzigmgr_????.zip").Single();
            using (var p = Process.Start(new ProcessStartInfo("7z", "l \"" + archive + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string listing = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Matches(@"MgrDatabase_\d{8}_\d{4}_mysql[\d.]+\.7z", listing);
            }
            Assert.Empty(Directory.GetDirectories(Out("zip")));
        }

        [Fact]
        public void FormRunsTheBackupItWasGivenAndCloseClosesIt()
        {
            string cwd = Environment.CurrentDirectory, home = Environment.GetEnvironmentVariable("HOME");
            Environment.CurrentDirectory = fx.Run;
            Environment.SetEnvironmentVariable("HOME", fx.Home);
            try
            {
                Ui.Run(() =>
                {
                    var type = Type.GetType("Brimelio.Manager.Data.Backup.BackupForm, MgrDbBackup", true);
                    using (var form = (System.Windows.Forms.Form)Activator.CreateInstance(type, Out("form"), false, false, true, false))
                    {
                        form.Show();
                        Ui.Get<System.Windows.Forms.Button>(form, "backup").PerformClick();
                        Assert.True(Ui.PumpUntil(() => !(bool)type.GetProperty("Busy").GetValue(form), 60000));
                        Assert.Equal("Backup completed.", type.GetProperty("StatusText").GetValue(form));
                        // Run modeless (Application.Run), the form ends on Close.
                        Ui.Get<System.Windows.Forms.Button>(form, "close").PerformClick();
                        Assert.True(form.IsDisposed);
                    }
                });
                Assert.Single(Directory.GetFiles(Directory.GetDirectories(Out("form"), "tenzigmgr_????").Single(), "MgrDatabase_*.sql"));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        [Fact]
        public void RefusesToOverwriteABackupWithoutF()
        {
            var folder = Path.Combine(Out("again"), "tenzigmgr");
            Backup("-s \"" + Out("again") + "\"");
            var marker = Path.Combine(folder, "marker");
            File.WriteAllText(marker, "");
            Backup("-s \"" + Out("again") + "\"");
            Assert.True(File.Exists(marker));
            Backup("-s -f \"" + Out("again") + "\"");
            Assert.False(File.Exists(marker));
            Assert.Single(Directory.GetFiles(folder, "MgrDatabase_*.sql"));
        }

        [Fact]
        public void ZipWithoutMysqldumpArchivesTheDataCopy()
        {
            var dump = Path.Combine(fx.Root, "inst", "mysql", "bin", "mysqldump.exe");
            File.Move(dump, dump + ".off");
            try
            {
                Backup("-s -z \"" + Out("copy") + "\"");
            }
            finally
            {
                File.Move(dump + ".off", dump);
            }
            using (var p = Process.Start(new ProcessStartInfo("7z", "l \"" + Path.Combine(Out("copy"), "tenzigmgr.zip") + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string listing = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Contains("data.7z", listing);
            }
        }

        [Fact]
        public void RegistryExportKeepsDefaultAndUnexpandedValuesAndDeepExclusions()
        {
            string path = @"Software\BrimelioBackupTest" + Guid.NewGuid().ToString("N"), file = Out("export.reg");
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                {
                    key.SetValue("", new byte[] { 1, 2 }, RegistryValueKind.Binary);
                    key.SetValue("Dir", @"%HOME%\x", RegistryValueKind.ExpandString);
                    key.CreateSubKey(@"sub\skip").Close();
                }
                Assert.True(Brimelio.Manager.Data.Backup.RegistryHelper.ExportRegistryKey(Registry.CurrentUser.Name + "\\" + path, file, "skip"));
                string reg = File.ReadAllText(file);
                Assert.Contains("@=hex:01,02", reg);
                Assert.Contains("\"Dir\"=hex(2):" + string.Join(",", System.Text.Encoding.Unicode.GetBytes(@"%HOME%\x").Select(b => b.ToString("x2"))) + ",00,00", reg);
                Assert.Contains(@"\sub]", reg);
                Assert.DoesNotContain("skip", reg);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }
    }
}
