/*
 * Holds the image-store share configuration kept under a 32-bit HKLM registry key: the share path,
 * a username and an encrypted password. Load, run by the constructor and so by the lazily created
 * Instance, fills private fields; the setters change only those fields, and Save writes them back
 * with the password encrypted into a binary value. Most getters re-read the registry on each call
 * and overwrite the matching field, so a value that is set but not yet saved is replaced at the
 * next such get. The derived getters turn the stored path into host, share name and UNC forms,
 * with a local path mapped to this machine's name and the default share name. ShareAccessible
 * tests reachability while impersonating the stored account, and two static helpers read and clear
 * the LSA simple-sharing flag.
 */
using System;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Timers;
using System.IO;

using Microsoft.Win32;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Settings
{
    public class ShareSettings
    {
        /// <summary>
        /// Default local share folder name.
        /// </summary>
        public const string DEFAULT_SHARE_REMARK = "telveNia Manager Network Share";
        /// <summary>
        /// Share name used whenever the stored path is not UNC: it is checked with NetShare.Exists
        /// and combined with the DNS host name to form paths like \\host\ImageStore.
        /// </summary>
        public const string DEFAULT_SHARE_NAME = "ImageStore";
        /// <summary>
        /// Fallback returned by the registry reads only when the key exists but has no path value;
        /// if the key itself is missing, the field keeps its empty initial value.
        /// </summary>
        public const string DEFAULT_SHARE_LOCAL_PATH = @"C:\ImageStore";

        /// <summary>
        /// Share registry:
        /// </summary>
        public const string REG_SHARE_KEY = @"SOFTWARE\telveNia\MgrImageShare";
        /// <summary>
        /// The path and username are stored as string values; the password value is binary, holding
        /// the encrypted bytes.
        /// </summary>
        public const string REG_IMAGE_PATH_VALUE = "ImageStorePath";
        public const string REG_USERNAME_VALUE = "Username";
        public const string REG_PASSWORD_VALUE = "Password";

        /// <summary>
        /// Simple sharing registry key.
        /// </summary>
        public const string REG_SIMPLE_SHARING_KEY = @"SYSTEM\CurrentControlSet\Control\Lsa";
        /// <summary>
        /// IsSimpleSharingEnabled treats a DWORD of 1 here as enabled, and DisableSimpleSharing
        /// writes 0.
        /// </summary>
        public const string REG_SIMPLE_SHARING_VALUE = "ForceGuest";

        /// <summary>
        /// Local share unc settings.
        /// </summary>
        bool bIsUnc = false;
        /// <summary>
        /// Caches only a successful check: once ShareAccessible has found the share, it returns
        /// true without testing again, while a false result is recomputed on the next get.
        /// </summary>
        bool shareAccessible = false;

        /// <summary>
        /// Created lazily on the first Instance get; the public constructor also allows separate
        /// instances, and each one loads from the registry.
        /// </summary>
        static ShareSettings instance = null;
        public static ShareSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShareSettings();
                }
                return instance;
            }

        }

        /// <summary>
        /// Backing fields for Save; getters overwrite them with registry values, so call Save right
        /// after the setters.
        /// </summary>
        string sharePath = String.Empty;
        string username = String.Empty;
        string password = String.Empty;

        public ShareSettings()
        {
            Load();
        }

        /// <summary>
        /// Decrypt a string.
        /// </summary>
        /// <param name="buffer"></param>
        private string DecryptString(byte[] buffer)
        {
            try
            {
                // Encryption and decryption both build a Crypto from
                // MgrSettings.Instance.FirstStart, so bytes written by Save are read back with a
                // Crypto built the same way.
                Crypto crypto = new Crypto(MgrSettings.Instance.FirstStart);
                return crypto.DecryptString(buffer);
            }
            catch (Exception ex)
            {
                // Any decryption failure is logged and yields an empty string, so Load and
                // Password report an empty password rather than throwing.
                Log.LogException(ex);
            }
            return "";
        }

        /// <summary>
        /// Encrypt a string.
        /// </summary>
        /// <param name="str"></param>
        private Byte[] EncryptString(string str)
        {
            try
            {
                Crypto crypto = new Crypto(MgrSettings.Instance.FirstStart);
                // A failure here returns null, which Save checks so that it does not write a
                // password value.
                return crypto.EncryptString(password);
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Load share settings from registry.
        /// </summary>
        public void Load()
        {
            try
            {
                // OpenSubKey returns null when the key is absent; the member access then throws,
                // is caught below and logged, and the fields keep their earlier values.
                using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                {
                    sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, ShareSettings.DEFAULT_SHARE_LOCAL_PATH);
                    // Computed only in Load; the getters test the path themselves with
                    // NetPath.IsUnc.
                    bIsUnc    = NetPath.IsUnc(sharePath);
                    username = (string)rkN4St.GetValue(REG_USERNAME_VALUE, "");
                    Byte[] buffer = (Byte[])rkN4St.GetValue(REG_PASSWORD_VALUE);
                    // A missing password value means no password was saved; it becomes an empty
                    // string instead of being decrypted.
                    if (buffer != null)
                        password = DecryptString(buffer);
                    else
                        password = "";
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        /// <summary>
        /// Save settings.
        /// </summary>
        public void Save()
        {
            try
            {
                // CreateSubKey opens the key for writing, creating it first if needed, so Save
                // works on a machine that has never held these settings.
                using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(REG_SHARE_KEY))
                {
                    rkN4St.SetValue(REG_IMAGE_PATH_VALUE, sharePath, RegistryValueKind.String);
                    rkN4St.SetValue(REG_USERNAME_VALUE, username, RegistryValueKind.String);
                    Byte[] buffer = EncryptString(password);
                    // When encryption fails, the old password value stays in the registry
                    // unchanged; it is not deleted.
                    if (buffer!= null)
                        rkN4St.SetValue(REG_PASSWORD_VALUE, buffer, RegistryValueKind.Binary);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
        }

        /// <summary>
        /// Return true if simple sharing enabled.
        /// </summary>
        /// <returns></returns>
        public static bool IsSimpleSharingEnabled()
        {
            try
            {
                using (RegistryKey rkLsa = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SIMPLE_SHARING_KEY))
                {
                    // An absent value makes GetValue return null and the int cast throw, which
                    // ends in the catch and returns false; a value other than 1 also returns
                    // false.
                    return ((int)rkLsa.GetValue(REG_SIMPLE_SHARING_VALUE) == 1);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Disable simple file sharing.
        /// </summary>
        /// <returns></returns>
        public static bool DisableSimpleSharing()
        {
            try
            {
                // Opened writable through Registry.LocalMachine, which uses the process's default
                // registry view, not the explicit 32-bit view used by the reads above.
                using (RegistryKey rkLsa = Registry.LocalMachine.OpenSubKey(REG_SIMPLE_SHARING_KEY, true))
                {
                    rkLsa.SetValue(REG_SIMPLE_SHARING_VALUE, 0, RegistryValueKind.DWord);
                    // True means only that the write completed; a missing key or denied access
                    // throws and ends with false.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// Return true if share is accessible.
        /// </summary>
        public bool ShareAccessible
        {
            get
            {
                if (shareAccessible)
                    return shareAccessible;
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }

                    // local share does not exist...
                    if (!NetPath.IsUnc(sharePath) && !NetShare.Exists(DEFAULT_SHARE_NAME))
                        return false;

                    // Test access to network share...
                    string userSharePath;
                    // A UNC path that NetPath does not count as local is tested at its root:
                    // Path.GetPathRoot of \\srv\data\img gives \\srv\data.
                    if (!NetPath.IsLocal(sharePath) && NetPath.IsUnc(sharePath))
                        // If local share is unc then open user host folder...
                        userSharePath = Path.GetPathRoot(sharePath);
                    else
                        // If local share is not unc then open from this host...
                        userSharePath = String.Format(@"\\{0}\{1}", System.Net.Dns.GetHostName(), DEFAULT_SHARE_NAME);

                    // The check runs under the stored share credentials, read afresh (the share tool
                    // may have set them since), so the result reflects that account's access rather
                    // than the process's.
                    using (WinImpersonation imp = new WinImpersonation(FullUsername, Password))
                    {
                        imp.NetImpersonate();
                        // Both the network reach and the directory must succeed; the assignment
                        // stores the result, but because of the check at the top only a true value
                        // is reused.
                        return (shareAccessible = NetPath.IsReachable(userSharePath) && Directory.Exists(NetPath.GetLocalPath(userSharePath)));
                    }
                }
                catch (Exception ex)
                {
                    // Failures, including a missing registry key or a failed impersonation, are
                    // logged with this message and reported as not accessible.
                    Log.LogException(ex, true, "ImageStore share not accessible.");
                }
                return false;
            }
        }

        /// <summary>
        /// Get hostname or IP for this machine.
        /// </summary>
        public string ShareHost
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }
                    // A remote UNC path yields its own host; a local or non-UNC path yields this
                    // machine's DNS host name.
                    if (!NetPath.IsLocal(sharePath) && NetPath.IsUnc(sharePath))
                        return NetPath.GetShareHost(sharePath);
                    return System.Net.Dns.GetHostName();
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return "";
            }
        }

        public string ShareName
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }
                    // A local path, or any failure, falls through to the default share name,
                    // matching the share that ShareUncPath builds for local paths.
                    if (NetPath.IsUnc(sharePath))
                        return NetPath.GetShareName(sharePath);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }

                return DEFAULT_SHARE_NAME;
            }
        }

        public string ShareRemark
        {
            get
            {
                // Constant text, with no registry lookup.
                return DEFAULT_SHARE_REMARK;
            }
        }

        /// <summary>
        /// Get share folder path.
        /// </summary>
        public string SharePath
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        // A failed registry read is ignored without logging, and the getter
                        // returns the last field value, which may be one set through the setter.
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }
                }
                catch { }

                return sharePath;
            }
            set
            {
                sharePath = value;
            }
        }

        /// <summary>
        /// Get share unc path.
        /// </summary>
        public string ShareUncPath
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }
                    // A UNC path is returned unchanged; a local path such as C:\ImageStore becomes
                    // \\host\ImageStore, where host is the DNS host name.
                    if (NetPath.IsUnc(sharePath))
                        return sharePath;
                    return String.Format(@"\\{0}\{1}", System.Net.Dns.GetHostName(), DEFAULT_SHARE_NAME);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return "";
            }
        }


        /// <summary>
        /// Get ip share unc path.
        /// </summary>
        public string ShareIpUncPath
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        sharePath = (string)rkN4St.GetValue(REG_IMAGE_PATH_VALUE, DEFAULT_SHARE_LOCAL_PATH);
                    }
                    if (NetPath.IsUnc(sharePath))
                        return NetPath.ReplaceUncHostWithIp(sharePath);
                    // Without a configured address, the null-conditional gives null, which
                    // concatenates as empty, so the result is three backslashes followed by
                    // ImageStore.
                    return @"\\" + MgrSettings.Instance.IpAddress?.ToString() + "\\ImageStore";
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return "";
            }
        }

        /// <summary>
        /// Get share username (forauthentication).
        /// </summary>
        public string FullUsername
        {
            get
            {
                try
                {
                    using ( RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY) )
                    {
                        // Returns the raw stored name, including any domain prefix; Domain and
                        // Username split it.
                        username = (string)rkN4St.GetValue(REG_USERNAME_VALUE, "");
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                // If the read fails, the last known field value is returned, which may be an
                // unsaved value from the setter.
                return username;
            }
            set
            {
                username = value;
            }
        }

        /// <summary>
        /// Get share password (forauthentication).
        /// </summary>
        public string Password
        {
            get
            {
                try
                {
                    Byte[] buffer = null;
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        // The stored bytes are decrypted on every get, so a password set through
                        // the setter is replaced here unless Save ran first.
                        buffer = (Byte[])rkN4St.GetValue(REG_PASSWORD_VALUE);
                    }
                    if (buffer != null)
                        password = DecryptString(buffer);
                    else
                        password = "";
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return password;
            }
            set
            {
                password = value;
            }
        }

        /// <summary>
        /// Get full ip unc path ie. \\192.168.1.101\ImageStore
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <returns></returns>
        public static string GetIpUncPath(string hostNameOrAddress)
        {
            try
            {
                IPHostEntry ipEntry;

                // The loopback names are resolved with an empty host name, which gives this
                // machine's own entry, so the result carries a reachable LAN address rather than
                // 127.0.0.1.
                if (hostNameOrAddress.Equals("localhost", StringComparison.OrdinalIgnoreCase) || hostNameOrAddress.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase))
                {
                    ipEntry = Dns.GetHostEntry("");
                }
                else
                {
                    ipEntry = Dns.GetHostEntry(hostNameOrAddress);
                }

                foreach (IPAddress addr in ipEntry.AddressList)
                {
                    if (addr.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return String.Format(@"\\{0}\{1}", addr, DEFAULT_SHARE_NAME);
                    }
                }
            }
            catch ( Exception ex)
            {
                // A null argument or a failed DNS lookup is logged, and the method returns an
                // empty string.
                Log.LogException(ex, true);
            }

            return "";
        }

        public string Domain
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        username = (string)rkN4St.GetValue(REG_USERNAME_VALUE, "");
                    }
                    if (username.Contains(@"\"))
                    {
                        // Empty pieces are dropped, so DOM\svc gives DOM, while \svc splits into
                        // one piece and gives an empty domain.
                        string[] parts = username.Split(new Char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length > 1)
                            return parts[0];
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return "";
            }
        }


        public string Username
        {
            get
            {
                try
                {
                    using (RegistryKey rkN4St = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(REG_SHARE_KEY))
                    {
                        username = (string)rkN4St.GetValue(REG_USERNAME_VALUE, "");
                    }
                    if (username.Contains(@"\"))
                    {
                        string[] parts = username.Split(new Char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        // For DOM\svc the result is svc; a name without a domain part, or one like
                        // \svc that splits into one piece, is returned exactly as stored.
                        if (parts.Length > 1)
                            return parts[1];
                    }
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, true);
                }
                return username;
            }
        }
    }
}
