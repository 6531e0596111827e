using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Brimelio.Syslog;
using Xunit;

namespace Tools.Tests
{
    public class SyslogTests : IDisposable
    {
        readonly string path = Path.Combine(Path.GetTempPath(), "syslog-" + Guid.NewGuid().ToString("N") + ".txt");
        readonly Process server;

        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(50);
            return done();
        }

        string Text() => File.Exists(path) ? File.ReadAllText(path) : "";

        public SyslogTests()
        {
            // The server's port is fixed (Syslog.SYSLOG_PORT); it must be free on 127.0.0.1.
            Assert.False(Syslog.Instance.Running, "UDP 514 of 127.0.0.1 is held by another program");
            // The server as the README starts it: TzSyslog.exe /s /l <log>.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(Syslog).Assembly.Location + "\" /s /l \"" + path + "\"") { UseShellExecute = false });
            Assert.True(WaitFor(() => Text().Contains("Syslog Server started.")));
        }

        public void Dispose()
        {
            if (!server.HasExited)
                Syslog.Instance.Stop();
            if (!server.WaitForExit(5000))
                server.Kill();
            server.Dispose();
            File.Delete(path);
        }

        [Fact]
        public void AppendsReceivedMessagesToTheLogFile()
        {
            using (var client = new UdpClient())
            {
                byte[] msg = Encoding.ASCII.GetBytes("12-13-2026 10:00:01:000 <Error> MgrServer [Sync] : boom");
                client.Send(msg, msg.Length, new IPEndPoint(IPAddress.Loopback, Syslog.SYSLOG_PORT));
            }
            Assert.True(WaitFor(() => Text().Contains("<Error> MgrServer [Sync] : boom\r\n")));
        }

        [Fact]
        public void StopSwitchStopsTheServer()
        {
            Ui.CallStatic(typeof(Syslog).Assembly.GetType("Brimelio.Syslog.Program"), "Main", (object)new[] { "/t" });
            Assert.True(server.WaitForExit(5000));
            Assert.Contains("Syslog Server stopped.", Text());
        }

        [Fact]
        public void AnswersTheLogPathOverIpc()
        {
            var remote = (SyslogRemote)Activator.GetObject(typeof(SyslogRemote), Syslog.REMOTING_OBJECT_URI);
            Assert.Equal(path, remote.GetLogPath());
        }
    }

    public class SyslogServiceTests
    {
        [Fact]
        public void RunsAsAServiceUnderMonoService()
        {
            string exe = typeof(Syslog).Assembly.Location, dir = Path.GetDirectoryName(exe);
            string lockFile = Path.Combine(Path.GetTempPath(), "syslog-svc-" + Guid.NewGuid().ToString("N") + ".lock");
            string text = "service test " + Guid.NewGuid().ToString("N");
            Assert.False(Syslog.Instance.Running, "UDP 514 of 127.0.0.1 is held by another program");
            using (var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:\"" + lockFile + "\" -d:\"" + dir + "\" \"" + exe + "\" /x") { UseShellExecute = false }))
            {
                try
                {
                    for (int i = 0; i < 100 && !Syslog.Instance.Running; i++)
                        Thread.Sleep(100);
                    // Sent again until the service has logged it (a busy machine may be slow to bind).
                    using (var client = new UdpClient())
                    {
                        byte[] msg = Encoding.ASCII.GetBytes(text);
                        for (int i = 0; i < 20 && !(File.Exists(Path.Combine(dir, "log.txt")) && File.ReadAllText(Path.Combine(dir, "log.txt")).Contains(text)); i++)
                        {
                            client.Send(msg, msg.Length, new IPEndPoint(IPAddress.Loopback, Syslog.SYSLOG_PORT));
                            Thread.Sleep(500);
                        }
                    }
                }
                finally
                {
                    // SIGTERM has mono-service stop the service (OnStop).
                    using (var kill = Process.Start(new ProcessStartInfo("kill", "-TERM " + service.Id) { UseShellExecute = false }))
                        kill.WaitForExit();
                    if (!service.WaitForExit(10000))
                        service.Kill();
                    File.Delete(lockFile);
                }
            }
            // The service logs to the path it saved, at first log.txt beside the program.
            string log = File.ReadAllText(Path.Combine(dir, "log.txt"));
            Assert.Contains(text + "\r\n", log);
            Assert.Contains("Syslog Server stopped.", log.Substring(log.LastIndexOf(text)));
        }
    }
}
