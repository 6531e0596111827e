/*
 * Manages per-client BlueZone iSeries session configurations stored under the BlueZone key of each
 * client's remote registry. Every method uses the shared RemotingClient.Instance, opens the client
 * root by its id, and works on BlueZoneKey\name paths. A method does nothing when remoting is null
 * or any key id is not above zero. Subclasses supply KeyBase, the session-name prefix. They must
 * also implement IMgrConsolePlugin, because the plugin name is obtained by an as-cast on this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Controls;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.BlueZonePlugin.Properties;
using Brimelio.Manager.Client;

namespace Brimelio.Manager.Plugins.BlueZonePlugin
{
    [Serializable()]
    public abstract class BzISeriesCfg
    {
        /// <summary>
        /// Prefix of this plugin's session key names; GetAvailableIndex appends 1, 2 and so on to
        /// it.
        /// </summary>
        public abstract string KeyBase { get; }

        protected RemotingClient remoting = RemotingClient.Instance;

        public BzISeriesCfg()
        { }

        /// <summary>
        /// Returns the lowest index from 1 for which sKeyBase followed by that index is not among
        /// the values of the client's group registry map. With base X and values X1 and X3 the loop
        /// stops at 2; with an empty map or no remoting the result is 1.
        /// </summary>
        protected int GetAvailableIndex(string sKeyBase, int uid)
        {
            int sid = 1;
            if (remoting != null)
            {
                Dictionary<int, string> cfgs = remoting.ClientCfg_GetGroupRegMap(uid, Resources.BlueZoneKey);
                if (cfgs.Count > 0)
                {
                    for (sid = 1; cfgs.ContainsValue(sKeyBase + sid.ToString()); sid++)
                    { }
                }
            }
            return sid;
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        /// <summary>
        /// Creates BlueZoneKey\name under client dstId and duplicates the source session's subkeys
        /// into it. Any failed open or create ends the method silently, without a dialog. The
        /// destination root is opened with true, the source root with false.
        /// </summary>
        public void Copy(int srcId, string name, int dstId)
        {
            int src = -1;
            int key = -1;
            int dst = -1;
            int dup = -1;
            if (remoting != null)
            {
                if ((src = remoting.Reg_OpenRoot(srcId, false)) > 0)
                {
                    if ((dst = remoting.Reg_OpenRoot(dstId, true)) > 0)
                    {
                        if ((key = remoting.Reg_OpenKey(src, Resources.BlueZoneKey +
                            "\\" + name, false)) > 0)
                        {
                            if ((dup = remoting.Reg_CreateKey(dst, Resources.BlueZoneKey +
                                "\\" + name)) > 0)
                            {
                                ProgressDialogBox dialog = ProgressDialogBox.Show("Copying BlueZone iSeries Session settings...");
                                remoting.Reg_DuplicateSubKeys(key, dup, true);
                                dialog.Complete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records name as a subkey of the removed-sessions key, then deletes the session key.
        /// Failing to create the removed key does not stop the deletion.
        /// </summary>
        public void Delete(int uid, string name)
        {
            int root = -1;
            int key = -1;
            int trash = -1;
            if (remoting != null)
            {
                if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((key = remoting.Reg_OpenKey(root, Resources.BlueZoneKey +
                        "\\" + name, false)) > 0)
                    {
                        if ((trash = remoting.Reg_CreateKey(root, Resources.BlueZoneRemovedKey)) > 0)
                        {
                            remoting.Reg_CreateKey(trash, name);
                        }
                        ProgressDialogBox dialog = ProgressDialogBox.Show("Deleting BlueZone iSeries Session settings...");
                        remoting.Reg_DeleteKey(key);
                        dialog.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Lists sessions whose key names start with KeyBase and whose Connection subkey has a
        /// non-blank ConnectionName Value. Entries that cannot be opened are skipped, and the list
        /// is empty when the root or BlueZone key cannot be opened.
        /// </summary>
        public virtual List<ClientConnection> EnumerateConnections(int uid)
        {
            int root = -1;
            int cfgs = -1;
            int cfg = -1;
            int conn = -1;
            List<ClientConnection> lst = new List<ClientConnection>();
            if (remoting != null)
            {
                if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((cfgs = remoting.Reg_OpenKey(root, Resources.BlueZoneKey, false)) > 0)
                    {
                        foreach (string name in remoting.Reg_EnumerateSubKeys(cfgs))
                        {
                            if (name.StartsWith(this.KeyBase))
                            {
                                if ((cfg = remoting.Reg_OpenKey(cfgs, name, false)) > 0)
                                {
                                    if ((conn = remoting.Reg_OpenKey(cfg,
                                        Resources.ConnectionSubkey, false)) > 0 &&
                                        !string.IsNullOrWhiteSpace(
                                        remoting.Reg_GetValue(conn, Resources.ConnectionNameValue).Value))
                                        lst.Add(new ClientConnection((this as IMgrConsolePlugin).GetPluginName(), name, uid));
                                }
                            }
                        }
                    }
                }
            }
            return lst;
        }

        public bool Exists(int uid, string name)
        {
            int root = -1;
            int key = -1;
            if (remoting != null)
            {
                if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((key = remoting.Reg_OpenKey(root, Resources.BlueZoneKey, false)) > 0)
                    {
                        // Exact, case-sensitive match against the direct subkeys of the BlueZone
                        // key only.
                        return remoting.Reg_EnumerateSubKeys(key).Contains(name);
                    }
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
            int root = -1;
            int reg = -1;
            if (remoting != null)
            {
                if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((reg = remoting.Reg_OpenKey(root,
                        Resources.ClientRegistrationKey, false)) > 0)
                    {
                        // A client counts as having this plugin when a subkey named after the
                        // plugin exists under its registration key.
                        return remoting.Reg_OpenKey(reg, (this as IMgrConsolePlugin).
                             GetPluginName(), false) > 0;
                    }
                }
            }
            return false;
        }
    }
}
