using System.Diagnostics;
using System.IO;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>The login page renders in a browser (headless Chromium, /usr/bin/chromium).</summary>
    [Collection("site")]
    public class BrowserTests
    {
        private readonly SiteFixture site;
        public BrowserTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void LoginPageRendersInHeadlessChromium()
        {
            string dir = Path.Combine(site.Server.WorkDir, "chromium"), shot = Path.Combine(dir, "login.png");
            Directory.CreateDirectory(dir);
            var p = Process.Start(new ProcessStartInfo("/usr/bin/chromium",
                "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update " +
                $"--disable-sync --user-data-dir=\"{Path.Combine(dir, "profile")}\" --screenshot=\"{shot}\" --window-size=800,600 {site.BaseUri}BrimelioMgr/Login")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(60000)) p.Kill();
            Assert.True(File.Exists(shot), "no screenshot");
            Assert.True(new FileInfo(shot).Length > 1000);
        }
    }
}
