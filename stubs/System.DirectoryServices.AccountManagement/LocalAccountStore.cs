// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (see ContextType.cs):
// the local account database of this machine (Windows keeps it in the SAM). Here it is a text file,
// one account per line: "user|group <TAB> name <TAB> SID <TAB> password hash or member SIDs <TAB> description".
// Path: $BRIMELIO_LOCAL_ACCOUNTS, else LocalAccounts.txt in the program's folder. Passwords are kept as
// salted PBKDF2 hashes; an account without one can never sign in. The built-in Administrators and Users
// groups always exist.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    internal class LocalAccount
    {
        public bool IsGroup;
        public string Name;
        public string Sid;
        public string Secret = "";                              // user: salt:hash; group: comma-separated member SIDs
        public string Description = "";

        public List<string> MemberSids
        {
            get { return Secret.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { Secret = string.Join(",", value); }
        }
    }

    internal static class LocalAccountStore
    {
        private static readonly object sync = new object();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BRIMELIO_LOCAL_ACCOUNTS");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalAccounts.txt") : path;
            }
        }

        public static string MachineName => Environment.MachineName;

        /// <summary>Domain part of the machine's account SIDs, derived from the machine id.</summary>
        public static string MachineSidPrefix
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : MachineName;
                using (var sha = SHA256.Create())
                {
                    byte[] h = sha.ComputeHash(Text.Encoding.UTF8.GetBytes(id));
                    return $"S-1-5-21-{BitConverter.ToUInt32(h, 0) % 1000000000}-{BitConverter.ToUInt32(h, 4) % 1000000000}-{BitConverter.ToUInt32(h, 8) % 1000000000}";
                }
            }
        }

        public static List<LocalAccount> Load()
        {
            lock (sync)
            {
                var list = new List<LocalAccount>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] f = line.Split('\t');
                        if (f.Length < 5) continue;
                        list.Add(new LocalAccount { IsGroup = f[0] == "group", Name = f[1], Sid = f[2], Secret = f[3], Description = f[4] });
                    }
                }
                if (!list.Any(a => a.Sid == "S-1-5-32-544"))
                    list.Add(new LocalAccount { IsGroup = true, Name = "Administrators", Sid = "S-1-5-32-544", Description = "Built-in administrators" });
                if (!list.Any(a => a.Sid == "S-1-5-32-545"))
                    list.Add(new LocalAccount { IsGroup = true, Name = "Users", Sid = "S-1-5-32-545", Description = "Built-in users" });
                return list;
            }
        }

        public static void Update(Action<List<LocalAccount>> change)
        {
            lock (sync)
            {
                var list = Load();
                change(list);
                // Written aside and renamed over the store, so a reader in another process never
                // sees it half written.
                string temp = FilePath + "." + Guid.NewGuid().ToString("N");
                File.WriteAllLines(temp, list.Select(a => string.Join("\t",
                    a.IsGroup ? "group" : "user", a.Name, a.Sid, a.Secret ?? "", (a.Description ?? "").Replace('\t', ' ').Replace('\n', ' '))));
                if (File.Exists(FilePath)) File.Replace(temp, FilePath, null);
                else File.Move(temp, FilePath);
            }
        }

        public static string NewSid(List<LocalAccount> list)
        {
            string prefix = MachineSidPrefix + "-";
            int rid = list.Where(a => a.Sid.StartsWith(prefix)).Select(a => int.Parse(a.Sid.Substring(prefix.Length))).DefaultIfEmpty(999).Max() + 1;
            return prefix + rid;
        }

        public static LocalAccount Find(IdentityType type, string value, bool? isGroup)
        {
            if (string.IsNullOrEmpty(value)) return null;
            string name = value;
            int slash = name.LastIndexOf('\\');
            if (slash >= 0)
            {
                // MACHINE\name names a local account; another domain names none.
                if (!name.Substring(0, slash).Equals(MachineName, StringComparison.OrdinalIgnoreCase) && name.Substring(0, slash) != ".") return null;
                name = name.Substring(slash + 1);
            }
            return Load().FirstOrDefault(a => (isGroup == null || a.IsGroup == isGroup) &&
                (type == IdentityType.Sid ? a.Sid.Equals(value, StringComparison.OrdinalIgnoreCase)
                    : a.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || (type == IdentityType.Name && a.Sid.Equals(value, StringComparison.OrdinalIgnoreCase))));
        }

        public static string HashPassword(string password)
        {
            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            using (var kdf = new Rfc2898DeriveBytes(password ?? "", salt, 10000))
                return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(kdf.GetBytes(32));
        }

        // The password last found to match each stored hash: the server checks the caller on every
        // call, and one derivation takes some 50 ms here (a new password has a new salt and hash).
        private static readonly Dictionary<string, string> verified = new Dictionary<string, string>();

        public static bool CheckPassword(LocalAccount user, string password)
        {
            if (user == null || user.IsGroup || string.IsNullOrEmpty(user.Secret) || !user.Secret.Contains(":")) return false;
            lock (verified)
                if (verified.TryGetValue(user.Secret, out string known) && known == (password ?? "")) return true;
            string[] p = user.Secret.Split(':');
            using (var kdf = new Rfc2898DeriveBytes(password ?? "", Convert.FromBase64String(p[0]), 10000))
            {
                if (Convert.ToBase64String(kdf.GetBytes(32)) != p[1]) return false;
                lock (verified) verified[user.Secret] = password ?? "";
                return true;
            }
        }
    }
}
