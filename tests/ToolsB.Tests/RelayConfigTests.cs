using System;
using System.IO;
using Brimelio.Manager.WsRelaySetup;
using Microsoft.Win32;
using Tools.Tests;
using Xunit;

namespace ToolsB.Tests
{
    /// <summary>
    /// The secure connector setup (MgrWsRelayConfig): host, ports and certificate saved and read
    /// back, and a certificate that can't serve it refused.
    /// </summary>
    public class RelayConfigTests : IDisposable
    {
        const string RELAY_KEY = @"Software\telveNia\Secure Connector Server";
        readonly string dir = Ui.TempDir();

        public void Dispose()
        {
            Directory.Delete(dir, true);
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                hklm.DeleteSubKeyTree(RELAY_KEY, false);
        }

        [Fact]
        public void ConnectorSettingsAreSavedAndReadBack()
        {
            var cert = Ui.MakeCertificate(dir, "relay", "serverAuth");
            Ui.Run(() =>
            {
                using (var form = new MgrWsRelayConfigForm { LocalManager = true })
                {
                    Assert.Equal("127.0.0.1", form.ManagerAddress);
                    form.ManagerPort = 52501;
                    form.WebConsoleAddress = "console.example.test";
                    form.WebConsolePort = 32555;
                    form.Port = 8444;
                    form.CertificateFile = cert;
                    form.KeyFile = cert.Replace(".pem", ".key");
                    Assert.Null(form.Validate());
                    form.SaveSettings();
                }
                using (var form = new MgrWsRelayConfigForm())
                {
                    Assert.Equal("127.0.0.1", form.ManagerAddress);
                    Assert.Equal(52501, form.ManagerPort);
                    Assert.Equal("console.example.test", form.WebConsoleAddress);
                    Assert.Equal(8444, form.Port);
                    Assert.Equal(cert, form.CertificateFile);
                    Assert.Equal("relay", MgrWsRelayConfigForm.CertificateName(form.CertificateFile));
                }
            });
        }

        [Fact]
        public void CertificateNotForServersIsRefused()
        {
            var cert = Ui.MakeCertificate(dir, "someuser", "clientAuth");
            Ui.Run(() =>
            {
                using (var form = new MgrWsRelayConfigForm { ManagerAddress = "127.0.0.1", WebConsoleAddress = "127.0.0.1", CertificateFile = cert })
                    Assert.Equal("The certificate is not for server authentication.", form.Validate());
            });
        }
    }
}
