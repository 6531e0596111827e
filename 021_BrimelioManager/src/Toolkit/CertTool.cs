using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Certificate store look-ups and self-signed server certificates (local machine stores).
    /// </summary>
    public static class CertTool
    {
        private static readonly StoreName[] SEARCH_STORES = { StoreName.My, StoreName.Root };

        /// <summary>
        /// The first certificate with this thumbprint in the personal or root store; store tells
        /// where it was found (null when not found).
        /// </summary>
        public static X509Certificate2 FindCertByThumbprint(string thumbprint, out StoreName? store)
        {
            store = null;
            var clean = new string((thumbprint ?? "").Where(Uri.IsHexDigit).ToArray());
            foreach (var name in SEARCH_STORES)
            {
                var found = Find(name, X509FindType.FindByThumbprint, clean).FirstOrDefault();
                if (found != null)
                {
                    store = name;
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Certificates of the personal store whose subject name is the given name.
        /// </summary>
        public static List<X509Certificate2> FindAllCertsByName(string subjectName)
        {
            return Find(StoreName.My, X509FindType.FindBySubjectName, subjectName)
                .Where(c => c.GetNameInfo(X509NameType.SimpleName, false).Equals(subjectName, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Adds the certificate (with its private key) to each given store; true when every add
        /// succeeded.
        /// </summary>
        public static bool AddCertToStore(X509Certificate2 certificate, params StoreName[] stores)
        {
            bool ok = certificate != null;
            foreach (var name in stores ?? new StoreName[0])
            {
                try
                {
                    using (var store = new X509Store(name, StoreLocation.LocalMachine))
                    {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(certificate);
                    }
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            return ok;
        }

        public static string GetFQDN()
        {
            var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            var host = Dns.GetHostName();
            return string.IsNullOrEmpty(domain) || host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase) ? host : host + "." + domain;
        }

        /// <summary>
        /// A self-signed server certificate for this machine's FQDN.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate()
        {
            return CreateSelfSignedSubjectCertificate(GetFQDN(), null, null, "");
        }

        /// <summary>
        /// A self-signed server certificate (RSA 2048, SHA-256, five years) for subjectName, with
        /// the machine's names and the given DNS names and addresses as alternative names.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedSubjectCertificate(string subjectName, IEnumerable<string> dnsNames, IEnumerable<IPAddress> ipAddresses, string friendlyName)
        {
            try
            {
                // Made with BouncyCastle: Mono has no CertificateRequest.
                var random = new SecureRandom();
                var keyGenerator = new RsaKeyPairGenerator();
                keyGenerator.Init(new KeyGenerationParameters(random, 2048));
                AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();
                var name = new X509Name("CN=" + subjectName);
                var generator = new X509V3CertificateGenerator();
                generator.SetSerialNumber(BigInteger.ProbablePrime(120, new Random()));
                generator.SetIssuerDN(name);
                generator.SetSubjectDN(name);
                generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                generator.SetNotAfter(DateTime.UtcNow.AddYears(5));
                generator.SetPublicKey(keys.Public);
                var san = new[] { subjectName, Environment.MachineName, GetFQDN() }.Concat(dnsNames ?? new string[0]).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(n => new GeneralName(GeneralName.DnsName, n))
                    .Concat((ipAddresses ?? new IPAddress[0]).Select(a => new GeneralName(GeneralName.IPAddress, a.ToString())));
                generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(san.ToArray()));
                generator.AddExtension(X509Extensions.KeyUsage, false, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.KeyEncipherment));
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.IdKPServerAuth));
                var created = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

                var pkcs12 = new Pkcs12StoreBuilder().Build();
                pkcs12.SetKeyEntry(subjectName, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(created) });
                using (var stream = new System.IO.MemoryStream())
                {
                    pkcs12.Save(stream, subjectName.ToCharArray(), random);
                    var certificate = new X509Certificate2(stream.ToArray(), subjectName,
                        X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
                    if (!string.IsNullOrEmpty(friendlyName) && Environment.OSVersion.Platform == PlatformID.Win32NT)
                        certificate.FriendlyName = friendlyName;
                    return certificate;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The distinguished name as "CN=x, O=y".
        /// </summary>
        public static string ToFriendlyName(this X500DistinguishedName name)
        {
            return name?.Decode(X500DistinguishedNameFlags.UseCommas) ?? "";
        }

        private static List<X509Certificate2> Find(StoreName name, X509FindType type, string value)
        {
            try
            {
                using (var store = new X509Store(name, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    return store.Certificates.Find(type, value ?? "", false).Cast<X509Certificate2>().ToList();
                }
            }
            catch (CryptographicException)
            {
                return new List<X509Certificate2>();
            }
        }
    }
}
