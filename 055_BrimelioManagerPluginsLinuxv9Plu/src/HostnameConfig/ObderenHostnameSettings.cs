/*
 * Reads and writes a group's computer name as one string value under a fixed key in the remotely
 * accessed registry, addressed by group uid. Every operation first opens the key through
 * OpenRegKey and acts only on a positive handle.
 */
using System;
using Microsoft.Win32;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.HostnameConfig
{
    public static class ObderenHostnameSettings
    {
        public const string REG_KEY = "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Network";
        public const string NAME_VALUE_NAME = "HOSTNAME";

        /// <summary>
        /// Returns -1 when the root does not open, otherwise whatever Reg_OpenKey returns, so
        /// callers treat only positive results as usable.
        /// </summary>
        public static int OpenRegKey(int uid, bool create = false)
        {
            var hreg = -1;
            var r = RemotingClient.Instance;

            hreg = r.Reg_OpenRoot(uid, create);
            if (0 < hreg)
            {
                return r.Reg_OpenKey(hreg, REG_KEY, create);
            }
            else
            {
                return -1;
            }
        }

        public static bool Exists(int uid)
        {
            var regKey = -1;
            try
            {
                return ((0 < (regKey = OpenRegKey(uid))) && RemotingClient.Instance.Reg_EnumerateValues(regKey).Contains(NAME_VALUE_NAME));
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string when the key does not open or a call throws; the exception is
        /// logged, not rethrown.
        /// </summary>
        public static string Load(int uid)
        {
            int hReg = -1;
            try
            {
                if (0 < (hReg = OpenRegKey(uid, false)))
                {
                    return RemotingClient.Instance.Reg_GetValue(hReg, NAME_VALUE_NAME).String;
                }
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, true);
            }
            return "";
        }

        /// <summary>
        /// Opens with create set, so a missing key is made; exceptions here are not caught.
        /// </summary>
        public static void Save(int uid, string hostname)
        {
            int hReg = -1;
            if (0 < (hReg = OpenRegKey(uid, true)))
            {
                RemotingClient.Instance.Reg_SetValue(hReg, RegistryValueKind.String, NAME_VALUE_NAME, hostname);
            }
        }

        public static void Delete(int uid)
        {
            int hReg = -1;
            if (0 < (hReg = OpenRegKey(uid, false)))
            {
                RemotingClient.Instance.Reg_DeleteValue(hReg, NAME_VALUE_NAME);
            }
        }

        /// <summary>
        /// A missing source value loads as an empty string, so the destination then gets an empty
        /// HOSTNAME value.
        /// </summary>
        public static void Copy(int srcid, int dstid)
        {
            var name = Load(srcid);
            Save(dstid, name);
        }
    }
}
