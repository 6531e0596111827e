using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;
using MgrService.Tests;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>
    /// Starts the manager server (ServerFixture) and serves the built site (out/MgrWebConsole) on a
    /// free loopback port with the site's host (bin/MgrWebHost.exe under mono); the site works in a
    /// folder of this run whose WebConsoleSettings.json and ConsoleSettings.json point at the server.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        private readonly Process host;
        public ServerFixture Server { get; }
        public Uri BaseUri { get; }
        public string SiteWorkDir { get; }
        public string Store { get; }

        public SiteFixture()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(SiteFixture).Assembly.Location));
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "out", "MgrWebConsole", "bin")))
                dir = dir.Parent;
            if (dir == null) throw new InvalidOperationException("Built site out/MgrWebConsole not found");
            var site = Path.Combine(dir.FullName, "out", "MgrWebConsole");

            // The image store share of this run, as MgrShare makes it: the store actions and agent packages need one.
            // It is made before the server starts, which reads these registry keys once (Mono keeps a key it has read).
            Store = Path.Combine(Path.GetTempPath(), "mgrweb-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Store);
            ShareSettings.Instance.SharePath = Store;
            ShareSettings.Instance.FullUsername = "mgrshare";
            ShareSettings.Instance.Save();
            NetShare.Delete(ShareSettings.DEFAULT_SHARE_NAME);
            NetShare.Add(Store, ShareSettings.DEFAULT_SHARE_NAME, "");
            foreach (string path in new[] { ShareSettings.REG_SHARE_KEY, @"SYSTEM\CurrentControlSet\Services\LanmanServer\Shares" })
                using (var key = Registry.LocalMachine.OpenSubKey(path)) key.Flush();

            Server = new ServerFixture();
            // The server names the share by its adapter's address (Share_GetIpUncPath): the loopback one, as the README says.
            string settingsFile = Path.Combine(Server.WorkDir, "MgrSettings.json");
            File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace("\"DBC\"", "\"SelectedNetworkAdapter\": \"lo\", \"DBC\""));
            Server.Server.Stop();
            Server.Server.Start();
            SiteWorkDir = Path.Combine(Server.WorkDir, "web");
            Directory.CreateDirectory(SiteWorkDir);
            File.WriteAllText(Path.Combine(SiteWorkDir, "WebConsoleSettings.json"),
                $"{{ \"WebMgrHost\": \"127.0.0.1\", \"WebMgrPort\": {Server.Port}, \"WebMaxFailedAttemptsFromAddress\": 4, " +
                "\"WebMaxFailedAttemptsWithName\": 3, \"WebAddressLockoutTime\": 3000, \"WebUserLockoutTime\": 3000, " +
                "\"WebPrivateActivityTimeout\": 20, \"WebPublicActivityTimeout\": 4 }");
            File.WriteAllText(Path.Combine(SiteWorkDir, "ConsoleSettings.json"),
                $"{{ \"WcfSecurityMode\": \"None\", \"WcfPerCallPort\": {Server.PerCallPort}, \"MgrHost\": \"127.0.0.1\", \"MgrPort\": {Server.Port} }}");

            int port = ServerFixture.FreePort();
            host = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(site, "bin", "MgrWebHost.exe")}\" --address 127.0.0.1 --port {port} --root \"{site}\"")
            {
                UseShellExecute = false,
                WorkingDirectory = SiteWorkDir, // the site reads its settings from here
            });
            BaseUri = new Uri($"http://127.0.0.1:{port}/");

            // The first request also compiles the views: allow it time.
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (true)
            {
                try
                {
                    if (new WebSession(this).Get("BrimelioMgr/Login").Result.StatusCode == HttpStatusCode.OK) break;
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !host.HasExited)
                {
                }
                if (DateTime.UtcNow >= deadline || host.HasExited) throw new InvalidOperationException("Site did not start");
                Thread.Sleep(500);
            }
        }

        /// <summary>A browser session signed in through the login page's CheckCreds.</summary>
        public WebSession SignIn(bool privateComp = false, int timeoutSeconds = 90)
        {
            var s = new WebSession(this, timeoutSeconds);
            var answer = s.Json("BrimelioMgr/CheckCreds", ("userName", ServerFixture.AdminUser), ("userPass", ServerFixture.AdminPassword), ("privateComp", privateComp.ToString())).Result;
            Assert.Equal("/BrimelioMgr/Index", (string)answer["Redirect"]);
            return s;
        }

        public void Dispose()
        {
            try { if (!host.HasExited) host.Kill(); } catch (InvalidOperationException) { }
            host.Dispose();
            Server.Dispose();
            try { Directory.Delete(Store, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// One browser: keeps the site's cookies. The site marks every cookie Secure; a browser keeps
    /// sending them to a loopback address over plain HTTP, so this jar sends them too.
    /// </summary>
    public sealed class WebSession : IDisposable
    {
        private readonly HttpClient client;
        private readonly Dictionary<string, string> cookies = new Dictionary<string, string>();

        public WebSession(SiteFixture site, int timeoutSeconds = 90)
        {
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false }) { BaseAddress = site.BaseUri, Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
        }

        public IReadOnlyDictionary<string, string> Cookies => cookies;

        public async Task<HttpResponseMessage> Send(HttpRequestMessage request)
        {
            lock (cookies)
                if (cookies.Count > 0) request.Headers.Add("Cookie", string.Join("; ", cookies.Select(c => c.Key + "=" + c.Value)));
            var response = await client.SendAsync(request);
            if (response.Headers.TryGetValues("Set-Cookie", out var set))
                lock (cookies)
                    foreach (var c in set)
                    {
                        var nv = c.Split(';')[0].Split(new[] { '=' }, 2);
                        if (nv.Length == 2 && nv[1] != "" && !c.Contains("-1999 ")) cookies[nv[0].Trim()] = nv[1];
                        else cookies.Remove(nv[0].Trim());
                    }
            return response;
        }

        public Task<HttpResponseMessage> Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, url));

        public Task<HttpResponseMessage> Post(string url, params (string, string)[] form) =>
            Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2))) });

        /// <summary>Posts a JSON body (as the pages do for forms of objects) and parses the JSON answer.</summary>
        public async Task<JToken> PostJson(string url, object body)
        {
            var response = await Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(JToken.FromObject(body).ToString(), System.Text.Encoding.UTF8, "application/json") });
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>Posts the form as the pages' scripts do and parses the JSON answer.</summary>
        public async Task<JToken> Json(string url, params (string, string)[] form)
        {
            var response = await Post(url, form);
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.OK, url + ": " + (int)response.StatusCode + " " + text);
            return JToken.Parse(text);
        }

        /// <summary>Connects to the site's hub as a page does (long polling): the connection id, the query of its requests and the first message id.</summary>
        public async Task<(string Id, string Query, string Cursor)> ConnectHub()
        {
            const string hubs = "connectionData=%5B%7B%22name%22%3A%22brimeliowebhub%22%7D%5D&clientProtocol=1.5";
            var negotiate = await Json("signalr/negotiate?" + hubs);
            string q = hubs + "&transport=longPolling&connectionToken=" + Uri.EscapeDataString((string)negotiate["ConnectionToken"]);
            var init = JToken.Parse(await (await Get("signalr/connect?" + q)).Content.ReadAsStringAsync());
            Assert.Equal("started", (string)JToken.Parse(await (await Get("signalr/start?" + q)).Content.ReadAsStringAsync())["Response"]);
            return ((string)negotiate["ConnectionId"], q, (string)init["C"]);
        }

        /// <summary>The page's next long poll: SignalR answers it with the messages after the given message id.</summary>
        public Task<HttpResponseMessage> Poll(string query, string cursor) => Get("signalr/poll?" + query + "&messageId=" + Uri.EscapeDataString(cursor));

        public void Dispose() => client.Dispose();
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }
}
