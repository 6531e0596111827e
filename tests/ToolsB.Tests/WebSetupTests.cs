using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Brimelio.Manager.Lib;
using Brimelio.Manager.WebSetup;
using Microsoft.Win32;
using Tools.Tests;
using Xunit;

namespace ToolsB.Tests
{
    /// <summary>
    /// The web console setup (WebSetup): the site settings it saves, the port check against the
    /// ports in use (netstat stand-in beside the program) and the HTTP/2 cipher suites it offers.
    /// </summary>
    public class WebSetupTests : IDisposable
    {
        const string SITE_KEY = @"Software\Brimelio\LiteManagerWeb";
        const string CIPHER_KEY = @"SOFTWARE\Policies\Microsoft\Cryptography\Configuration\SSL\00010002";
        readonly string dir = Ui.TempDir();
        readonly string oldDirectory = Environment.CurrentDirectory;

        public WebSetupTests()
        {
            // PortHelper runs netstat.exe from the working directory, as the program is started.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(MgrWebConfigForm).Assembly.Location);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(dir, true);
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                hklm.DeleteSubKeyTree(SITE_KEY, false);
                hklm.DeleteSubKeyTree(CIPHER_KEY, false);
            }
        }

        [Fact]
        public void SiteSettingsAreSavedAndReadBack()
        {
            Ui.Run(() =>
            {
                using (var form = new MgrWebConfigForm(dir))
                {
                    form.WebPort = 32999;
                    form.ManagerHost = "127.0.0.1";
                    form.ManagerPort = 11140;
                    form.SaveSettings();
                }
                using (var form = new MgrWebConfigForm(dir))
                {
                    Assert.Equal(32999, form.WebPort);
                    Assert.Equal("127.0.0.1", form.ManagerHost);
                    Assert.Equal(11140, form.ManagerPort);
                    // Cancel ends the setup with ERROR_CANCELLED.
                    form.Show();
                    Assert.True(Ui.Click(form, "Cancel"));
                    Assert.True(form.IsDisposed);
                    Assert.Equal(1223, MgrWebConfig.g_ExitCode);
                }
            });
        }

        [Fact]
        public void PortInUseIsReportedUnlessItIsTheSitesOwn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Assert.Contains("TCPv4 port " + port, MgrWebConfigForm.PortConflict(port));

                Ui.Run(() =>
                {
                    using (var form = new MgrWebConfigForm(dir) { WebPort = port })
                        form.SaveSettings();
                });
                Assert.Null(MgrWebConfigForm.PortConflict(port));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void CertificateChoiceTakesOnlyServerCertificates()
        {
            Assert.True(MgrWebConfigForm.IsServerCertificate(new X509Certificate2(Ui.MakeCertificate(dir, "webconsole", "serverAuth"))));
            Assert.False(MgrWebConfigForm.IsServerCertificate(new X509Certificate2(Ui.MakeCertificate(dir, "someuser", "clientAuth"))));
        }

        [Fact]
        public void CertificateChainIsOrderedLeafToRoot()
        {
            // A root, an intermediate it issued and a leaf that one issued (openssl's req: -CA signs with a CA, v3_req makes no CA).
            X509Certificate2 Cert(string name, string args)
            {
                using (var p = Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN={name} -keyout {dir}/{name}.key -out {dir}/{name}.pem {args}") { UseShellExecute = false, RedirectStandardError = true }))
                {
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                return new X509Certificate2(Path.Combine(dir, name + ".pem"));
            }
            var root = Cert("Abc", "");
            var mid = Cert("Mid", $"-CA {dir}/Abc.pem -CAkey {dir}/Abc.key");
            var leaf = Cert("Zed", $"-CA {dir}/Mid.pem -CAkey {dir}/Mid.key -extensions v3_req");
            Assert.Equal(new[] { "CN=Zed", "CN=Mid", "CN=Abc" }, new[] { root, leaf, mid }.OrderBy(c => c, new X509Cert2ChainComparer()).Select(c => c.Subject));
        }

        [Fact]
        public void Http2CipherSuitesAreAddedInFrontOfAnOrderThatLacksThem()
        {
            Assert.Empty(MgrWebConfigForm.MissingHttp2CipherSuites());

            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = hklm.CreateSubKey(CIPHER_KEY))
                key.SetValue("Functions", "TLS_RSA_WITH_AES_128_CBC_SHA");
            Assert.Equal(4, MgrWebConfigForm.MissingHttp2CipherSuites().Length);

            MgrWebConfigForm.EnableHttp2CipherSuites();

            Assert.Empty(MgrWebConfigForm.MissingHttp2CipherSuites());
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var key = hklm.OpenSubKey(CIPHER_KEY))
                Assert.Equal(string.Join(",", MgrWebConfigForm.Http2CipherSuites) + ",TLS_RSA_WITH_AES_128_CBC_SHA", key.GetValue("Functions"));
        }
    }
}
