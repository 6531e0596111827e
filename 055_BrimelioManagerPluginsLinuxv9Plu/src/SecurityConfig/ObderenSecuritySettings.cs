/*
 * Reads, writes, removes and copies a device's security and user-authentication settings, which
 * are stored as string values under one registry key per uid and reached through the remoting
 * client. Every static entry point opens that key through OpenRegKey and then works on the
 * returned handle. Load fills a fresh instance and Save writes one back, so Copy is just Load on
 * the source followed by Save on the destination. Several settings are kept as raw "Yes"/"No"
 * strings with bool wrappers over them. Two "New" password fields carry a six-character marker
 * that Save compares with the stored hash to decide whether to encrypt and rewrite the password.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.SecurityConfig
{
    public class ObderenSecuritySettings: ICloneable, IEquatable<ObderenSecuritySettings>
    {
        #region Constants

        /// <summary>
        /// Stored value that Load treats like an empty password, so NewPassword or
        /// NewLocalUserPassword comes out empty when it is found.
        /// </summary>
        private const string BLANK_PASS = @"$1$$qRPK7m23GJusamGpoGLby/";

        public const string NO_STRING = "No";
        public const string YES_STRING = "Yes";

        /// <summary>
        /// Key path opened under the per-uid root handle from Reg_OpenRoot; the file part and the
        /// registry path are joined into one string.
        /// </summary>
        public const string REG_KEY = "sessions.conf" + @"\HKEY_LOCAL_MACHINE\Software\CompuMaster\Term";

        public const string SHOW_CONN_CONFIG_VALUE_NAME = "ShowConnConfig";
        public const string ENABLE_SSH_VALUE_NAME = @"EnableSSH";
        public const string ENABLE_HOTPLUG_VALUE_NAME = @"EnableHotplug";
        public const string ENABLE_HOTPLUG_INSTALL_VALUE_NAME = @"EnableHotplugInstall";
        public const string NEED_AUTHENTICATION_VALUE_NAME = @"NeedAuthentication";
        public const string PASSWORD_VALUE_NAME = @"Password";
        public const string LOCAL_USER_PASSWORD_VALUE_NAME = @"LocalUserPasswd";
        public const string ENABLE_PASSWORD_CHANGE_VALUE_NAME = @"EnablePasswdChange";
        public const string SERVER_TYPE_VALUE_NAME = @"ServerType";
        public const string CONFIG_SERVER_VALUE_NAME = @"ConfigServer";
        public const string BASE_DN_VALUE_NAME = @"BaseDN";

        /// <summary>
        /// The eleven value names that Delete removes, one for each value-name constant above.
        /// </summary>
        private static readonly List<string> VALUE_NAMES = new List<string>() { SHOW_CONN_CONFIG_VALUE_NAME, ENABLE_SSH_VALUE_NAME, ENABLE_HOTPLUG_VALUE_NAME, ENABLE_HOTPLUG_INSTALL_VALUE_NAME, NEED_AUTHENTICATION_VALUE_NAME, PASSWORD_VALUE_NAME, LOCAL_USER_PASSWORD_VALUE_NAME, ENABLE_PASSWORD_CHANGE_VALUE_NAME, SERVER_TYPE_VALUE_NAME, CONFIG_SERVER_VALUE_NAME, BASE_DN_VALUE_NAME };

        #endregion

        #region Properties

        public string ShowConnConfig { get { return showConnConfig; } set { showConnConfig = value; } }
        /// <summary>
        /// Any value other than exactly "Yes", including the empty default, reads as hidden;
        /// setting true writes "No".
        /// </summary>
        public bool HideConnConfig { get { return !showConnConfig.Equals(YES_STRING); } set { showConnConfig = value ? NO_STRING : YES_STRING; } }

        public bool EnableSSH { get; set; }
        public bool EnableHotplug { get; set; }
        public bool EnableHotplugInstall { get; set; }

        public string NeedAuthentication { get { return needAuthentication; } set { needAuthentication = value; } }
        /// <summary>
        /// True only for exactly "Yes", so with the empty default no password is required and Save
        /// deletes the stored Password value.
        /// </summary>
        public bool RequirePassword { get { return NeedAuthentication.Equals(YES_STRING); } set { NeedAuthentication = value ? YES_STRING : NO_STRING; } }

        public string Password { get { return password; } set { password = value; } }

        /// <summary>
        /// After Load this holds the first six characters of the stored hash, or "" when nothing or
        /// BLANK_PASS is stored; Save rewrites the password only when this no longer matches those
        /// six characters.
        /// </summary>
        public string NewPassword { get { return newPassword; } set { newPassword = value; } }

        public bool EnableUserAuthentication { get; set; }
        /// <summary>
        /// Derived by Load from which values are present, and read by Save to decide which
        /// authentication values to write back.
        /// </summary>
        public UserAuthType UserAuthType { get { return userAuthType; } set { userAuthType = value; } }

        public string LocalUserPassword { get { return localUserPasswd; } set { localUserPasswd = value; } }
        public string NewLocalUserPassword { get { return newLocalUserPasswd; } set { newLocalUserPasswd = value; } }
        public string EnablePasswordChange { get { return enablePasswdChange; } set { enablePasswdChange = value; } }
        /// <summary>
        /// True only for exactly "Yes"; Save writes EnablePasswordChange only in that case and only
        /// for Local authentication.
        /// </summary>
        public bool AllowUserChangePassword { get { return EnablePasswordChange.Equals(YES_STRING); } set { EnablePasswordChange = value ? YES_STRING : NO_STRING; } }

        public string ServerType { get { return serverType; } set { serverType = value; } }
        public ConfigServerType ConfigServerType {
            get {
                // An empty ServerType reads as LDAP, so Save writes "LDAP" for remote
                // authentication even when no server type was loaded.
                return serverType.IsEmpty() ? ConfigServerType.LDAP : EnumHelper.Parse<ConfigServerType>(serverType, false);
            }
            set {
                serverType = value.ToString();
            } }
        public string ConfigServer { get { return configServer; } set { configServer = value; } }
        public string BaseDomainName { get { return baseDN; } set { baseDN = value; } }

        #endregion

        #region Data Members

        /// <summary>
        /// Fields start as empty strings rather than null, so the Equals calls in the getters and
        /// in Equals work on a freshly built instance.
        /// </summary>
        private string showConnConfig = "";

        private string needAuthentication = "";

        private string password = "";
        private string newPassword = "";

        private UserAuthType userAuthType = UserAuthType.None;

        private string localUserPasswd = "";
        private string newLocalUserPasswd = "";
        private string enablePasswdChange = "";

        private string serverType = "";
        private string configServer = "";
        private string baseDN = "";

        #endregion

        #region Constructors

        public ObderenSecuritySettings()
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Returns a key handle, or -1 when the root handle for uid is not positive; a non-positive
        /// result from Reg_OpenKey is passed on as is, so callers test for &gt; 0. With create set,
        /// both the root and the key are requested with creation enabled.
        /// </summary>
        public static int OpenRegKey(int uid, bool create = false)
        {
            int hUidRoot = -1;
            RemotingClient rem = RemotingClient.Instance;

            if ((hUidRoot = rem.Reg_OpenRoot(uid, create)) > 0)
                return rem.Reg_OpenKey(hUidRoot, REG_KEY, create);

            return -1;
        }

        public static bool Exists(int uid)
        {
            int hUidRoot = -1;
            RemotingClient rem = RemotingClient.Instance;

            try
            {
                int keyHandle = OpenRegKey(uid);
                hUidRoot = keyHandle;

                // The settings count as present only when the key opens and holds a ShowConnConfig
                // value; any exception is logged and the method returns false.
                return hUidRoot > 0 && rem.Reg_EnumerateValues(hUidRoot).Contains(SHOW_CONN_CONFIG_VALUE_NAME);
            }
            catch (Exception ex) { ConsoleLog.LogException(ex, true); }
            return false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Always returns an instance: if the key does not open or a remoting call throws, the
        /// remaining fields keep their defaults (empty strings, false, UserAuthType.None) and the
        /// exception is logged.
        /// </summary>
        public static ObderenSecuritySettings Load(int uid)
        {
            int hUidRoot = -1;
            RemotingClient rem = RemotingClient.Instance;

            ObderenSecuritySettings obderenSettings = new ObderenSecuritySettings();
            try
            {
                if ((hUidRoot = OpenRegKey(uid)) > 0)
                {
                    obderenSettings.ShowConnConfig = rem.Reg_GetValue(hUidRoot, SHOW_CONN_CONFIG_VALUE_NAME).String;

                    obderenSettings.EnableSSH = rem.Reg_GetValue(hUidRoot, ENABLE_SSH_VALUE_NAME).Boolean;
                    obderenSettings.EnableHotplug = rem.Reg_GetValue(hUidRoot, ENABLE_HOTPLUG_VALUE_NAME).Boolean;
                    obderenSettings.EnableHotplugInstall = rem.Reg_GetValue(hUidRoot, ENABLE_HOTPLUG_INSTALL_VALUE_NAME).Boolean;

                    obderenSettings.NeedAuthentication = rem.Reg_GetValue(hUidRoot, NEED_AUTHENTICATION_VALUE_NAME).String;

                    obderenSettings.Password = rem.Reg_GetValue(hUidRoot, PASSWORD_VALUE_NAME).String;
                    // Example: a stored hash starting with "abcdef" gives NewPassword "abcdef"; if
                    // the user leaves it unchanged, Save sees the match and keeps the stored hash
                    // instead of encrypting the marker.
                    obderenSettings.NewPassword = obderenSettings.Password.IsEmpty() || obderenSettings.Password.Equals(BLANK_PASS) ? "" : obderenSettings.Password.Substring(0, 6);

                    obderenSettings.LocalUserPassword = rem.Reg_GetValue(hUidRoot, LOCAL_USER_PASSWORD_VALUE_NAME).String;
                    obderenSettings.NewLocalUserPassword = obderenSettings.LocalUserPassword.IsEmpty() || obderenSettings.LocalUserPassword.Equals(BLANK_PASS) ? "" : obderenSettings.LocalUserPassword.Substring(0, 6);
                    obderenSettings.EnablePasswordChange = rem.Reg_GetValue(hUidRoot, ENABLE_PASSWORD_CHANGE_VALUE_NAME).String;

                    obderenSettings.ServerType = rem.Reg_GetValue(hUidRoot, SERVER_TYPE_VALUE_NAME).String;
                    obderenSettings.ConfigServer = rem.Reg_GetValue(hUidRoot, CONFIG_SERVER_VALUE_NAME).String;
                    obderenSettings.BaseDomainName = rem.Reg_GetValue(hUidRoot, BASE_DN_VALUE_NAME).String;

                    // Remote takes precedence over Local. Remote needs all three server values to
                    // be non-empty. Otherwise a non-empty stored local password selects Local, and
                    // anything else turns user authentication off.
                    if (!obderenSettings.ServerType.IsEmpty() && !obderenSettings.ConfigServer.IsEmpty() && !obderenSettings.BaseDomainName.IsEmpty())
                    {
                        obderenSettings.EnableUserAuthentication = true;
                        obderenSettings.UserAuthType = UserAuthType.Remote;
                    }
                    else if (!obderenSettings.LocalUserPassword.IsEmpty())
                    {
                        obderenSettings.EnableUserAuthentication = true;
                        obderenSettings.UserAuthType = UserAuthType.Local;
                    }
                    else
                    {
                        obderenSettings.EnableUserAuthentication = false;
                        obderenSettings.UserAuthType = UserAuthType.None;
                    }
                }
            }
            catch (Exception ex) { ConsoleLog.LogException(ex, true); }
            return obderenSettings;
        }

        /// <summary>
        /// Returns false only when the key cannot be opened or created, and true once it is open.
        /// Unlike Load, it catches nothing, so remoting exceptions reach the caller.
        /// </summary>
        public bool Save(int uid)
        {
            int hUidRoot = -1;
            RemotingClient rem = RemotingClient.Instance;

            if ((hUidRoot = OpenRegKey(uid, true)) > 0)
            {
                rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, SHOW_CONN_CONFIG_VALUE_NAME, this.ShowConnConfig);

                // The bool settings are written as strings through ToNxcString, while Load reads
                // them back through the value's Boolean accessor.
                rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, ENABLE_SSH_VALUE_NAME, this.EnableSSH.ToNxcString());
                rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, ENABLE_HOTPLUG_VALUE_NAME, this.EnableHotplug.ToNxcString());
                rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, ENABLE_HOTPLUG_INSTALL_VALUE_NAME, this.EnableHotplugInstall.ToNxcString());
                rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, NEED_AUTHENTICATION_VALUE_NAME, this.NeedAuthentication);

                if (this.RequirePassword)
                {
                    // The password is encrypted and written when nothing is stored yet or when
                    // NewPassword differs from the first six characters of the stored hash;
                    // otherwise the existing value is left untouched.
                    if (Password.IsEmpty() || !NewPassword.Equals(Password.Substring(0, 6)))
                        rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, PASSWORD_VALUE_NAME, CManager.CMCrypt.CryptPasswd(NewPassword));
                }
                else
                    rem.Reg_DeleteValue(hUidRoot, PASSWORD_VALUE_NAME);

                // Every authentication value is cleared first and only the values of the selected
                // mode are written below, so switching between Remote, Local and none leaves no
                // stale values from the previous mode.
                rem.Reg_DeleteValue(hUidRoot, LOCAL_USER_PASSWORD_VALUE_NAME);
                rem.Reg_DeleteValue(hUidRoot, ENABLE_PASSWORD_CHANGE_VALUE_NAME);
                rem.Reg_DeleteValue(hUidRoot, SERVER_TYPE_VALUE_NAME);
                rem.Reg_DeleteValue(hUidRoot, CONFIG_SERVER_VALUE_NAME);
                rem.Reg_DeleteValue(hUidRoot, BASE_DN_VALUE_NAME);

                if (EnableUserAuthentication)
                {
                    if (UserAuthType == UserAuthType.Remote)
                    {
                        // Writes the enum name through the ConfigServerType getter, which turns an
                        // empty ServerType into "LDAP".
                        rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, SERVER_TYPE_VALUE_NAME, ConfigServerType.ToString());
                        rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, CONFIG_SERVER_VALUE_NAME, ConfigServer);
                        rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, BASE_DN_VALUE_NAME, BaseDomainName);
                    }
                    else if (UserAuthType == UserAuthType.Local)
                    {
                        // Same six-character test as for Password, applied to the local user
                        // password.
                        if (LocalUserPassword.IsEmpty() || !NewLocalUserPassword.Equals(LocalUserPassword.Substring(0, 6)))
                            rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, LOCAL_USER_PASSWORD_VALUE_NAME, CManager.CMCrypt.CryptPasswd(NewLocalUserPassword));

                        if (this.AllowUserChangePassword)
                            rem.Reg_SetValue(hUidRoot, RegistryValueKind.String, ENABLE_PASSWORD_CHANGE_VALUE_NAME, EnablePasswordChange);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes each value listed in VALUE_NAMES but leaves the key itself; nothing is created
        /// when the key is missing.
        /// </summary>
        public static void Delete(int uid)
        {
            int hUidRoot = -1;
            if ((hUidRoot = OpenRegKey(uid)) > 0)
                foreach (string valName in VALUE_NAMES)
                    RemotingClient.Instance.Reg_DeleteValue(hUidRoot, valName);
        }

        /// <summary>
        /// If the source key is missing, Load yields defaults and Save still writes them.
        /// ShowConnConfig and NeedAuthentication become empty strings and the bools are written as
        /// false. Password and every authentication value on the destination are deleted.
        /// </summary>
        public static void Copy(int srcid, int dstid)
        {
            Load(srcid).Save(dstid);
        }

        #endregion

        #region IClonable, IEquatable support

        public object Clone()
        {
            // Returns a shallow field-by-field copy of this instance.
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            ObderenSecuritySettings other = obj as ObderenSecuritySettings;
            // The cast to object bypasses the overloaded == operator.
            if ((System.Object)other == null)
                return false;

            return this.Equals(other);
        }

        public bool Equals(ObderenSecuritySettings other)
        {
            // This comparison goes through operator ==, which settles the null cases itself and
            // calls Equals only with two non-null instances, so there is no recursion.
            if (other == (ObderenSecuritySettings)null)
                return false;

            // Compares nine values and matches BaseDomainName case-insensitively. NewPassword, the
            // local-password values, EnablePasswordChange, EnableUserAuthentication and
            // UserAuthType are not compared.
            return ShowConnConfig.Equals(other.ShowConnConfig) && EnableSSH.Equals(other.EnableSSH) &&
                   EnableHotplug.Equals(other.EnableHotplug) && EnableHotplugInstall.Equals(other.EnableHotplugInstall) &&
                   NeedAuthentication.Equals(other.NeedAuthentication) && Password.Equals(other.Password) &&
                   ServerType.Equals(other.ServerType) && ConfigServer.Equals(other.ConfigServer) && BaseDomainName.EqualsIgnoreCase(other.BaseDomainName);
        }

        public static Boolean operator ==(ObderenSecuritySettings a, ObderenSecuritySettings b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            // Return true if the fields match:
            return a.Equals(b);
        }

        public static Boolean operator !=(ObderenSecuritySettings a, ObderenSecuritySettings b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
