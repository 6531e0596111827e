/*
 * Implements a console plugin for the security settings of the configuration identified by a uid.
 * It supplies the name, description and icons, and opens ObderenSecurityForm so the user can
 * create or edit settings. Storage goes through ObderenSecuritySettings, which loads, saves,
 * deletes, copies and checks for settings. After an accepted dialog with changed values, and after
 * every delete, it calls RemotingClient.Instance.ClientCfg_UpdateConfigUuid for that uid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.SecurityConfig
{
    public class ObderenSecurityConfig : IMgrConsolePlugin
    {
        public ObderenSecurityConfig()
        {
        }

        public string GetPluginName()
        {
            return "ObderenSecurity_v9";
        }

        public string GetDescription()
        {
            return "Security";
        }

        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            // SMALL gives the 16-pixel icon and ALT_LARGE the alternate 32-pixel icon. Any other
            // type, including plain large, falls through to security32.
            bool isSmall = type == MgrConsolePluginIconType.SMALL;
            System.Drawing.Image result;
            if (isSmall)
            {
                result = Resources.security16;
            }
            else
            {
                bool isAlt = type == MgrConsolePluginIconType.ALT_LARGE;
                if (isAlt)
                {
                    result = Resources.security32_alt;
                }
                else
                {
                    result = Resources.security32;
                }
            }
            return result;
        }

        public void New(IMgrConsole console, int uid)
        {
            ObderenSecurityForm obderenSecurityForm = new ObderenSecurityForm();
            // The console is the dialog's owner, and only an OK result leads to saving, so
            // cancelling discards everything entered.
            bool accepted = DialogResult.OK == obderenSecurityForm.ShowDialog((IWin32Window)console);
            if (accepted)
            {
                // Settings are saved on every OK, but the update call below runs only when the
                // form reports changed values.
                obderenSecurityForm.Settings.Save(uid);
                bool valuesChanged = obderenSecurityForm.ValuesChanged;
                if (valuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            ObderenSecurityForm obderenSecurityForm = new ObderenSecurityForm();
            // Unlike New, the stored settings for this uid are put into the form before it is
            // shown, so the dialog starts from the current values.
            obderenSecurityForm.Settings = ObderenSecuritySettings.Load(uid);
            bool accepted = DialogResult.OK == obderenSecurityForm.ShowDialog((IWin32Window)console);
            if (accepted)
            {
                obderenSecurityForm.Settings.Save(uid);
                bool valuesChanged = obderenSecurityForm.ValuesChanged;
                if (valuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public void Delete(int uid, string name)
        {
            ObderenSecuritySettings.Delete(uid);
            // Unlike New and Edit, the update call here runs unconditionally, with no check of
            // whether anything was stored.
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            // Copy makes no update call for either uid.
            ObderenSecuritySettings.Copy(srcid, dstid);
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            bool isCopy = op == MgrConsolePluginOperation.COPY;
            if (isCopy)
            {
                // A null group is treated as copyable; only a group of type ActiveDirectoryBased
                // makes copy unavailable.
                ConfigGroup configGroup = RemotingClient.Instance.ConfigGroup_Get(uid);
                bool isAdSync = configGroup != null && configGroup.Type == ConfigGroupType.ActiveDirectoryBased;
                if (isAdSync)
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasClient(int uid)
        {
            RemotingClient instance = RemotingClient.Instance;
            int minHandle = 0;
            int rootHandle = instance.Reg_OpenRoot(uid, false);
            int handle = rootHandle;
            // This is true only if the root opens with a positive handle, the sessions.conf key
            // opens positively, and the key named by Resources.SystemRegKey returns a negative
            // result. A result of zero from either key open makes it false, and if the root fails
            // the keys are never opened.
            return minHandle < rootHandle && 0 < instance.Reg_OpenKey(handle, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\PrinoTec\\Term", false) && 0 > instance.Reg_OpenKey(handle, Resources.SystemRegKey, false);
        }

        public bool Exists(int uid, string name)
        {
            return ObderenSecuritySettings.Exists(uid);
        }

        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Exists ignores the name, so the empty string has no effect.
            bool exists = this.Exists(uid, "");
            List<ClientConnection> result;
            if (exists)
            {
                // The single connection uses the same literal name and description as the
                // constants below, so changing one means changing all of them.
                result = new List<ClientConnection>
                {
                    new ClientConnection("ObderenSecurity_v9", "Security", uid)
                };
            }
            else
            {
                result = new List<ClientConnection>();
            }
            return result;
        }

        public const string PLUGIN_NAME = "ObderenSecurity_v9";

        public const string DESCRIPTION = "Security";

        private RemotingClient _rem = RemotingClient.Instance;
    }
}
