/*
 * Exposes the keyboard settings of one configuration uid to the console through the
 * IMgrConsolePlugin calls. New and Edit show ObderenKeyboardForm as a modal dialog. On OK they
 * save its settings and call ClientCfg_UpdateConfigUuid only when the form reports a change.
 * Delete, existence checks and connection listing all rely on whether
 * ObderenKeyboardSettings.OpenRegKey can open the keyboard key for that uid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig
{
    public class ObderenKeyboardConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "ObderenKeyboard_v10";
        public const string DESCRIPTION = "Keyboard";

        #region IMgrConsolePlugin Members

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        /// <summary>
        /// SMALL maps to the 16-pixel image and ALT_LARGE to the alternate 32-pixel image; every
        /// other icon type falls through to the regular 32-pixel image.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            if (type == MgrConsolePluginIconType.SMALL)
            {
                return Properties.Resources.keyboard16;
            }
            else if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                return Properties.Resources.keyboard32_alt;
            }
            return Properties.Resources.keyboard32;
        }

        /// <summary>
        /// The form's constructor already fills Settings with the defaults, so ValuesChanged
        /// compares against those. Pressing OK without changes still saves the defaults, but it
        /// leaves the config uuid untouched.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            ObderenKeyboardForm form = new ObderenKeyboardForm();
            if (DialogResult.OK == form.ShowDialog(console))
            {
                form.Settings.Save(uid);
                if (form.ValuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        /// <summary>
        /// Assigning Settings keeps the loaded values as the original and edits a clone, which is
        /// what lets ValuesChanged decide whether the uuid update is needed.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string name)
        {
            ObderenKeyboardForm form = new ObderenKeyboardForm();
            form.Settings = ObderenKeyboardSettings.Load(uid);

            if (DialogResult.OK == form.ShowDialog(console))
            {
                form.Settings.Save(uid);
                if (form.ValuesChanged)
                {
                    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                }
            }
        }

        /// <summary>
        /// The uuid is updated even when no keyboard key existed to delete.
        /// </summary>
        public void Delete(int uid, string name)
        {
            ObderenKeyboardSettings.Delete(uid);
            RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
        }

        /// <summary>
        /// Unlike Delete, copying does not update the destination's config uuid here.
        /// </summary>
        public void Copy(int srcid, string name, int dstid)
        {
            ObderenKeyboardSettings.Copy(srcid, dstid);
        }

        /// <summary>
        /// Only an EDIT request on a group of type ThinClientsRoot is refused; a missing group or
        /// any other operation returns true.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            if (op == MgrConsolePluginOperation.EDIT)
            {
                ConfigGroup grp = RemotingClient.Instance.ConfigGroup_Get(uid);
                if (grp != null 
                        && grp.Type == ConfigGroupType.ThinClientsRoot)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A positive handle means success for both calls, so this is true only when the root and
        /// the HardwareRegKey subkey both open.
        /// </summary>
        public bool HasClient(int uid)
        {
            int hRoot = -1;
            RemotingClient client = RemotingClient.Instance;
            if ((hRoot = client.Reg_OpenRoot(uid)) > 0)
            {
                return client.Reg_OpenKey(hRoot, Properties.Resources.HardwareRegKey) > 0;
            }

            return false;
        }

        /// <summary>
        /// The name is ignored, and the key is opened without create, so checking never creates it.
        /// </summary>
        public bool Exists(int uid, string name)
        {
            return (ObderenKeyboardSettings.OpenRegKey(uid) > 0);
        }

        public string GetPlatformName()
        {
            return Properties.Resources.PlatformName;
        }

        /// <summary>
        /// Yields one connection describing this plugin when the keyboard key exists, otherwise an
        /// empty list.
        /// </summary>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            if (Exists(uid, ""))
                return new List<ClientConnection>
                {
                    new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid)
                };
            else
                return new List<ClientConnection>();
        }

        #endregion
    }
}
