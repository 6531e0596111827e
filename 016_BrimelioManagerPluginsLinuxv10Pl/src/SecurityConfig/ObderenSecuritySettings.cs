/*
 * Reads, writes, deletes and copies a client's admin-protection flag and encoded password, stored
 * as values under a sec.cfg key below the system key in the client's remote registry. Every
 * operation first gets a handle through OpenRegKey, which opens the client root and then the key,
 * and treats any handle not greater than zero as failure. The object keeps the stored password
 * next to the one being entered, so Save can tell whether the encoded value must be rewritten.
 * Load logs any exception and returns defaults, while Save reports only whether the key could be
 * opened.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SecurityConfig
{
    public class ObderenSecuritySettings: ICloneable, IEquatable<ObderenSecuritySettings>
    {
        /// <summary>
        /// Registry Key: SystemRegKey + "sec.cfg"
        /// </summary>
        public static readonly string REG_KEY = Path.Combine(Resources.SystemRegKey, "sec.cfg");
        /// <summary>
        /// Registry Value: "protected"
        /// </summary>
        public const string PROTECTED_VALUE_NAME = "protected";
        /// <summary>
        /// Registry Value: "password"
        /// </summary>
        public const string PASSWORD_VALUE_NAME = "password";

        /// <summary>
        /// Is password required for admin access?
        /// </summary>
        public bool Protected { get; set; }

        /// <summary>
        /// Current Password
        /// </summary>
        private string password = "";
        /// <summary>
        /// Holds the password as decoded by Load. Save compares it with NewPassword to decide
        /// whether to rewrite the stored value.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        /// <summary>
        /// New Password (plain text)
        /// </summary>
        private string newPassword = "";
        /// <summary>
        /// This is the value Save encodes when protection is on. Load sets it equal to Password, so
        /// an untouched object does not rewrite the password.
        /// </summary>
        public string NewPassword
        {
            get { return newPassword; }
            set { newPassword = value; }
        }

        /// <summary>
        /// Open registry value REG_KEY
        /// </summary>
        /// <param name="uid">uid of client to open registry for</param>
        /// <returns>key handle on success, otherwise -1</returns>
        public static int OpenRegKey(int uid, bool create = false)
        {
            // The create flag is passed to both the root open and the key open. With create false,
            // callers such as Exists and Delete use this as an existence test.
            int rootKey = -1;
            // Access Registry.
            RemotingClient remoting = RemotingClient.Instance;
            // Open Root
            if (0 < (rootKey = remoting.Reg_OpenRoot(uid, create)))
            {
                return remoting.Reg_OpenKey(rootKey, REG_KEY, create);
            }
            return -1;
        }

        public static ObderenSecuritySettings Load(int uid)
        {
            int keypath = -1;
            // Access Registry.
            RemotingClient remoting = RemotingClient.Instance;
            // These defaults (Protected false, both passwords empty) are returned whenever the key
            // cannot be opened.
            ObderenSecuritySettings settings = new ObderenSecuritySettings();
            try
            {
                // Open Root
                if (0 < (keypath = OpenRegKey(uid, false)))
                {
                    settings.Protected = remoting.Reg_GetValue(keypath, PROTECTED_VALUE_NAME).Boolean;
                    RegistryValue passwordValue = remoting.Reg_GetValue(keypath, PASSWORD_VALUE_NAME);
                    // An empty stored password is not decoded, so both fields stay empty strings.
                    if (!passwordValue.String.IsEmpty())
                    {
                        // Both fields get the decoded text, so a Save without edits sees
                        // NewPassword equal to Password and skips the password write.
                        settings.NewPassword = settings.Password = ObderenCrypto.Decode("CRYPTO_KEY_PLACEHOLDER", passwordValue.String);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and the partly filled settings are still returned. For
                // example, if reading the password throws, Protected may already be set.
                ConsoleLog.LogException(ex, true);
            }
            return settings;
        }

        /// <summary>
        /// Returns false only when the key could not be opened or created. The individual value
        /// writes are not checked.
        /// </summary>
        public bool Save(int uid)
        {
            int keypath = -1;
            // Access Registry.
            RemotingClient remoting = RemotingClient.Instance;
            // Open Root
            if (0 < (keypath = OpenRegKey(uid, true)))
            {
                // The flag is written on every successful open, as a lower-case boolean string.
                remoting.Reg_SetValue(keypath, RegistryValueKind.String, PROTECTED_VALUE_NAME, ConfigBool.ToLowerString(Protected));
                if (Protected)
                {
                    // Example: Password "abc" and NewPassword "abc" write nothing. NewPassword
                    // changed to "xyz" gets "xyz" encoded and stored. An empty stored Password
                    // causes NewPassword to be encoded even when it is also empty.
                    if (Password.IsEmpty() || !NewPassword.Equals(Password))
                    {
                        // The encoded text is lower-cased before it is stored.
                        remoting.Reg_SetValue(keypath, RegistryValueKind.String, PASSWORD_VALUE_NAME, ObderenCrypto.Encode("CRYPTO_KEY_PLACEHOLDER", NewPassword).ToLower());
                    }
                }
                else
                {
                    // Turning protection off removes the stored password value entirely.
                    remoting.Reg_DeleteValue(keypath, PASSWORD_VALUE_NAME);
                }
                return true;
            }
            return false;
        }

        public static void Delete(int uid)
        {
            // Does nothing when the key does not exist. When it does, the whole key is removed,
            // not just its values.
            int keypath = -1;
            // Open Root
            if (0 < (keypath = OpenRegKey(uid, false)))
            {
                // Access Registry.
                RemotingClient remoting = RemotingClient.Instance;
                remoting.Reg_DeleteKey(keypath);
            }
        }

        public static void Copy(int srcid, int dstid)
        {
            // Copies by loading from the source and saving to the destination, so only the values
            // Load reads take part. A missing source key yields defaults, which makes the save
            // write protected as false and delete the destination password.
            ObderenSecuritySettings settings = ObderenSecuritySettings.Load(srcid);
            settings.Save(dstid);
        }

        #region ICloneable

        public object Clone()
        {
            // This is a shallow copy, but the only fields are a bool and immutable strings, so the
            // clone can be edited independently.
            return this.MemberwiseClone();
        }

        #endregion

        #region Compare and Equality

        /// <summary>
        /// Object Compare.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any other type, so comparing with a non-settings object
            // returns false.
            ObderenSecuritySettings a = obj as ObderenSecuritySettings;
            if ((object)a == null)
            {
                return false;
            }

            return Equals(a);
        }

        /// <summary>
        /// Object Compare.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ObderenSecuritySettings other)
        {
            if (other == null)
            {
                return false;
            }

            // NewPassword takes no part here, so two settings that differ only in an unsaved new
            // password compare equal.
            return (
                (Protected.Equals(other.Protected))
                && (Password.Equals(other.Password))
                );
        }

        public static bool operator ==(ObderenSecuritySettings a, ObderenSecuritySettings b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }
        public static bool operator !=(ObderenSecuritySettings a, ObderenSecuritySettings b)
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
