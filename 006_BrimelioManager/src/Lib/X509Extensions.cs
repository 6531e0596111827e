using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Lib
{
    public static class CertExtensions
    {
        public static string GetSubjectFriendlyOrCommonName(this X509Certificate2 cert)
        {
            if (cert == null)
                return "";

            // A whitespace-only friendly name falls back to the common name.
            if (!string.IsNullOrWhiteSpace(cert.FriendlyName))
                return cert.FriendlyName;

            return cert.GetCommonName();
        }

        public static string GetCommonName(this X509Certificate2 cert)
        {
            if (cert == null)
                return "";

            // Takes the first CN= part of the Subject, e.g. "CN=host.example.com, O=Org" gives
            // "host.example.com"; empty when there is none.
            var commonNameVal = cert.Subject.Split(',').Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(commonNameVal))
                return commonNameVal.Replace("CN=", "");

            return "";
        }

        public static string GetIssuerCommonName(this X509Certificate2 cert)
        {
            if (cert == null || string.IsNullOrWhiteSpace(cert.Issuer))
                return "";

            var commonNameVal = cert.Issuer.Split(',').Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrWhiteSpace(commonNameVal))
                return commonNameVal.Replace("CN=", "");

            // Unlike GetCommonName, an issuer without a CN returns the whole Issuer string.
            return cert.Issuer;
        }

        public static List<string> GetSubjectAlternativeNames(this X509Certificate2 cert)
        {
            var result = new List<string>();
            // Only the first Subject Alternative Name extension is read; its multi-line format
            // puts one name per line.
            var value = cert.Extensions
                .Cast<X509Extension>()
                .Where(n => String.Equals(n.Oid.FriendlyName, "Subject Alternative Name", StringComparison.Ordinal))
                .Select(n => new AsnEncodedData(n.Oid, n.RawData))
                .Select(n => n.Format(true))
                .FirstOrDefault();

            if (value != null)
            {
                // There is a subject alternative name. Break up the
                // source value by line.
                var parts = value.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                // Process each name.
                foreach (var currentNamePart in parts)
                {
                    // Only DNS names are collected
                    var groups = Regex.Match(currentNamePart, "^DNS Name=(.*)").Groups;

                    // Lines that are not DNS names, such as IP addresses, fail the match and leave
                    // group 1 empty.
                    if (groups.Count > 0 && !string.IsNullOrEmpty(groups[1].Value))
                    {
                        result.Add(groups[1].Value);
                    }
                }
            }
            return result;
        }
    }

    public class X509Cert2ChainComparer : IComparer<X509Certificate2>
    {
        public int Compare(X509Certificate2 x, X509Certificate2 y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // Leaf-to-root order by ChainLevel: leaves before the CA certificates that issue
            // them, those before their self-signed roots; certificates of one level fall back to
            // Subject order.
            int byLevel = ChainLevel(x).CompareTo(ChainLevel(y));
            if (byLevel != 0)
                return byLevel;

            return x.Subject.CompareTo(y.Subject);
        }

        /// <summary>
        /// 0 for an end-entity certificate, 1 for a CA certificate issued by another, 2 for a
        /// self-signed one. A level of its own for each certificate keeps the order transitive,
        /// which pairwise issuer checks did not (a leaf and its root are no direct pair).
        /// </summary>
        internal static int ChainLevel(X509Certificate2 cert) => cert.Issuer.Equals(cert.Subject) ? 2
            : cert.Extensions.OfType<X509BasicConstraintsExtension>().Any(b => b.CertificateAuthority) ? 1 : 0;
    }

    public class X509Cert2TreeSorter : IComparer<X509Certificate2>
    {
        public int Compare(X509Certificate2 x, X509Certificate2 y)
        {
            if (ReferenceEquals(x, y))
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // Reverse of X509Cert2ChainComparer: an issuer sorts before the certificates it
            // signed, giving root-first order.
            int byLevel = X509Cert2ChainComparer.ChainLevel(y).CompareTo(X509Cert2ChainComparer.ChainLevel(x));
            if (byLevel != 0)
                return byLevel;

            return x.Subject.CompareTo(y.Subject);
        }
    }
}
