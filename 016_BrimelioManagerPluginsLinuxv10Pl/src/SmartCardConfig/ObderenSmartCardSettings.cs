/*
 * Static helpers for the smart card enabled value, which is stored under a fixed key path in a
 * client's remote registry. Each helper gets a handle through OpenRegKey, which passes the create
 * flag to both the root open and the key open and returns -1 when the root cannot be opened. Reads
 * are forgiving: IsEnabled reports false when the key is missing or a read throws. Copy replaces
 * the destination key with a duplicate of the source's subkeys.
 */
using System;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SmartCardConfig
{
    public static class ObderenSmartCardSettings
    {
        // REGISTRY KEY: hardware\smartcard.cfg

        /// <summary>
        /// Registry Key: "registry.ini\hardware\smartcard.cfg"
        /// </summary>
        public const string REG_KEY = @"registry.ini\hardware\smartcard.cfg";
        /// <summary>
        /// Registry Value: "enabled"
        /// </summary>
        public const string ENABLED_VALUE_NAME = "enabled";

        /// <summary>
        /// Open registry value REG_KEY
        /// </summary>
        /// <param name="uid">uid of client to open registry for</param>
        /// <returns>key handle on success, otherwise -1</returns>
        public static int OpenRegKey(int uid, bool create = false)
        {
            // A root handle of zero or less stops here with -1, so the key open is never
            // attempted.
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

        public static bool IsEnabled(int uid)
        {
            // Open Root and subkey
            int keypath = -1;
            // A missing key and any exception both end in false, and the exception is logged.
            try
            {
                // Open Root
                if (0 < (keypath = OpenRegKey(uid, false)))
                {
                    // Read Registry.
                    RemotingClient remoting = RemotingClient.Instance;
                    RegistryValue value = remoting.Reg_GetValue(keypath, ENABLED_VALUE_NAME);
                    // Turning the stored string into a bool is left to RegistryValue.
                    return value.Boolean;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            return false;
        }

        public static void SetEnabled(int uid, bool enabled)
        {
            // No result is returned. If the key cannot be opened or created, the value is simply
            // not written.
            int keypath = -1;
            // Open Root
            if (0 < (keypath = OpenRegKey(uid, true)))
            {
                // Access Registry.
                RemotingClient remoting = RemotingClient.Instance;
                // Store value
                remoting.Reg_SetValue(keypath, RegistryValueKind.String, ENABLED_VALUE_NAME, ConfigBool.ToLowerString(enabled));
            }
        }

        public static void Delete(int uid)
        {
            // Does nothing when the key is missing. Otherwise the whole key is removed.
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
            int keypath = -1;
            int copypath = -1;
            // Nothing happens when the source key is missing, so the destination keeps its current
            // value in that case.
            if (0 < (keypath = OpenRegKey(srcid, false)))
            {
                // The destination is deleted first so that no stale values survive. It is then
                // reopened in create mode before the duplication.
                Delete(dstid);
                if (0 < (copypath = OpenRegKey(dstid, true)))
                {
                    // Access Registry.
                    RemotingClient remoting = RemotingClient.Instance;
                    remoting.Reg_DuplicateSubKeys(keypath, copypath, true);
                }
            }
        }
    }
}
