using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace ServerPlugins.Tests
{
    /// <summary>
    /// The built manager server (out/MgrService) with the server plug-ins in its plugins folder,
    /// run under mono-service in a folder of its own, on a MariaDB of its own (127.0.0.1, free
    /// port); its devices are the stand-in's folders under Devices. Stopped at the end.
    /// </summary>
    public sealed class ManagerServer : IDisposable
    {
        public const string AdminUser = "mgradmin";
        public const string AdminPassword = "Adm1n-pass";

        public string WorkDir { get; } = Path.Combine(Path.GetTempPath(), "srvplg-mgr-" + Guid.NewGuid().ToString("N"));
        public string Devices => Path.Combine(WorkDir, "devices");
        public int Port { get; } = FreePort();
        public int RpcPort { get; } = FreePort();
        private readonly Process db, server;

        public ManagerServer()
        {
            string bin = Path.GetDirectoryName(typeof(ManagerServer).Assembly.Location);
            string app = Path.Combine(WorkDir, "app"), data = Path.Combine(WorkDir, "db");
            int dbPort = FreePort();
            Directory.CreateDirectory(Devices);

            Run("mariadb-install-db", $"--datadir=\"{data}\" --user=root --auth-root-authentication-method=normal --skip-test-db");
            db = Process.Start(new ProcessStartInfo("mariadbd", $"--no-defaults --datadir=\"{data}\" --port={dbPort} --bind-address=127.0.0.1 --socket=\"{data}/sock\" --log-error=\"{data}/err.log\" --user=root") { UseShellExecute = false });
            try { Wait(dbPort, db); } catch { Dispose(); throw; }
            Run("mariadb", $"--socket=\"{data}/sock\" -uroot -e \"CREATE USER mgr@'%' IDENTIFIED BY 'mgr'; GRANT ALL ON *.* TO mgr@'%' WITH GRANT OPTION;\"");

            // The server, with this build's MgrLib and XtcServer and the plug-ins beside them.
            string serverDir = Path.Combine(FindRoot(bin), "out", "MgrService");
            Directory.CreateDirectory(Path.Combine(app, "plugins"));
            foreach (var file in Directory.GetFiles(serverDir, "*.*").Where(f => f.EndsWith(".dll") || f.EndsWith(".exe") || f.EndsWith(".config")))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            foreach (var name in new[] { "MgrLib.dll", "XtcServer.dll", "Brimelio.Controls.dll" }) File.Copy(Path.Combine(bin, name), Path.Combine(app, name), true);
            foreach (var file in Directory.GetFiles(Path.Combine(bin, "plugins"))) File.Copy(file, Path.Combine(app, "plugins", Path.GetFileName(file)));

            string accounts = Path.Combine(WorkDir, "LocalAccounts.txt");
            Environment.SetEnvironmentVariable("BRIMELIO_LOCAL_ACCOUNTS", accounts);
            LocalAccountHelper.CreateLocalUser(AdminUser, AdminPassword);
            LocalAccountHelper.AddUserToGroup(AdminUser, "Administrators");
            int perCallPort = FreePort();
            File.WriteAllText(Path.Combine(app, "ConsoleSettings.json"), $"{{ \"WcfSecurityMode\": \"None\", \"WcfPerCallPort\": {perCallPort}, \"MgrHost\": \"localhost\", \"MgrPort\": {Port} }}");
            // This process's console settings may be loaded already.
            ConsoleSettings.Instance.WcfSecurityMode = SecurityMode.None;
            ConsoleSettings.Instance.WcfPerCallPort = perCallPort;
            File.WriteAllText(Path.Combine(app, "MgrSettings.json"), $@"{{
  ""DBC"": ""SERVER=127.0.0.1;PORT={dbPort};SSLMODE=None;USER=mgr;PASSWORD=mgr;DATABASE=BrimelioMgr"",
  ""WcfSecurityMode"": ""None"", ""RemotingPort"": {Port}, ""WcfPerCallPort"": {perCallPort}, ""MgrRPCPort"": {RpcPort},
  ""NxcHTTPPort"": {FreePort()}, ""HttpsPort"": {FreePort()}, ""JsonRpcWsPort"": {FreePort()}, ""ObderenHTTPPort"": {FreePort()},
  ""NxcTCPPort"": {FreePort()}, ""NxcUDPPort"": {FreePort()}, ""AllowExternalHttp"": false, ""AutoDiscovery"": false,
  ""BroadcastDiscovery"": false, ""MulticastDiscovery"": false, ""ICMPDiscovery"": false, ""TCPDiscovery"": false,
  ""BootServerEnabled"": false, ""TFTPHost"": ""127.0.0.1""
}}");
            // ConsoleSettings and MgrSettings are read from the working directory, which
            // mono-service (-d) also makes the service's application base.
            var start = new ProcessStartInfo("mono-service", $"--no-daemon -l:\"{WorkDir}/svc.lock\" -d:\"{app}\" \"{app}/MgrService.exe\"") { UseShellExecute = false, WorkingDirectory = app };
            start.EnvironmentVariables["XTC_DEVICES_DIR"] = Devices;
            start.EnvironmentVariables["BRIMELIO_LOCAL_ACCOUNTS"] = accounts;
            server = Process.Start(start);
            try
            {
                Wait(Port, server);
                Wait(RpcPort, server);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>One call to MgrRpcServer as an agent makes it: "&lt;Event&gt; &lt;host&gt;".</summary>
        public string Rpc(string call)
        {
            using (var client = new TcpClient("127.0.0.1", RpcPort))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" })
            using (var reader = new StreamReader(client.GetStream()))
            {
                writer.WriteLine(call);
                return reader.ReadLine();
            }
        }

        public void Dispose()
        {
            foreach (var p in new[] { server, db })
            {
                if (p == null || p.HasExited) continue;
                Process.Start("kill", "-TERM " + p.Id).WaitForExit();
                if (!p.WaitForExit(30000)) p.Kill();
            }
            try { Directory.Delete(WorkDir, true); } catch { }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static void Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(file + " failed");
        }

        private static void Wait(int port, Process process)
        {
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException)
                {
                    if (DateTime.UtcNow > deadline || process.HasExited) throw new InvalidOperationException("port " + port + " never opened");
                    Thread.Sleep(300);
                }
            }
        }

        private static string FindRoot(string dir)
        {
            var d = new DirectoryInfo(dir);
            while (d != null && !File.Exists(Path.Combine(d.FullName, "out", "MgrService", "MgrService.exe"))) d = d.Parent;
            if (d == null) throw new InvalidOperationException("Built server out/MgrService not found");
            return d.FullName;
        }
    }
}
