using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.NxcVMwarePlugin.Properties;

namespace Brimelio.Manager.Plugins.NxcVMwarePlugin
{
    /// <summary>
    /// Configuration settings for VMware View client
    /// </summary>
    public class NxcVMwareConfig
        : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcVMware";
        public const string NXC_TYPE = "VMware";
        public const string DESCRIPTION = "VMware View client";


        public NxcVMwareConfig()
        {
            // Nothing to initialize, since this a plugin
        }

        /// <summary>
        /// Return the plugin name.
        /// </summary>
        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        /// <summary>
        /// Return a brief description of the plugin.
        /// </summary>
        public string GetDescription()
        {
            return DESCRIPTION;
        }

        /// <summary>
        /// Return the client OS platform.
        /// </summary>
        public string GetPlatformName()
        {
            return "PKOS";
        }

        /// <summary>
        /// Return the client icon for the specified context.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (type == MgrConsolePluginIconType.SMALL)
                return Resources.vm16;
            else if (type == MgrConsolePluginIconType.ALT_LARGE)
                return Resources.vm32_alt;
            else
                return Resources.vm32;
        }

        /// <summary>
        /// New Connection.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            VMwareConfigForm form = new VMwareConfigForm();
            if (System.Windows.Forms.DialogResult.OK == form.ShowDialog((System.Windows.Forms.IWin32Window)console)
                && form.Valid && form.ValuesChanged)
            {
                form.Settings.Save(uid);
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        /// <summary>
        /// Edit a connection.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string name)
        {
            // Load never returns null, so a missing connection opens the form with defaults.
            VMwareConfigForm form = new VMwareConfigForm(VMwareConnection.Load(uid, name));

            if (System.Windows.Forms.DialogResult.OK == form.ShowDialog((System.Windows.Forms.IWin32Window)console)
                && form.Valid && form.ValuesChanged)
            {
                // Get rid of the existing subkey, if values were changed.
                VMwareConnection.Delete(uid, form.OriginalSettings.SubkeyName);
                form.Settings.Save(uid);
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        /// <summary>
        /// List the connections in the uid store.
        /// </summary>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            return VMwareConnection.EnumerateConnections(uid);
        }

        /// <summary>
        /// Delete a connection.
        /// </summary>
        public void Delete(int uid, string name)
        {
            // The UUID is bumped even when no key was found to delete.
            VMwareConnection.Delete(uid, name);
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        /// <summary>
        /// Copy source connection to destination UID.
        /// </summary>
        public void Copy(int srcid, string name, int dstid)
        {
            // Like New, Edit and Delete, this bumps the destination's config UUID.
            VMwareConnection.Copy(srcid, name, dstid);
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(dstid);
        }

        /// <summary>
        /// Determine if connection exists.
        /// </summary>
        public bool Exists(int uid, string name)
        {
            return VMwareConnection.Exists(uid, name);
        }

        /// <summary>
        /// Determine if client exists.
        /// </summary>
        public bool HasClient(int uid)
        {
            // A client counts as present when its VMware registration key opens without being
            // created.
            return 0 < VMwareConnection.OpenClientKey(uid, false);
        }

        /// <summary>
        /// Returns true for the specified plugin operation.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Can do everything.
            return true;
        }
    }
}
