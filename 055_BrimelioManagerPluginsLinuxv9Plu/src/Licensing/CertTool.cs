using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.Licensing
{
    /// <summary>
    /// Reading the files of a device licence: the certificate (PEM or DER, or PKCS#12 with its
    /// password) and the RSA private key in PEM form. Both give null when the file holds none.
    /// </summary>
    internal static class CertTool
    {
        public static X509Certificate2 LoadCertFromFile(string path, string password)
        {
            try
            {
                return new X509Certificate2(path, password);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public static RSACryptoServiceProvider LoadPrivateKeyFromFile(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    object pem = new PemReader(reader).ReadObject();
                    var key = (pem as AsymmetricCipherKeyPair)?.Private ?? pem as AsymmetricKeyParameter;
                    if (key is RsaPrivateCrtKeyParameters rsa)
                    {
                        var provider = new RSACryptoServiceProvider();
                        provider.ImportParameters(DotNetUtilities.ToRSAParameters(rsa));
                        return provider;
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is PemException || ex is InvalidCastException || ex is CryptographicException)
            {
            }
            return null;
        }
    }
}
