using System;
using System.Collections.Generic;
using System.IO;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing;
using Xunit;

namespace PluginsB.Tests
{
    public class LicenseCheckTests
    {
        private static LicenseObject Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return new LicenseObject(path);
        }

        [Fact]
        public void FilesThatAreNoLicenceAreRefused()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"))).FullName;
            var files = new List<LicenseObject> { Write(dir, "cert.pem", "not a certificate"), Write(dir, "key.pem", "not a key") };

            Assert.Equal(ImportStatus.None, LicenseConfigForm.GetImportStatus(files));
            Assert.StartsWith("No licence found", LicenseConfigForm.Check(files));
        }

        [Fact]
        public void CertificateWithoutKeyIsRefused()
        {
            // Any certificate will do; a public CA certificate of this machine is used.
            string ca = Directory.Exists("/etc/ssl/certs") ? Array.Find(Directory.GetFiles("/etc/ssl/certs", "*.pem"), f => true) : null;
            if (ca == null)
                return;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"))).FullName;
            var files = new List<LicenseObject> { Write(dir, "cert.pem", File.ReadAllText(ca)), Write(dir, "other.pem", "x") };

            Assert.True(files[0].IsCert);
            Assert.False(files[1].IsCert || files[1].IsKey);
            Assert.Equal(ImportStatus.CertOnly, LicenseConfigForm.GetImportStatus(files));
            Assert.Contains("key.pem", LicenseConfigForm.Check(files));
        }
    }

    public class SecurityPasswordTests
    {
        [Fact]
        public void PasswordHashIsMd5Crypt()
        {
            // The empty password with an empty salt is the "blank" hash the security settings know.
            Assert.Equal("$1$$qRPK7m23GJusamGpoGLby/", CManager.CMCrypt.CryptPasswd("", ""));
            Assert.Equal("$1$abcdefgh$cHJi5PXp/ki/ktXzqlk6I1", CManager.CMCrypt.CryptPasswd("secret", "$1$abcdefgh$anything"));

            // A new hash gets a fresh salt, and hashing again with it reproduces the hash.
            string hash = CManager.CMCrypt.CryptPasswd("pw");
            Assert.Equal(hash, CManager.CMCrypt.CryptPasswd("pw", hash));
            Assert.NotEqual(hash, CManager.CMCrypt.CryptPasswd("pw2", hash));
        }
    }
}

namespace PluginsB.Tests
{
    using System.Linq;
    using Brimelio.Manager.Plugins.Linux_v9_Plugin.TimeConfig;

    public class TimeZoneListTests
    {
        [Fact]
        public void ShippedZoneTableIsRead()
        {
            var names = ObderenTimeSettings.TimeZoneList.Select(z => z.Name).ToList();

            Assert.Contains("Europe/Berlin", names);
            Assert.Equal(names.OrderBy(n => n).ToList(), names);
        }
    }
}

namespace PluginsB.Tests
{
    using Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig;

    public class NetworkConfigCloneTests
    {
        [Fact]
        public void EditsOfACloneLeaveTheOriginal()
        {
            var original = new NetworkConfig();
            var copy = (NetworkConfig)original.Clone();
            copy.LanConnection.DNS1 = "127.0.0.53";
            copy.Connections.Add(new WirelessConnection());

            Assert.Same(copy.Connections[0], copy.LanConnection);
            Assert.Equal("", original.LanConnection.DNS1);
            Assert.Single(original.Connections);
        }
    }
}
