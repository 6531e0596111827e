/*
 * Adds a Secure Agent settings page to the manager console for one configuration uid. The settings
 * live in a database-backed registry tree under CloudAgentSettings.REGKEY_PATH. New and Edit both
 * open CloudAgentForm. Delete and a confirmed, changed Edit then call ClientCfg_UpdateConfigUuid
 * on the remoting client, while Copy duplicates the key without that call. Exists decides whether
 * EnumerateConnections reports the uid's settings, and it counts them as present only when the key
 * holds values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.CloudAgent
{
    public class CloudAgentConfig : IMgrConsolePlugin
    {
        public const string SYSTEM_REG_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\telveNia";
        public const string PLUGIN_NAME  = "CloudAgentConfig_v10";
        public const string DESCRIPTION  = "Secure Agent";

        #region Interface Impletentation

        public CloudAgentConfig()
        {
        }

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetPlatformName()
        {
            return Linux_v10_Plugin.Properties.Resources.PlatformName;
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            // SMALL and ALT_LARGE have their own images, and every other icon type falls through
            // to the 32-pixel cloud image.
            if (type == MgrConsolePluginIconType.SMALL)
                return Linux_v10_Plugin.Properties.Resources.cloud16;
            if (type == MgrConsolePluginIconType.ALT_LARGE)
                return Linux_v10_Plugin.Properties.Resources.cloud32_alt;

            return Linux_v10_Plugin.Properties.Resources.cloud32;
        }

        public void New(IMgrConsole console, int uid)
        {
            // The form is keyed only by uid, so creating settings is just editing with an empty
            // name.
            Edit(console, uid, string.Empty);
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            CloudAgentForm edit = new CloudAgentForm(uid);
            // The client is notified only when the dialog returns OK and the form reports
            // ValuesChanged, so cancelling or confirming without edits sends nothing.
            if (DialogResult.OK == edit.ShowDialog((IWin32Window)console) && edit.ValuesChanged)
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // A uid yields at most one connection, named PLUGIN_NAME, and only when its key has
            // stored values.
            if (Exists(uid, null))
                return new List<ClientConnection>() { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
            else
                return new List<ClientConnection>();
        }

        public void Delete(int uid, string name)
        {
            DBRegHelper.DeleteRegKey(uid, CloudAgentSettings.REGKEY_PATH);
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            DBRegHelper.DuplicateRegKey(srcid, CloudAgentSettings.REGKEY_PATH, dstid);
        }

        public bool Exists(int uid, string name = null)
        {
            // The name argument is ignored, because each uid has a single settings key.
            return DBRegHelper.HasValues(uid, CloudAgentSettings.REGKEY_PATH);
        }

        public bool HasClient(int uid)
        {
            // Both keys are opened with the create flag false, and a uid counts as a client only
            // when both return a positive handle.
            return DBRegHelper.OpenRegKey(uid, Properties.Resources.SystemRegKey, false) > 0 &&
                   DBRegHelper.OpenRegKey(uid, SYSTEM_REG_KEY, false) > 0;
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Every operation is allowed for every uid.
            return true;
        }

        #endregion
    }

}
