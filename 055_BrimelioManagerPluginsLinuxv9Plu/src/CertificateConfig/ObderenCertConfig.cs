/*
 * Provides a console plugin that shows one certificate settings entry for each client uid and
 * edits it through a modal dialog. New and Edit both open ObderenCertForm for the uid. The remote
 * configuration is updated only when the dialog is confirmed and its values changed. HasClient
 * checks the remote registry through RemotingClient handles to decide whether the plugin applies
 * to a client. Delete and Copy do nothing, and Exists returns true for every uid and name.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Client;

using Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.CertificateConfig
{
    #region IMgrConsolePlugin implementation
    public class ObderenCertConfig : IMgrConsolePlugin
    {
        /// <summary>
        /// HasClient opens this path relative to the client's registry root, and its value names
        /// must include CERT_MGR.
        /// </summary>
        public const string SYSTEM_REG_KEY = @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\ControlPanel";
        public const string CERT_MGR = "CertMgr";
        
        public const string PLUGIN_NAME = "ObderenCertConfig_v9";
        public const string DESCRIPTION = "Certificates";


        #region IMgrConsolePlugin Member

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetPlatformName()
        {
            return Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.PlatformName;
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                case MgrConsolePluginIconType.SMALL:
                    return Resources.cert16;
                case MgrConsolePluginIconType.ALT_LARGE:
                    return Resources.cert32_alt;
                default:
                    return Resources.cert32;
            }
        }

        /// <summary>
        /// New has no name of its own, so it opens the same dialog as Edit with an empty name.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            Edit(console, uid, "");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The form is built from the uid alone, so the name argument does not affect what is
            // shown.
            ObderenCertForm cForm = new ObderenCertForm(uid);

            // Casting the console to IWin32Window makes it the owner of the modal dialog.
            DialogResult result = cForm.ShowDialog((IWin32Window)console);
            // Cancelling, or pressing OK without changes, skips the remote update.
            if (DialogResult.OK == result && cForm.ValuesChanged)
            {
                RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Each uid always yields exactly one connection, named by the plugin constants.
            return new List<ClientConnection>(new ClientConnection[] 
            { new ClientConnection( ObderenCertConfig.PLUGIN_NAME, ObderenCertConfig.DESCRIPTION, uid) });
        }

        public void Delete(int uid, string name)
        {
        }

        public void Copy(int srcid, string name, int dstid)
        {
        }

        public bool Exists(int uid, string name)
        {
            return true;
        }

        public bool HasClient(int uid)
        {
            // Handles start at -1, and only positive values are treated as opened.
            int rid = -1;
            int kid = -1;
            RemotingClient client = RemotingClient.Instance;
            rid = client.Reg_OpenRoot(uid, false);
            
            if (0 < rid) 
            {
                kid = client.Reg_OpenKey(rid, SYSTEM_REG_KEY, false);
                if (0 < kid &&
                    client.Reg_EnumerateValues(kid).Contains(CERT_MGR))
                {
                    // The result is true only when the Resources.SystemRegKey key fails to open
                    // with a negative handle. A client therefore counts only if CERT_MGR is
                    // present and that other key is absent. A handle of 0 gives false.
                    return 0 > client.Reg_OpenKey(rid, Brimelio.Manager.Plugins.Linux_v9_Plugin.Properties.Resources.SystemRegKey, false);
                } // if
            } // if
            // Reached when the root or the key cannot be opened, or when CERT_MGR is not among the
            // key's values.
            return false;
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Only viewing is offered, so operations other than EDIT report false.
            switch (op)
            {
                case MgrConsolePluginOperation.EDIT:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
    #endregion
}
