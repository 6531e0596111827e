using System.Linq;
using Brimelio.Manager.Toolkit;

namespace CManager
{
    /// <summary>
    /// The connection manager's encryption of the passwords that console plug-ins keep in a
    /// client's registry; the same text form as NxcCrypto.
    /// </summary>
    public static class CMCrypt
    {
        public static string Encrypt(string plaintext)
        {
            return NxcCrypto.Encrypt(plaintext);
        }

        public static string Decrypt(string encrypted)
        {
            return NxcCrypto.Decrypt(encrypted);
        }

        private const string Itoa64 = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// The password hash of the clients' system accounts, the MD5 form of crypt(3)
        /// ("$1$salt$hash"). The salt is taken from a stored hash (so hashing a typed password with
        /// the stored value reproduces it when they match); without one a new random salt is made.
        /// </summary>
        public static string CryptPasswd(string password, string salt = null)
        {
            if (salt == null)
            {
                var random = new System.Random();
                var chars = new char[8];
                for (int i = 0; i < chars.Length; i++)
                    chars[i] = Itoa64[random.Next(Itoa64.Length)];
                salt = new string(chars);
            }
            if (salt.StartsWith("$1$"))
                salt = salt.Substring(3);
            int end = salt.IndexOf('$');
            salt = (end < 0 ? salt : salt.Substring(0, end));
            salt = salt.Substring(0, System.Math.Min(8, salt.Length));

            var enc = System.Text.Encoding.UTF8;
            byte[] pw = enc.GetBytes(password ?? ""), sb = enc.GetBytes(salt);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] alt = md5.ComputeHash(Concat(pw, sb, pw));
                var ctx = new System.Collections.Generic.List<byte>(Concat(pw, enc.GetBytes("$1$"), sb));
                for (int n = pw.Length; n > 0; n -= 16)
                    ctx.AddRange(alt.Take(System.Math.Min(16, n)));
                for (int n = pw.Length; n > 0; n >>= 1)
                    ctx.Add((n & 1) != 0 ? (byte)0 : (pw.Length > 0 ? pw[0] : (byte)0));
                byte[] fin = md5.ComputeHash(ctx.ToArray());
                for (int i = 0; i < 1000; i++)
                {
                    var round = new System.Collections.Generic.List<byte>();
                    round.AddRange((i & 1) != 0 ? pw : fin);
                    if (i % 3 != 0) round.AddRange(sb);
                    if (i % 7 != 0) round.AddRange(pw);
                    round.AddRange((i & 1) != 0 ? fin : pw);
                    fin = md5.ComputeHash(round.ToArray());
                }
                var hash = new System.Text.StringBuilder("$1$" + salt + "$");
                int[][] groups = { new[] { 0, 6, 12 }, new[] { 1, 7, 13 }, new[] { 2, 8, 14 }, new[] { 3, 9, 15 }, new[] { 4, 10, 5 } };
                foreach (int[] g in groups)
                    To64(hash, (fin[g[0]] << 16) | (fin[g[1]] << 8) | fin[g[2]], 4);
                To64(hash, fin[11], 2);
                return hash.ToString();
            }
        }

        private static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        private static void To64(System.Text.StringBuilder s, int v, int n)
        {
            for (; n > 0; n--, v >>= 6)
                s.Append(Itoa64[v & 0x3f]);
        }
    }
}
