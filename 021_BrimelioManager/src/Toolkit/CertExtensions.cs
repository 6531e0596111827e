/*
 * Extension methods pull display names out of X509 certificates: a friendly or common subject
 * name, the issuer's common name, and the DNS entries of the subject alternative name extension.
 * The name lookups split a distinguished name on commas and take the first part starting with CN=,
 * while the alternative-name lookup turns the extension into multi-line text and scans it line by
 * line. The three name methods return an empty string for a null certificate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// This class offers extensions to the X509Certificate2 class, primarily for the purposes of calculating and/or extracting values that are
    /// otherwise not friendly to retrieve.
    /// </summary>
    public static class CertExtensions
    {
        //methods
        public static string GetSubjectFriendlyOrCommonName(this X509Certificate2 cert)
        {
            if (cert != null)
            {
                // A blank or whitespace-only friendly name falls through to the subject's common
                // name.
                if (!string.IsNullOrWhiteSpace(cert.FriendlyName))
                {
                    return cert.FriendlyName;
                }
                return GetCommonName(cert);
            }
            return string.Empty;
        }

        public static string GetCommonName(this X509Certificate2 cert)
        {
            if (cert != null)
            {
                // For "CN=web01, O=Example" the trimmed parts are "CN=web01" and "O=Example", and
                // the first one gives "web01".
                var commonName = cert.Subject.Split(',')
                                             .Select(s => s.Trim())
                                             .FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));

                if (!string.IsNullOrWhiteSpace(commonName))
                {
                    return commonName.Replace("CN=", string.Empty);
                }
            }

            return string.Empty;
        }

        public static string GetIssuerCommonName(this X509Certificate2 cert)
        {
            if (cert != null && !string.IsNullOrWhiteSpace(cert.Issuer))
            {
                var commonName = cert.Issuer.Split(',')
                                            .Select(s => s.Trim())
                                            .FirstOrDefault(s => s.StartsWith("CN=", StringComparison.OrdinalIgnoreCase));

                if (!string.IsNullOrWhiteSpace(commonName))
                {
                    return commonName.Replace("CN=", string.Empty);
                }

                // With no CN part, the whole issuer string is returned rather than an empty one,
                // unlike GetCommonName.
                return cert.Issuer;
            }

            return string.Empty;
        }

        public static List<string> GetSubjectAlternativeNames(this X509Certificate2 cert)
        {
            var ret = new List<string>();

            // Only the first extension whose OID friendly name matches exactly is read, and
            // Format(true) renders it with one entry per line.
            var subjAltName = cert.Extensions.Cast<X509Extension>()
                                             .Where(n => "Subject Alternative Name".Equals(n.Oid.FriendlyName, StringComparison.Ordinal))
                                             .Select(n => new AsnEncodedData(n.Oid, n.RawData))
                                             .Select(n => n.Format(true))
                                             .FirstOrDefault();

            if (subjAltName != null)
            {
                foreach (var subj in subjAltName.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                {
                    // Entries of other kinds, such as IP addresses, don't start with "DNS Name="
                    // and are skipped.
                    var m = Regex.Match(subj, "^DNS Name=(.*)").Groups;

                    if (m.Count > 0 && !string.IsNullOrEmpty(m[1].Value))
                    {
                        ret.Add(m[1].Value);
                    }
                }
            }

            return ret;
        }
    }
}
