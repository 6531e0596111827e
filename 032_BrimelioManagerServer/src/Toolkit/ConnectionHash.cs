using System;
using System.Security.Cryptography;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Short-lived cookies that authorize a noVNC connection to one client: the issue time and an
    /// HMAC of client id and time under a key made at process start. A cookie is good for
    /// COOKIE_LIFETIME and only for the client it was made for.
    /// </summary>
    public static class ConnectionHash
    {
        private static readonly TimeSpan COOKIE_LIFETIME = TimeSpan.FromMinutes(5);
        private static readonly byte[] _key = NewKey();

        public static string CreateCookie(string tcid)
        {
            var ticks = DateTime.UtcNow.Ticks.ToString();
            return ticks + "." + Sign(tcid, ticks);
        }

        public static bool VerifyCookie(string tcid, string cookie)
        {
            var parts = (cookie ?? "").Split('.');
            if (parts.Length != 2 || !long.TryParse(parts[0], out var ticks))
                return false;
            var age = DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);
            return age >= TimeSpan.Zero && age <= COOKIE_LIFETIME && parts[1] == Sign(tcid, parts[0]);
        }

        private static string Sign(string tcid, string ticks)
        {
            using (var hmac = new HMACSHA256(_key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes((tcid ?? "").ToUpperInvariant() + "|" + ticks)))
                    .TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] NewKey()
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return key;
        }
    }
}
