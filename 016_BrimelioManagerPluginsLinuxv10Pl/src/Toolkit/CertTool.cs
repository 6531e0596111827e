using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// The certificate file work of the console's certificate page: read every certificate of a
    /// file (PEM, DER or PKCS#12 with its password) and write one as a PEM file.
    /// </summary>
    internal static class CertTool
    {
        /// <summary>
        /// Empty when the file holds no certificate or cannot be read.
        /// </summary>
        public static List<X509Certificate2> LoadCertChainFromFile(string path, string password)
        {
            var chain = new List<X509Certificate2>();
            try
            {
                var collection = new X509Certificate2Collection();
                collection.Import(path, password, X509KeyStorageFlags.Exportable);
                foreach (X509Certificate2 cert in collection)
                    chain.Add(cert);
            }
            catch (Exception ex)
            {
                Logging.ConsoleLog.LogException(ex);
            }
            return chain;
        }

        /// <summary>
        /// Writes the certificate as base64 between PEM markers, 64 characters a line; an existing
        /// file is replaced only when overwrite is set.
        /// </summary>
        public static void ExportCertPemFile(X509Certificate2 cert, string path, X509ContentType type, bool overwrite)
        {
            if (File.Exists(path) && !overwrite)
                throw new IOException(path + " exists.");
            string base64 = Convert.ToBase64String(cert.Export(type));
            var pem = new StringBuilder("-----BEGIN CERTIFICATE-----\n");
            for (int i = 0; i < base64.Length; i += 64)
                pem.Append(base64, i, Math.Min(64, base64.Length - i)).Append('\n');
            pem.Append("-----END CERTIFICATE-----\n");
            File.WriteAllText(path, pem.ToString());
        }
    }
}
