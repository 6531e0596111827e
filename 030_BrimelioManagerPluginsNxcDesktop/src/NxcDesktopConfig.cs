/*
 * Lets a management console create, edit, delete and copy the desktop settings of one config group
 * id. New and Edit read the stored settings for the id into an NxcDesktopProperties object, copy
 * each field into a DesktopForm and show it as a modal dialog. Only when the user clicks OK and
 * the form is valid are the fields copied back, saved, and the remoting client told through
 * ClientCfg_UpdateConfigUuid. Delete also sends that update, but Copy does not. One _desktop
 * object is shared by all calls, and New and Edit reload it before they use it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console;

namespace Brimelio.Manager.Plugins.NxcDesktopPlugin
{
    public class NxcDesktopConfig : IMgrConsolePlugin
    {
        #region members

        /// <summary>
        /// Serves as the plugin name and also as the connection name in EnumerateConnections.
        /// </summary>
        public const string PLUGIN_NAME = "NxcDesktop";
        /// <summary>
        /// Returned as the plugin description and used as the connection label.
        /// </summary>
        public const string DESKTOP_PROPERTIES = "Desktop settings";

        /// <summary>
        /// Reused across calls, so its fields hold whatever the last Load or Save left in them.
        /// </summary>
        private NxcDesktopProperties _desktop;
        private RemotingClient _rem;


        #endregion

        #region ctor

        public NxcDesktopConfig()
        {
            _rem = RemotingClient.Instance;
            _desktop = new NxcDesktopProperties();
        }

        #endregion

        #region IMgrConsolePlugin Members

        public string GetPluginName()
        {
            return NxcDesktopConfig.PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return NxcDesktopConfig.DESKTOP_PROPERTIES;
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image img = null;
            // Only ALT_LARGE gets the alt icon; every other size falls back to desk32.
            if( type == MgrConsolePluginIconType.ALT_LARGE )
                img = Properties.Resources.desk32_alt.ToBitmap();
            else
                img = Properties.Resources.desk32.ToBitmap();
            return img;
        }

        public void New(IMgrConsole console, int uid)
        {
            DesktopForm form = new DesktopForm();
            //preload settings from available sessions if this is the first desktop guid creation
            _desktop.LoadFromSessions(uid);
            //load settings from either those found above or those later written to
            Load(form, uid);
            // The cast requires the console to also be a window, which becomes the dialog's owner.
            // Cancel or an invalid form leaves the stored settings unchanged and sends no update.
            if(DialogResult.OK == form.ShowDialog((IWin32Window)console) && form.Valid)
            {
                Save(form, uid);
                // Runs after Save, so the update is sent only once the new values are stored.
                _rem.ClientCfg_UpdateConfigUuid( uid);
            }
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            DesktopForm form = new DesktopForm();
            _desktop.Load(uid);
            Load(form, uid);
            if (DialogResult.OK == form.ShowDialog((IWin32Window)console) && form.Valid)
            {
                Save(form, uid);
                _rem.ClientCfg_UpdateConfigUuid(uid);
            }
        }

        /// <summary>
        /// Rereads the stored values for uid before copying them into the form. Any field added
        /// here must also be added to Save, or its edits are lost.
        /// </summary>
        private void Load(DesktopForm form, int uid)
        {
            _desktop.Load(uid);
            form.Wallpaper = _desktop.WallPaper;
            form.WpPosition = _desktop.WpPosition;
            form.BgColor = _desktop.BgColor;
            form.Theme = _desktop.Theme;
            form.Mode = _desktop.Mode;
            form.AutoHide = _desktop.AutoHide;
            form.VirtualDesktop = _desktop.VirtualDesktop;
            form.ShowClock = _desktop.ShowClock;
            form.AlwaysOnTop = _desktop.AlwaysOnTop;
            form.TaskbarPosition = _desktop.TaskbarPosition;
            form.ControlPanelIcon = _desktop.ControlPanelIcon;
            form.ConnMgrIcon = _desktop.ConnMgrIcon;
            form.USBDevices = _desktop.USBDevices;
            form.ShowExplorer = _desktop.ShowExplorer;
            form.ShowUserPartition = _desktop.ShowUserPartition;
            form.PermitWrite = _desktop.PermitWrite;
            form.HotKeys = _desktop.HotKeys;
        }
        /// <summary>
        /// Mirror of Load: copies the form back field by field, then the closing Save(uid) writes
        /// everything in one step.
        /// </summary>
        private void Save(DesktopForm form, int uid)
        {
            _desktop.WallPaper = form.Wallpaper;
            _desktop.WpPosition = form.WpPosition;
            _desktop.BgColor = form.BgColor;
            _desktop.Theme = form.Theme;
            _desktop.Mode = form.Mode;
            _desktop.AutoHide = form.AutoHide;
            _desktop.VirtualDesktop = form.VirtualDesktop;
            _desktop.ShowClock = form.ShowClock;
            _desktop.AlwaysOnTop = form.AlwaysOnTop;
            _desktop.TaskbarPosition = form.TaskbarPosition;
            _desktop.ControlPanelIcon = form.ControlPanelIcon;
            _desktop.ConnMgrIcon = form.ConnMgrIcon;
            _desktop.USBDevices = form.USBDevices;
            _desktop.ShowExplorer = form.ShowExplorer;
            _desktop.ShowUserPartition = form.ShowUserPartition;
            _desktop.PermitWrite = form.PermitWrite;
            _desktop.HotKeys = form.HotKeys;
            _desktop.Save(uid);
        }

        /// <summary>
        /// Unlike Copy, Delete sends a config update for the id it changed.
        /// </summary>
        public void Delete(int uid, string name)
        {
            _desktop.Delete(uid);
            _rem.ClientCfg_UpdateConfigUuid(uid);
        }

        public void Copy(int srcid, string name, int dstid)
        {
            _desktop.Copy(srcid, dstid);
        }

        /// <summary>
        /// Allows every operation for every uid.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        /// <summary>
        /// True only for a Windows CE (PPC) group whose remote registry has the sessions.conf machine key; any
        /// failed lookup or non-positive handle gives false.
        /// </summary>
        public bool HasClient(int uid)
        {
            ConfigGroup group = null;
            int hklm = -1;
            if (null != (group = _rem.ConfigGroup_Get(uid)) && group.Platform == ClientPlatform.WinCE)
            {
                // A handle of zero or less counts as failure, so the key lookup is skipped and the
                // method returns false.
                if (0 < (hklm = _rem.Reg_OpenRoot(uid, false)))
                    return 0 < _rem.Reg_OpenKey(hklm, @"sessions.conf\HKEY_LOCAL_MACHINE\Software\CompuMaster\WM", false);
            }
            return false;
        }

        public bool Exists(int uid, string name)
        {
            // The name is ignored. The settings exist only if the desktop registry key for uid
            // opens with a positive handle.
            return 0 < _desktop.OpenDesktopRegKey(uid, false);
        }

        public string GetPlatformName()
        {
            return "PKOS";
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            List<ClientConnection> conns = new List<ClientConnection>();
            // The result is either empty or holds exactly one desktop connection for uid.
            if (Exists(uid, ""))
                conns.Add(new ClientConnection(NxcDesktopConfig.PLUGIN_NAME, NxcDesktopConfig.DESKTOP_PROPERTIES, uid));
            return conns;
        }

        #endregion
    }
}
