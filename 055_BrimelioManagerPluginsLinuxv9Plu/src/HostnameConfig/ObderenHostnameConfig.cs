/*
 * Console plugin that lets a configuration group's computer name be created, edited, deleted and
 * copied, with all storage going through ObderenHostnameSettings. New and Edit share one dialog
 * path. The other operations and checks pass the group uid straight to those settings or to the
 * remoting registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.HostnameConfig
{
    public class ObderenHostnameConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "ObderenHostname_v9";
        public const string DESCRIPTION = "Computer Name";

        RemotingClient _rem = RemotingClient.Instance;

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
            switch (type)
            {
                case MgrConsolePluginIconType.SMALL: return Resources.name16;
                case MgrConsolePluginIconType.ALT_LARGE: return Resources.name32_alt;
                default: return Resources.name32;
            }
        }

        /// <summary>
        /// Creating is editing with no existing name; Load then returns whatever is stored, or an
        /// empty string.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            Edit(console, uid, "");
        }

        /// <summary>
        /// The console must also be an IWin32Window, otherwise the cast throws. The value is saved
        /// only when the dialog closes with OK, so cancelling leaves the stored hostname unchanged.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string name)
        {
            var dlg = new ObderenHostnameForm();
            dlg.Hostname = ObderenHostnameSettings.Load(uid);

            if (DialogResult.OK == dlg.ShowDialog((IWin32Window)console))
            {
                ObderenHostnameSettings.Save(uid, dlg.Hostname);
            }
        }

        public void Delete(int uid, string name)
        {
            ObderenHostnameSettings.Delete(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            ObderenHostnameSettings.Copy(srcid, dstid);
        }

        /// <summary>
        /// Deleting is refused for XmlConfigClient groups, and adding is refused for any other
        /// group type. When the group is not found, or for other operations, the answer is true.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            ConfigGroup group = RemotingClient.Instance.ConfigGroup_Get(uid);
            if (op == MgrConsolePluginOperation.DELETE)
            {
                if (group != null && group.Type == ConfigGroupType.XmlConfigClient) return false;
            }
            if (op == MgrConsolePluginOperation.ADD)
            {
                if (group != null && group.Type != ConfigGroupType.XmlConfigClient) return false;
            }

            return true;
        }

        public bool HasClient(int uid)
        {
            int hRoot = -1;
            int hKey = -1;

            // True only when the root opens, the hostname key opens, and opening the system key
            // returns a negative handle; the chain stops at the first failing step.
            return ((0 < (hRoot = _rem.Reg_OpenRoot(uid, false))) &&
                    (0 < (hKey = _rem.Reg_OpenKey(hRoot, ObderenHostnameSettings.REG_KEY, false))) &&
                    (0 > (hKey = _rem.Reg_OpenKey(hRoot, Resources.SystemRegKey, false))));
        }

        public bool Exists(int uid, string name)
        {
            return ObderenHostnameSettings.Exists(uid);
        }

        public String GetPlatformName()
        {
            return Resources.PlatformName;
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            return (
                (Exists(uid, ""))
                ? new List<ClientConnection> { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) }
                : new List<ClientConnection>()
            );
        }

        #endregion
    }
}
