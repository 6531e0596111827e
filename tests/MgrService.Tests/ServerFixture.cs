using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using Microsoft.Win32;
using MySqlConnector;
using Xunit;

namespace MgrService.Tests
{
    /// <summary>
    /// Starts the built manager server (out/MgrService) under mono-service on a fresh BrimelioMgr
    /// database of the MariaDB at 127.0.0.1:3306 (user mgr/mgr), every listener on its own free port,
    /// with a local account store holding one administrator; stops it at the end.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        // MGRSVC_TEST_DB names another MariaDB (e.g. a private one, so that runs don't share a schema).
        public static readonly string DB = Environment.GetEnvironmentVariable("MGRSVC_TEST_DB") ?? "SERVER=127.0.0.1;PORT=3306;SSLMODE=None;USER=mgr;PASSWORD=mgr";
        public const string AdminUser = "mgradmin";
        public const string AdminPassword = "Adm1n-pass";

        public static readonly string ServerDir = FindServerDir();
        public string WorkDir { get; }
        public int Port { get; }
        public int PerCallPort { get; }
        public ServerProcess Server { get; }
        /// <summary>The image store: the folder shared as "ImageStore" (one of this run, unless the caller shared one before).</summary>
        public string Store { get; }

        public ServerFixture()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "mgrsvc-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkDir);

            // The schema name is fixed in the server's SQL (BrimelioMgr): start from an empty one.
            using (var c = new MySqlConnection(DB + ";Pooling=false;AutoEnlist=false"))
            {
                c.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS BrimelioMgr", c).ExecuteNonQuery();
            }

            // The machine's account store, shared by this process and the server.
            Environment.SetEnvironmentVariable("BRIMELIO_LOCAL_ACCOUNTS", Path.Combine(WorkDir, "LocalAccounts.txt"));
            // The thin clients on this machine (device stand-in, stubs/XtcRemoting) of this run.
            Environment.SetEnvironmentVariable("XTC_DEVICES_DIR", Path.Combine(WorkDir, "devices"));
            Assert.True(LocalAccountHelper.CreateLocalUser(AdminUser, AdminPassword));
            Assert.True(LocalAccountHelper.AddUserToGroup(AdminUser, "Administrators"));

            Port = FreePort();
            PerCallPort = FreePort();
            File.WriteAllText(Path.Combine(WorkDir, "ConsoleSettings.json"),
                $"{{ \"WcfSecurityMode\": \"None\", \"WcfPerCallPort\": {PerCallPort} }}");
            // ConsoleSettings and MgrSettings are read from the working directory.
            Environment.CurrentDirectory = WorkDir;

            // The server reads the share's account once, when it starts: the share is set before that (not left from another run).
            if (NetShare.Exists(ShareSettings.DEFAULT_SHARE_NAME, out string shared) && Directory.Exists(shared))
                Store = shared;
            else
            {
                Store = Directory.CreateDirectory(Path.Combine(WorkDir, "ImageStore")).FullName;
                ShareSettings.Instance.SharePath = Store;
                ShareSettings.Instance.FullUsername = "mgrshare";
                ShareSettings.Instance.Save();
                NetShare.Delete(ShareSettings.DEFAULT_SHARE_NAME);
                NetShare.Add(Store, ShareSettings.DEFAULT_SHARE_NAME, "");
                // Mono writes registry changes to disk later; the server process reads them from there.
                foreach (string path in new[] { ShareSettings.REG_SHARE_KEY, @"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares" })
                    using (var key = Registry.LocalMachine.OpenSubKey(path)) key.Flush();
            }

            Server = new ServerProcess(WorkDir, Port, PerCallPort);
            Server.Start();
        }

        public RemotingClient SignIn(string user = AdminUser, string password = AdminPassword)
        {
            return RemotingClient.Create(null, "127.0.0.1", Port, user, password, false);
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string FindServerDir()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location));
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "out", "MgrService", "MgrService.exe")))
                dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("Built server out/MgrService not found");
            return Path.Combine(dir.FullName, "out", "MgrService");
        }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(WorkDir, true); } catch { }
        }
    }

    /// <summary>One mono-service run of MgrService.exe with its own settings folder and ports.</summary>
    public sealed class ServerProcess
    {
        private readonly string dir;
        private Process process;
        public int Port { get; }
        public int PerCallPort { get; }
        public int RpcPort { get; } = ServerFixture.FreePort();
        public int HttpPort { get; } = ServerFixture.FreePort();

        public ServerProcess(string dir, int port, int perCallPort)
        {
            this.dir = dir;
            Port = port;
            PerCallPort = perCallPort;
            Directory.CreateDirectory(dir);
            // The server's files, linked into its folder: mono-service makes the folder (-d) both
            // the working folder (settings) and the application base (config, plug-ins' references).
            Process.Start(new ProcessStartInfo("cp", $"-rsn \"{ServerFixture.ServerDir}/.\" \"{dir}\"") { UseShellExecute = false }).WaitForExit();
            File.Delete(Path.Combine(dir, "MgrSettings.json"));
            File.WriteAllText(Path.Combine(dir, "MgrSettings.json"), $@"{{
  ""DBC"": ""{ServerFixture.DB};DATABASE=BrimelioMgr"",
  ""WcfSecurityMode"": ""None"", ""RemotingPort"": {port}, ""WcfPerCallPort"": {perCallPort},
  ""MgrRPCPort"": {RpcPort}, ""NxcHTTPPort"": {HttpPort}, ""HttpsPort"": {ServerFixture.FreePort()},
  ""JsonRpcWsPort"": {ServerFixture.FreePort()}, ""ObderenHTTPPort"": {ServerFixture.FreePort()},
  ""NxcTCPPort"": {ServerFixture.FreePort()}, ""NxcUDPPort"": {ServerFixture.FreePort()},
  ""AllowExternalHttp"": false, ""AutoDiscovery"": false, ""BroadcastDiscovery"": false,
  ""MulticastDiscovery"": true, ""ICMPDiscovery"": false, ""TCPDiscovery"": false,
  ""BroadcastDiscoveryPort"": {ServerFixture.FreePort()},
  ""BootServerEnabled"": false, ""TFTPHost"": ""127.0.0.1"", ""RebuildGroupsOnStart"": false
}}");
        }

        public void Start()
        {
            process = Process.Start(new ProcessStartInfo("mono-service",
                $"--no-daemon -l:\"{Path.Combine(dir, "svc.lock")}\" -d:\"{dir}\" \"{Path.Combine(dir, "MgrService.exe")}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = dir,
            });
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (!(Listening(Port) && Listening(PerCallPort)))
            {
                if (DateTime.UtcNow > deadline || process.HasExited)
                {
                    Stop();
                    throw new InvalidOperationException("MgrService did not start");
                }
                Thread.Sleep(300);
            }
        }

        /// <summary>Ends the service as its host does (SIGTERM runs OnStop) and waits for it.</summary>
        public bool Stop()
        {
            if (process == null || process.HasExited) return true;
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            bool exited = process.WaitForExit(30000);
            if (!exited) process.Kill();
            // mono-service leaves its lock file behind when stopped by a signal, and refuses to start on it.
            File.Delete(Path.Combine(dir, "svc.lock"));
            return exited;
        }

        public static bool Listening(int port)
        {
            try
            {
                using (var c = new TcpClient())
                {
                    c.Connect(IPAddress.Loopback, port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
