/*
 * Console plugin for a client's smart card service switch, a single enabled flag kept in the
 * client's remote registry through ObderenSmartCardSettings. New simply runs Edit. Edit reads the
 * current flag, shows ObderenSmartCardForm modally over the console and, on OK, writes the form's
 * flag back. The client's config uuid is refreshed when the flag actually changed, and on every
 * delete. HasClient and Exists probe the registry without creating keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;
using BrimelioPlugin = Brimelio.Manager.Console.IMgrConsolePlugin;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SmartCardConfig
{
    public class ObderenSmartCardConfig: BrimelioPlugin
    {
        public const string PLUGIN_NAME = "ObderenSmartCard_v10";
        public const string DESCRIPTION = "Smart Card Service";

        public ObderenSmartCardConfig()
        {
        }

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
            // Any icon type other than SMALL and ALT_LARGE falls back to the standard large card
            // icon.
            if (type == MgrConsolePluginIconType.SMALL)
            {
                return Resources.card16;
            }
            else if(type == MgrConsolePluginIconType.ALT_LARGE)
            {
                return Resources.card32_alt;
            }
            return Resources.card32;
        }

        public void New(IMgrConsole console, int uid)
        {
            // There is no separate creation path. A missing key reads as disabled, so New behaves
            // like editing a disabled entry.
            Edit(console, uid, "");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The value read before the dialog is kept so a change can be detected afterwards.
            bool oldValue = ObderenSmartCardSettings.IsEnabled(uid);
            ObderenSmartCardForm form = new ObderenSmartCardForm();
            form.SmartCardEnabled = oldValue;
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
            {
                // The flag is written on every OK, with the key opened in create mode, even when
                // the value is unchanged.
                ObderenSmartCardSettings.SetEnabled(uid, form.SmartCardEnabled);
                // Example: stored false and the user enables the service, so true is written and
                // the uuid refreshed. An OK with the box unchanged writes the same value but skips
                // the refresh.
                if (oldValue != form.SmartCardEnabled)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public void Delete(int uid, string name)
        {
            ObderenSmartCardSettings.Delete(uid);
            // The config uuid is refreshed on every delete, even when no key existed.
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            // Unlike Delete, copying leaves the destination's config uuid untouched.
            ObderenSmartCardSettings.Copy(srcid, dstid);
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        public bool HasClient(int uid)
        {
            // Checks for the hardware key under the client root, where the security plugin checks
            // the system key. Neither key is created.
            int rootKey = -1;
            // Access Registry.
            RemotingClient remoting = RemotingClient.Instance;
            // Open Root
            if (0 < (rootKey = remoting.Reg_OpenRoot(uid, false)))
            {
                return (0 < remoting.Reg_OpenKey(rootKey, Resources.HardwareRegKey, false));
            }
            return false;
        }

        public bool Exists(int uid, string name)
        {
            return (0 < ObderenSmartCardSettings.OpenRegKey(uid, false));
        }

        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Gives one connection entry when the smart card key exists, otherwise an empty list
            // rather than null.
            if (Exists(uid, ""))
            {
                return new List<ClientConnection>() {
                        new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid)
                        };
            }
            else
            {
                return new List<ClientConnection>();
            }
        }
    }
}
