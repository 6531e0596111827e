/*
 * Maps connection descriptions to registry-style subkeys under a sessions.conf path built from the
 * inherited Type, and uses that map to open, delete, copy or test a connection's key.
 * EnumerateConnections has to run first: it rebuilds _connMap from each subkey's Description
 * value. Every other method looks the name up there and does nothing, returns -1 or returns false
 * when the name is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Brimelio;
using Brimelio.Manager;
using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcTN5250E
{
    public class NxcTN5250ECfg : NxcLinuxConsolePlugin
    {
        /// <summary>
        /// Keyed by the Description value and holding the subkey name it was found under; only
        /// EnumerateConnections fills it.
        /// </summary>
        protected Dictionary<string, string> _connMap = new Dictionary<string, string>();

        /// <summary>
        /// Returns -1 without touching storage when the name was not seen by the last enumeration;
        /// otherwise create is passed on to OpenKey.
        /// </summary>
        public int OpenConnectionKey(int uid, string name, bool create)
        {
            if (!_connMap.ContainsKey(name))
                return -1;

            return OpenKey(uid, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" + _connMap[name], create);
        }

        public int OpenConnectionKey(int uid, string name)
        {
            return OpenConnectionKey(uid, name, true);
        }

        public ArrayList EnumerateConnections(int uid)
        {
            ArrayList lst = new ArrayList();
            // Opened without create, so a missing Connections key gives no handle and the list
            // comes back empty.
            int hKey = OpenKey(uid, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\", false);
            if (hKey > 0)
            {
                // Cleared only after the open succeeds, so a failed open keeps the previous
                // mapping.
                _connMap.Clear();
                ArrayList keys = Remoting.Reg_EnumerateSubKeys(hKey);
                foreach (string key in keys)
                {
                    int subhKey;
                    // Subkeys that fail to open are skipped.
                    if ((subhKey = Remoting.Reg_OpenKey(hKey, key, false)) != -1)
                    {
                        RegistryValue displayName = Remoting.Reg_GetValue(subhKey, "Description");
                        // Entries with no Description are neither listed nor reachable by name.
                        if (!String.IsNullOrEmpty(displayName.Sz))
                        {
                            lst.Add(new ClientConnection(Name, displayName.Sz, uid));
                            // If two subkeys share a description, both appear in the list, but the
                            // name maps to the first subkey enumerated.
                            if (!_connMap.ContainsKey(displayName.Sz))
                                _connMap.Add(displayName.Sz, key);
                        }
                    }
                }
            }
            return lst;
        }

        public void Delete(int uid, string name)
        {
            if (_connMap.ContainsKey(name))
                DeleteKey(uid, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" + _connMap[name]);
        }

        /// <summary>
        /// Copies the named connection's key from srcid to dstid; unknown names are ignored.
        /// </summary>
        public void Copy(int srcid, string name, int dstid)
        {
            if (_connMap.ContainsKey(name))
                CopyKey(srcid, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" + _connMap[name], dstid);
        }

        public bool Exist(int uid, string name)
        {
            if (!_connMap.ContainsKey(name))
                return false;

            return KeyExist(uid, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" + _connMap[name]);
        }
    }
}
