using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing
{
    /// <summary>
    /// The licence files a client configuration installs on the device: cert.pem and key.pem in
    /// the licence folder of its archive. Files are added from the files themselves or from a .zip
    /// holding them; only a certificate together with its matching private key is accepted.
    /// </summary>
    public class LicenseConfigForm : ConfigFilesForm
    {
        public LicenseConfigForm(int uid)
            : base("License", uid, LicenseConfig.LICENSE_PATH, new[] { "*" + LicenseConfig.PEM_EXTENSION })
        {
            FileFilter = LicenseConfig.Filter;
        }

        /// <summary>
        /// Which licence parts the given files hold.
        /// </summary>
        public static ImportStatus GetImportStatus(IEnumerable<LicenseObject> files)
        {
            bool cert = files.Any(f => f.IsCert), key = files.Any(f => f.IsKey);
            return cert && key ? ImportStatus.BothCertAndKey : cert ? ImportStatus.CertOnly : key ? ImportStatus.KeyOnly : ImportStatus.None;
        }

        /// <summary>
        /// True when the private key belongs to the certificate (same RSA modulus).
        /// </summary>
        public static bool KeyMatchesCert(LicenseObject cert, LicenseObject key)
        {
            var publicKey = cert.Cert.PublicKey.Key as System.Security.Cryptography.RSA;
            return publicKey != null && publicKey.ExportParameters(false).Modulus.SequenceEqual(key.Key.ExportParameters(false).Modulus);
        }

        protected override void AddFiles()
        {
            using (var dlg = new OpenFileDialog { Filter = FileFilter, Multiselect = true })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                var files = new List<LicenseObject>();
                foreach (string name in dlg.FileNames)
                {
                    if (LicenseConfig.ZIP_EXTENSION.Equals(Path.GetExtension(name), StringComparison.OrdinalIgnoreCase))
                    {
                        string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                        ZipFile.ExtractToDirectory(name, dir);
                        files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => new LicenseObject(f)));
                    }
                    else
                        files.Add(new LicenseObject(name));
                }

                string problem = Check(files);
                if (problem != null)
                {
                    MessageBox.Show(this, problem, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                foreach (LicenseObject file in files.Where(f => f.IsCert || f.IsKey))
                    AddFile(file.FileInfo);
            }
        }

        /// <summary>
        /// Null when the files make a licence; otherwise what is wrong with them.
        /// </summary>
        public static string Check(List<LicenseObject> files)
        {
            switch (GetImportStatus(files))
            {
                case ImportStatus.None:
                    return string.Format("No licence found. A licence consists of {0} and {1}.", LicenseObject.LICENSE_CERT_FILENAME, LicenseObject.LICENSE_KEY_FILENAME);
                case ImportStatus.CertOnly:
                    return string.Format("The licence key ({0}) is missing.", LicenseObject.LICENSE_KEY_FILENAME);
                case ImportStatus.KeyOnly:
                    return string.Format("The licence certificate ({0}) is missing.", LicenseObject.LICENSE_CERT_FILENAME);
            }
            if (!KeyMatchesCert(files.First(f => f.IsCert), files.First(f => f.IsKey)))
                return "The licence key does not belong to the licence certificate.";
            return null;
        }
    }
}
