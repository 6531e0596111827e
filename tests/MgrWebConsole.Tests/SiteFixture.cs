using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace MgrWebConsole.Tests
{
    /// <summary>
    /// Serves the built site (out/MgrWebConsole) on a free loopback port with the site's host
    /// (bin/MgrWebHost.exe under mono) for the tests of one class, and stops it afterwards.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process host;
        public Uri BaseUri { get; }

        public SiteFixture()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "out", "MgrWebConsole", "bin")))
                dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("Built site out/MgrWebConsole not found");
            var site = Path.Combine(dir.FullName, "out", "MgrWebConsole");

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            host = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(site, "bin", "MgrWebHost.exe")}\" --address 127.0.0.1 --port {port} --root \"{site}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = site, // the site reads WebConsoleSettings.json from here
            });
            BaseUri = new Uri($"http://127.0.0.1:{port}/");

            // The first request also compiles the views: allow it time.
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    using (var c = NewClient())
                    {
                        if (c.GetAsync("BrimelioMgr/Login").Result.StatusCode == HttpStatusCode.OK) break;
                    }
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !host.HasExited)
                {
                }
                if (DateTime.UtcNow >= deadline || host.HasExited) throw new InvalidOperationException("Site did not start");
                Thread.Sleep(500);
            }
        }

        public HttpClient NewClient(CookieContainer cookies = null)
        {
            var handler = new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = cookies ?? new CookieContainer() };
            return new HttpClient(handler) { BaseAddress = BaseUri, Timeout = TimeSpan.FromSeconds(90) };
        }

        public void Dispose()
        {
            try { if (!host.HasExited) host.Kill(); } catch (InvalidOperationException) { }
            host.Dispose();
        }
    }
}
