using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Brimelio.Manager.Toolkit
{
    public static class CertExtensions
    {
        /// <summary>
        /// A null certificate gives an empty string. An empty or whitespace FriendlyName falls back
        /// to the subject common name.
        /// </summary>
        public static string GetSubjectFriendlyOrCommonName(this X509Certificate2 cert)
        {
            if (cert != null)
                return !string.IsNullOrWhiteSpace(cert.FriendlyName) ? cert.FriendlyName : cert.GetCommonName();

            return string.Empty;
        }
        public static string GetCommonName(this X509Certificate2 cert)
        {
            if (cert != null)
            {
                // Takes the first CN= part after splitting on commas. For example, "CN=host01,
                // O=Org" gives "host01".
                var parts = cert.Subject.Split(',');
                var subject = parts.Select(s => s.Trim())
                                   .FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrWhiteSpace(subject))
                    return subject.Replace("CN=", string.Empty);
            }

            return string.Empty;
        }

        public static string GetIssuerCommonName(this X509Certificate2 cert)
        {
            if (cert != null && !string.IsNullOrWhiteSpace(cert.Issuer))
            {
                var parts = cert.Issuer.Split(',');
                var issuer = parts.Select(s => s.Trim())
                                  .FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));
                // If the issuer has no CN part, the whole Issuer string is returned instead of an
                // empty one.
                return !string.IsNullOrWhiteSpace(issuer) ? issuer.Replace("CN=", string.Empty) : cert.Issuer;
            }

            return string.Empty;
        }

        public static List<string> GetSubjectAlternativeNames(this X509Certificate2 cert)
        {
            List<string> names = new List<string>();

            // Only the first Subject Alternative Name extension is read. Format(true) puts each
            // name on its own line.
            var SANs = cert.Extensions.Cast<X509Extension>()
                .Where(n => string.Equals(n.Oid.FriendlyName, "Subject Alternative Name", StringComparison.Ordinal))
                .Select(n => new AsnEncodedData(n.Oid, n.RawData))
                .Select(n => n.Format(true))
                .FirstOrDefault();

            if(SANs != null)
            {
                var parts = SANs.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                foreach (var part in parts)
                {
                    // Only "DNS Name=" entries are kept, and other name types are dropped. A
                    // failed match has an empty group 1, so it adds nothing.
                    var match = Regex.Match(part, "^DNS Name=(.*)");
                    var groups = match.Groups;
                    if (groups.Count > 0 && !string.IsNullOrEmpty(groups[1].Value))
                        names.Add(groups[1].Value);
                }
            }

            return names;
        }
    }

    /// <summary>
    /// X509 Certificate comparer for the build the tree view root (User cert) parent certificates (they build the tree themselves).
    /// 
    /// Logically, returns -1 if X.Issuer = Y.Subject (X < Y), returns 1 if Y.Issuer = X.Subject (X > Y), otherwise compares the subjects;
    /// 
    /// It means that the root certificate does not have a parent because there is no cert containing the Issuer as a Subject.
    /// 
    /// </summary>
    public class X509Cert2ChainComparer : IComparer<X509Certificate2>
    {
        /// <summary>
        /// When x's issuer is y's subject, x sorts before y, so issued certificates come before
        /// their issuers. Unrelated pairs fall back to subject order, and null sorts first.
        /// </summary>
        public int Compare(X509Certificate2 x, X509Certificate2 y)
        {
            if (object.ReferenceEquals(x, y)) return 0;     // Same object.
            if (x == null) return -1;
            if (y == null) return 1;
            if (x.Issuer.Equals(y.Subject)) return -1;
            else if (y.Issuer.Equals(x.Subject)) return 1;
            else return x.Subject.CompareTo(y.Subject);
        }
    }

    /// <summary>
    /// X509 Certificate comparer for the build the tree view parent child relationship.
    /// </summary>
    public class X509Cert2TreeSorter : IComparer<X509Certificate2>
    {
        public int Compare(X509Certificate2 x, X509Certificate2 y)
        {
            if (object.ReferenceEquals(x, y)) return 0;     // Same object.
            if (x == null) return -1;
            if (y == null) return 1;
            // This is the reverse of X509Cert2ChainComparer, so issuers sort before the
            // certificates they issued.
            if (x.Issuer.Equals(y.Subject)) return 1;
            else if (y.Issuer.Equals(x.Subject)) return -1;
            else return x.Subject.CompareTo(y.Subject);
        }
    }

}
