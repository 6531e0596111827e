using System.Collections.Generic;
using Microsoft.Win32;
using System.Net.Sockets;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using System.Security;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Each method forwards to the management service, and the int ids are key handles issued by
    /// that service.
    /// </summary>
    public static class DBRegHelper
    {
        public static void SetRegValue(int keyid, RegistryValueKind type, string name, string value)
        {
            RemotingClient.Instance.Reg_SetValue(keyid, type, name, value);
        }

        public static RegistryValue GetRegValue(int keyid, string name)
        {
            return RemotingClient.Instance.Reg_GetValue(keyid, name);
        }

        public static void DeleteRegValue(int keyid, string name)
        {
            RemotingClient.Instance.Reg_DeleteValue(keyid, name);
        }

        /// <summary>
        /// Returns -1 when the root for uid cannot be opened, otherwise whatever Reg_OpenKey
        /// returns. Callers treat only values above zero as open keys.
        /// </summary>
        public static int OpenRegKey(int uid, string path, bool create = false)
        {
            int root = -1;

            RemotingClient rc = RemotingClient.Instance;
            if (0 < (root = rc.Reg_OpenRoot(uid, create)))
            {
                return rc.Reg_OpenKey(root, path, create);
            }

            return -1;
        }

        public static int GetParentGroupId(int uid)
        {
            return RemotingClient.Instance.ConfigGroup_GetParent(uid);
        }

        /// <summary>
        /// The key is opened without create, so a missing path leaves nothing to delete and nothing
        /// is created.
        /// </summary>
        public static void DeleteRegKey(int uid, string path)
        {
            int access = -1;

            if (0 < (access = OpenRegKey(uid, path)))
            {
                RemotingClient.Instance.Reg_DeleteKey(access);
            }
        }

        /// <summary>
        /// Runs only when the source key opens. The destination is deleted first so no old subkeys
        /// survive the copy, and if reopening it then fails, it stays deleted.
        /// </summary>
        public static void DuplicateRegKey(int srcid, string path, int dstid)
        {
            int src = -1;

            if (0 < (src = OpenRegKey(srcid, path)))
            {
                DeleteRegKey(dstid, path);

                int dst = -1;

                if (0 < (dst = OpenRegKey(dstid, path, true)))
                {
                    RemotingClient.Instance.Reg_DuplicateSubKeys(src, dst, true);
                }
            }
        }

        public static List<string> EnumerateRegSubKeys(int keyid)
        {
            return RemotingClient.Instance.Reg_EnumerateSubKeys(keyid);
        }

        /// <summary>
        /// Opens without create, so it returns false rather than creating anything when the root or
        /// key is missing.
        /// </summary>
        public static bool HasValues( int uid, string path )
        {
            int root = -1;
            int access = -1;

            RemotingClient rc = RemotingClient.Instance;
            if ( 0 < ( root = rc.Reg_OpenRoot( uid, false ) ) )
            {
                if ( 0 < ( access = rc.Reg_OpenKey( root, path, false ) ) )
                {
                    List<string> params_ = rc.Reg_EnumerateValues( access );

                    return params_.Count > 0;
                }
            }

            return false;
        }
    }
}
