/*
 * Exposes the network settings to the manager console as a plugin. New and Edit load or create a
 * NetworkConfig for a group and show it in ObderenNetworkForm, while Delete, Copy and Exists pass
 * through to the static methods of NetworkConfig. After an edit that ends with OK and changed
 * values, and after every delete, the remoting client is asked to update the group's config uuid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Manager = Brimelio.Manager;
using Mgr = Brimelio.Manager;
using Plugin = Brimelio.Manager.Plugins.Linux_v9_Plugin;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
    public class ObderenNetworkConfig : Mgr.Console.IMgrConsolePlugin
    {
        public const String PLUGIN_NAME = "ObderenNetwork_v9";
        public const String DESCRIPTION = "Network";

        /// <summary>
        /// Replaced on each Edit call and passed to the form.
        /// </summary>
        protected NetworkConfig networkConfig;

        public String GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public String GetDescription()
        {
            return DESCRIPTION;
        }

        public Image GetIcon(Mgr.Console.MgrConsolePluginIconType type)
        {
            // SMALL and ALT_LARGE get their own images, and any other type falls back to
            // network32.
            if (type == Mgr.Console.MgrConsolePluginIconType.SMALL)
                return Plugin.Properties.Resources.network16;
            else if (type == Mgr.Console.MgrConsolePluginIconType.ALT_LARGE)
                return Plugin.Properties.Resources.network32_alt;

            return Plugin.Properties.Resources.network32;
        }

        public void New(Mgr.Console.IMgrConsole console, Int32 uid)
        {
            Edit(console, uid);
        }

        public void Edit(Mgr.Console.IMgrConsole console, Int32 uid, String name = null)
        {
            // When no network key exists, a new config is shown that holds only the wired default;
            // if the key exists but LoadFromDatabase fails, the form is given null.
            if (Exists(uid))
            {
                networkConfig = NetworkConfig.LoadFromDatabase(uid);
            }
            else
            {
                networkConfig = new NetworkConfig(uid);
            }

            ObderenNetworkForm networkForm = new ObderenNetworkForm(networkConfig);
            // This method writes no settings itself; it only updates the uuid after an OK when the
            // form reports changed values.
            if (DialogResult.OK == networkForm.ShowDialog(console))
            {
                // The uuid bit needs to change
                if (networkForm.ValuesChanged)
                    Manager.Client.RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        public void Delete(Int32 uid, String name = null)
        {
            NetworkConfig.Delete(uid);
            // NetworkConfig.Delete returns nothing, so the uuid is updated even when that delete
            // has logged a failure.
            Manager.Client.RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(Int32 srcId, String name, Int32 dstId)
        {
            // Unlike Delete and Edit, no uuid update follows the copy.
            NetworkConfig.Copy(srcId, dstId);
        }

        public Boolean CanDo(Int32 uid, Mgr.Console.MgrConsolePluginOperation op)
        {
            if (op == Mgr.Console.MgrConsolePluginOperation.DELETE)
            {
                var group = Manager.Client.RemotingClient.Instance.ConfigGroup_Get(uid);
                // Deleting is refused only for groups of the default template type; every other
                // operation, and every other group including an unknown one, is allowed.
                if ((null != group) && group.Type == Mgr.Common.ConfigGroupType.XmlConfig_Default_Template)
                    return false;
            }

            return true;
        }

        public Boolean HasClient(Int32 uid)
        {
            Int32 pluginhandle = -1;
            Manager.Client.RemotingClient dac = Manager.Client.RemotingClient.Instance;

            // True when the root and the manifest key open but the RegistryRoot key gives a handle
            // below zero; a handle of exactly zero makes the result false.
            return			
				0 < (pluginhandle = dac.Reg_OpenRoot(uid, false)) &&
				0 < dac.Reg_OpenKey(pluginhandle, Plugin.Properties.Resources.ConfigManifest, false) &&
				0 > dac.Reg_OpenKey(pluginhandle, Plugin.Properties.Resources.RegistryRoot, false);
        }

        public Boolean Exists(Int32 uid, String name = null)
        {
            // Both branches return NetworkConfig.Exists(uid), so only the network key decides the
            // result, whether or not the group is found.
            if (null != Manager.Client.RemotingClient.Instance.ConfigGroup_Get(uid))
            {
                return NetworkConfig.Exists(uid);
            }

            return NetworkConfig.Exists(uid);
        }

        public String GetPlatformName()
        {
            return Plugin.Properties.Resources.PlatformName;
        }

        public List<Manager.Common.ClientConnection> EnumerateConnections(Int32 uid)
        {
            // Reports one connection, named after the plugin, when network settings exist, and an
            // empty list otherwise.
            if (NetworkConfig.Exists(uid))
                return new List<Manager.Common.ClientConnection>() { new Manager.Common.ClientConnection(PLUGIN_NAME,
                    DESCRIPTION,
                    uid) };

            return new List<Manager.Common.ClientConnection>();
        }
    }
}
