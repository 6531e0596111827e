/*
 * Console plugin that lets an operator view and edit a client's security settings, which are kept
 * in that client's remote registry and identified by uid. New and Edit both show
 * ObderenSecurityForm modally over the console. On OK they save the form's Settings through
 * ObderenSecuritySettings, and the client's config uuid is refreshed only when the form reports
 * changed values. Delete and Copy pass straight through to the settings class. Exists and
 * HasClient probe the registry by opening keys without creating them.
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

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.SecurityConfig
{
    public class ObderenSecurityConfig: BrimelioPlugin
    {
        public const string PLUGIN_NAME = "ObderenSecurity_v10";
        public const string DESCRIPTION = "Security";

        public ObderenSecurityConfig()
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

        /// <summary>
        /// Any icon type other than SMALL and ALT_LARGE falls back to the standard large security
        /// icon.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (type == MgrConsolePluginIconType.SMALL)
            {
                return Resources.security16;
            }
            else if(type == MgrConsolePluginIconType.ALT_LARGE)
            {
                return Resources.security32_alt;
            }
            return Resources.security32;
        }

        public void New(IMgrConsole console, int uid)
        {
            // Nothing is loaded from the registry first, so on OK the form's Settings are saved as
            // they stand, with the key opened in create mode.
            ObderenSecurityForm form = new ObderenSecurityForm();
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
            {
                form.Settings.Save(uid);
                // An OK with nothing changed still saves but leaves the config uuid alone.
                if (form.ValuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            ObderenSecurityForm form = new ObderenSecurityForm();
            // Loading before ShowDialog gives the form the stored values. If the key is absent,
            // Load returns defaults: not protected and both passwords empty.
            form.Settings = ObderenSecuritySettings.Load(uid);
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
            {
                form.Settings.Save(uid);
                if (form.ValuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        public void Delete(int uid, string name)
        {
            ObderenSecuritySettings.Delete(uid);
            // The config uuid is refreshed on every delete, even when the key did not exist and
            // nothing was removed.
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            // Unlike Delete, copying leaves the destination's config uuid untouched.
            ObderenSecuritySettings.Copy(srcid, dstid);
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        public bool HasClient(int uid)
        {
            // Registry handles count as valid only when greater than zero. This checks for the
            // system key under the client's root without creating either one.
            int rootKey = -1;
            // Access Registry.
            RemotingClient remoting = RemotingClient.Instance;
            // Open Root
            if (0 < (rootKey = remoting.Reg_OpenRoot(uid, false)))
            {
                return (0 < remoting.Reg_OpenKey(rootKey, Resources.SystemRegKey, false));
            }
            return false;
        }

        public bool Exists(int uid, string name)
        {
            return (0 < ObderenSecuritySettings.OpenRegKey(uid, false));
        }

        public string GetPlatformName()
        {
            return Resources.PlatformName;
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Gives one connection entry when the security key exists, otherwise an empty list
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
