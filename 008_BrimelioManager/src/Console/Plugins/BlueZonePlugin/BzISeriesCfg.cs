/*
 * Works on the BlueZone iSeries session keys in clients' registries through the remoting client
 * fetched at construction. It finds a free numbered key name, copies, deletes, lists and checks
 * sessions, and tells whether a client has the plugin registered. The methods that touch the
 * registry return early, doing nothing or giving a default result, when the remoting client is
 * null or a key cannot be opened. Copy and Delete hand the registry work to ProgressForm by method
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
//
// These are all the external references required by the plugin
//
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Plugins;

namespace Brimelio.Manager.Console.Plugins.BlueZonePlugin
{
    public class BzISeriesCfg
    {
        /// <summary>
        /// Fetched once per instance; each method that uses it checks it for null first.
        /// </summary>
        protected RemotingClient _remoting = RemotingClient.GetInstance();

        public BzISeriesCfg()
        {
        }

        /// <summary>
        /// Returns the smallest n from 1 upward for which sKeyBase followed by n is not a value in
        /// the client's group map. With base S and values S1 and S2, for example, it returns 3. It
        /// returns 1 when there is no remoting client or the map is empty.
        /// </summary>
        protected int GetAvailableIndex(string sKeyBase, int uid)
        {
            int iRes = 1;                      // return value

            Dictionary<int, string> NodeGroupMap;
            if (_remoting == null)
            {
                return iRes;
            }

            NodeGroupMap = _remoting.ClientCfg_GetGroupRegMap(uid, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey);
            if (NodeGroupMap.Count > 0)
            {
                iRes = 1;
                while (NodeGroupMap.ContainsValue(sKeyBase + iRes.ToString()) == true)
                    iRes++;
            };
            return iRes;                        // end function GetAvailableIndex
        }

        /// <summary>
        /// Allows every operation, whatever op is.
        /// </summary>
        public bool CanDo(MgrConsolePluginOperation op)
        {
            return true;
        }

        public void Copy(int srcId, string name, int dstId)
        {
            int hRootSrc = -1;
            int hKeySrc = -1;
            int hRootDst = -1;
            int hKeyDst = -1;

            // The opens run in order and stop at the first failure. The destination key is opened
            // with the flag true so it can be created, while the source key must already exist.
            if (_remoting == null ||
                ((hRootSrc = _remoting.Reg_OpenRoot(srcId)) == -1) ||
                ((hRootDst = _remoting.Reg_OpenRoot(dstId)) == -1) ||
                ((hKeySrc = _remoting.Reg_OpenKey(hRootSrc, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey + "\\" + name, false)) == -1) ||
                ((hKeyDst = _remoting.Reg_OpenKey(hRootDst, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey + "\\" + name, true)) == -1))
                return;

            // The string and the argument array must match Reg_DuplicateSubKeys, because the job
            // calls that method by name.
            ProgressForm.DoProgressJob("Copying BlueZone iSeries Session settings...", _remoting, "Reg_DuplicateSubKeys", new object[] { hKeySrc, hKeyDst, true });
        }

        public void Delete(int uid, String name)
        {
            int hRoot = -1;
            int hKey = -1;
            int hSubKey = -1;

            // Nothing is recorded or deleted if the session key does not exist.
            if (_remoting == null ||
                ((hRoot = _remoting.Reg_OpenRoot(uid)) == -1) ||
                ((hKey = _remoting.Reg_OpenKey(hRoot, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey + "\\" + name, false)) == -1))
                return;

            // create "RemovedRegKey" key if not exist
            // use this key to store the registry keys that need to be removed
            // by the deployment agent during the next deployment process
            if ((hSubKey = _remoting.Reg_OpenKey(hRoot, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneRemovedKey, true)) != -1)
            {
                // Creates a subkey named after the session under the removed key. If that key
                // cannot be opened, the session is still deleted below.
                _remoting.Reg_OpenKey(hSubKey, name, true);
            }

            ProgressForm.DoProgressJob("Deleting BlueZone iSeries Session settings...", _remoting, "Reg_DeleteKey", new object[] { hKey });
        }

        public ArrayList EnumerateConnections(string sKeyBase, int uid)
        {
            int hRoot = -1;
            int hKey = -1;
            int hSubKey = -1;
            int hKeyFound = -1;
            ArrayList names = null;
            ArrayList connections = new ArrayList();

            // Returns an empty list, not null, when the root or the BlueZone key is missing.
            if (_remoting == null ||
                ((hRoot = _remoting.Reg_OpenRoot(uid)) == -1) ||
                ((hKey = _remoting.Reg_OpenKey(hRoot, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.BlueZoneKey, false)) == -1))
                return connections;

            names = _remoting.Reg_EnumerateSubKeys(hKey);
            if (names.Count > 0)
            {
                foreach (string name in names)
                {
                    // StartsWith here is case-sensitive, so only names that begin with sKeyBase in
                    // the same case are considered.
                    if (name.StartsWith(sKeyBase))
                    {
                        if ((hSubKey = _remoting.Reg_OpenKey(hKey, name, false)) != -1)
                        {
                            // look for the connection key in the subkey
                            if ((hKeyFound = _remoting.Reg_OpenKey(hSubKey, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionSubkey, false)) != -1)
                            {
                                // try to read the connection name value, if succeeds, add it to the connection list.
                                if (_remoting.Reg_GetValue(hKeyFound, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ConnectionNameValue) != null)
                                {
                                    // A session is listed only when it has a connection subkey
                                    // whose connection name value comes back non-null.
                                    connections.Add(new ClientConnection((this as IMgrConsolePlugin).GetPluginName(), name, uid));
                                }
                            }
                        }
                    }
                }
            }

            return connections;
        }

        public bool Exist(int uid, string name)
        {
            // Only sessions under the iSeries display key base are searched, and names are
            // compared case-sensitively with ==.
            ArrayList cons = EnumerateConnections(Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.iSeriesDisplayKeyBase, uid);
            if (cons.Count > 0)
            {
                foreach (ClientConnection con in cons)
                {
                    if (con.Name == name)
                        return true;
                }
            }

            return false;
        }

        public string GetPlatformName()
        {
            return "Windows";
        }

        public bool HasClient(int uid)
        {
            int hk, pk;

            // The client counts only when both the client registration key and a subkey named for
            // this plugin can be opened.
            if (_remoting != null &&
                (hk = _remoting.Reg_OpenRoot(uid)) != -1 &&
                (pk = _remoting.Reg_OpenKey(hk, Brimelio.Manager.Console.Plugins.BlueZonePlugin.Properties.Resources.ClientRegistrationKey, false)) != -1 &&
                _remoting.Reg_OpenKey(pk, (this as IMgrConsolePlugin).GetPluginName(), false) != -1)
                return true;

            return false;
        }

    }
}
