/*
 * Console plugin for the desktop settings of the config group given by uid. New and Edit open
 * ObderenDesktopForm on settings loaded from the remote registry and save them when the user
 * presses OK. Storage and existence checks are delegated to ObderenDesktopSettings. Edit and
 * Delete then tell the server, through RemotingClient, that the group's configuration changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public class ObderenDesktopConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "ObderenDesktop_v9";
        public const string DESCRIPTION = "Desktop";

        private RemotingClient rem = RemotingClient.Instance;

        public ObderenDesktopConfig() { }

        #region IMgrConsolePlugin Members
        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (type == MgrConsolePluginIconType.SMALL)
                return Resources.desk16;
            else if (type == MgrConsolePluginIconType.ALT_LARGE)
                return Resources.desk32_alt;
            else
                return Resources.desk32;
        }

        public void New(IMgrConsole console, Int32 uid)
        {
            // New is Edit with an empty name, and Edit never reads the name.
            this.Edit(console, uid, "");
        }

        public void Edit(IMgrConsole console, Int32 uid, string name)
        {
            ObderenDesktopForm dlg = new ObderenDesktopForm(ObderenDesktopSettings.Load(uid));

            if (DialogResult.OK == dlg.ShowDialog((IWin32Window)console))
            {
                // Save runs on every OK, even when nothing changed. Only the config uuid update
                // depends on ValuesChanged.
                dlg.Settings.Save(uid);
                if (dlg.ValuesChanged)
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        public void Delete(Int32 uid, string name)
        {
            ObderenDesktopSettings.Delete(uid);
            // Delete updates the config uuid unconditionally, whether or not any value existed.
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            // No config uuid update follows for dstid here, unlike the OK path in Edit.
            ObderenDesktopSettings.Copy(srcid, dstid);
        }

        /// <summary>
        /// Template groups cannot be deleted; every other operation is always allowed.
        /// </summary>
        public bool CanDo(Int32 uid, MgrConsolePluginOperation op)
        {
            if (op == MgrConsolePluginOperation.DELETE)
            {
                // A group that cannot be fetched (null) is treated as deletable.
                ConfigGroup grp = RemotingClient.Instance.ConfigGroup_Get(uid);

                if (grp != null && grp.Type == ConfigGroupType.Template)
                    return false;
            }
            return true;
        }

        public bool HasClient(Int32 uid)
        {
            int regroot = -1;

            // Returns true only when the root opens (positive handle), the desktop key opens
            // (positive) and the hardware key does not open (negative). A result of 0 from the
            // last call therefore gives false.
            if (0 < (regroot = rem.Reg_OpenRoot(uid)))
                if (0 < rem.Reg_OpenKey(regroot, ObderenDesktopSettings.REG_KEY))
                    if (0 > rem.Reg_OpenKey(regroot, Resources.HardwareRegKey))
                        return true;
            return false;
        }

        public bool Exists(Int32 uid, string name)
        {
            return ObderenDesktopSettings.Exists(uid);
        }

        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }

        public List<ClientConnection> EnumerateConnections(Int32 uid)
        {
            // The name is ignored, so each uid yields at most one connection, named after the
            // plugin.
            if (Exists(uid, ""))
                return new List<ClientConnection> { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
            else
                return new List<ClientConnection>();
        }
        #endregion
    }
}
