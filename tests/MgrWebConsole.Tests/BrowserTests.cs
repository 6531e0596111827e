using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MgrService.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>The pages in a browser (headless Chromium, /usr/bin/chromium).</summary>
    [Collection("site")]
    public class BrowserTests
    {
        private const string Options = "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update --disable-sync ";
        private readonly SiteFixture site;
        public BrowserTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void LoginPageRendersInHeadlessChromium()
        {
            string dir = Path.Combine(site.Server.WorkDir, "chromium"), shot = Path.Combine(dir, "login.png");
            Directory.CreateDirectory(dir);
            var p = Process.Start(new ProcessStartInfo("/usr/bin/chromium",
                Options + $"--user-data-dir=\"{Path.Combine(dir, "profile")}\" --screenshot=\"{shot}\" --window-size=800,600 {site.BaseUri}BrimelioMgr/Login")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(60000)) p.Kill();
            Assert.True(File.Exists(shot), "no screenshot");
            Assert.True(new FileInfo(shot).Length > 1000);
        }

        [Fact]
        public async Task LogOffOnTheIndexPageEndsTheSignInAndShowsTheLoginPage()
        {
            using (var page = new Page(Options + $"--user-data-dir=\"{Path.Combine(site.Server.WorkDir, "chromium-logoff")}\" {site.BaseUri}BrimelioMgr/Login"))
            {
                await page.Until("!!document.getElementById('loginForm')");
                await page.Eval($"document.getElementById('userName').value = {JsonConvert.ToString(ServerFixture.AdminUser)}; " +
                    $"document.getElementById('userPass').value = {JsonConvert.ToString(ServerFixture.AdminPassword)}; document.querySelector('#loginForm button').click()");
                await page.Until("location.pathname == '/BrimelioMgr/Index' && document.body.innerText.indexOf('Signed in as') >= 0");

                await page.Eval("document.getElementById('logoff').click()");
                // The login page sends a signed-in browser on to the index page: showing it means the sign-in has ended.
                await page.Until("!!document.getElementById('loginForm')");
                Assert.Equal("opaqueredirect", (string)await page.Eval("fetch('/BrimelioMgr/Index', { redirect: 'manual' }).then(r => r.type)"));
            }
        }

        /// <summary>A Chromium page driven over the DevTools protocol: script runs in it as the user's typing and clicks do.</summary>
        private sealed class Page : IDisposable
        {
            private readonly Process process;
            private readonly ClientWebSocket socket = new ClientWebSocket();
            private int lastId;

            public Page(string arguments)
            {
                int port = ServerFixture.FreePort();
                process = Process.Start(new ProcessStartInfo("/usr/bin/chromium", $"--remote-debugging-port={port} " + arguments)
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEndAsync();
                var until = DateTime.UtcNow.AddSeconds(60);
                using (var http = new HttpClient())
                    while (true)
                        try
                        {
                            var target = JArray.Parse(http.GetStringAsync($"http://127.0.0.1:{port}/json/list").Result).First(t => (string)t["type"] == "page");
                            socket.ConnectAsync(new Uri((string)target["webSocketDebuggerUrl"]), CancellationToken.None).Wait();
                            return;
                        }
                        catch (Exception) when (DateTime.UtcNow < until && !process.HasExited)
                        {
                            Thread.Sleep(200);
                        }
            }

            /// <summary>The value of a script expression in the page (a promise's result); null when it has none or fails.</summary>
            public async Task<JToken> Eval(string expression)
            {
                int id = ++lastId;
                var call = new JObject { ["id"] = id, ["method"] = "Runtime.evaluate", ["params"] = new JObject { ["expression"] = expression, ["returnByValue"] = true, ["awaitPromise"] = true } };
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(call.ToString())), WebSocketMessageType.Text, true, CancellationToken.None);
                var buffer = new byte[65536];
                while (true)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult r;
                        do
                        {
                            r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            message.Write(buffer, 0, r.Count);
                        } while (!r.EndOfMessage);
                        var answer = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
                        if ((int?)answer["id"] == id) return answer["result"]?["result"]?["value"];
                    }
                }
            }

            /// <summary>Waits (bounded) until the expression is true in the page.</summary>
            public async Task Until(string expression)
            {
                var until = DateTime.UtcNow.AddSeconds(30);
                while ((bool?)await Eval(expression) != true)
                {
                    if (DateTime.UtcNow > until) throw new TimeoutException("the page never showed " + expression + ": " + await Eval("location.href + ' ' + document.body.innerText"));
                    await Task.Delay(200);
                }
            }

            public void Dispose()
            {
                socket.Dispose();
                try { if (!process.HasExited) process.Kill(); } catch (InvalidOperationException) { }
                process.Dispose();
            }
        }
    }
}
