/*
 * Exposes the VNC shadowing options as a console plugin. The console calls New, Edit, Delete and
 * Copy with a configuration uid. This class passes those calls to ObderenVncShadowingForm for
 * editing and to ObderenVncShadowingSettings for registry storage. After a saved New or Edit that
 * changed values, and after every Delete, it asks RemotingClient to refresh the configuration uuid
 * for that uid. Existence and connection queries work by checking whether the registry key can be
 * opened.
 */
using System.Collections.Generic;
using Brimelio.Manager.Console;
using System.Windows.Forms;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.VncShadowingConfig
{
  public class ObderenVncShadowingConfig : IMgrConsolePlugin {
    public const string PLUGIN_NAME = "ObderenVncShadowing_v10";
    public const string DESCRIPTION = "VNC Shadowing";

    public ObderenVncShadowingConfig() {
      ;
    }

    #region IMgrConsolePlugin Members

    public string GetPluginName() {
      return PLUGIN_NAME;
    }

    public string GetDescription() {
      return DESCRIPTION;
    }

    /// <summary>
    /// SMALL gives the 16-pixel image and ALT_LARGE the alternate 32-pixel image; any other icon
    /// type falls through to the standard 32-pixel image.
    /// </summary>
    public System.Drawing.Image GetIcon(MgrConsolePluginIconType type) {
      if (type == MgrConsolePluginIconType.SMALL) {
        return Properties.Resources.vnc_16;
      }

      if (type == MgrConsolePluginIconType.ALT_LARGE) {
        return Properties.Resources.vnc_32_alt;
      }

      return Properties.Resources.vnc_32;
    }

    #endregion

    #region IMgrConsolePluginCommands implementation

    /// <summary>
    /// Shows the form without loading stored values. Settings are saved only on OK, and the uuid
    /// refresh runs only when the form reports changed values.
    /// </summary>
    public void New(IMgrConsole console, int uid) {
      ObderenVncShadowingForm f = new ObderenVncShadowingForm();
      if (DialogResult.OK == f.ShowDialog(console)) {
        f.Settings.Save(uid);
        if( f.ValuesChanged )
          RemotingClient.Instance.ClientCfg_UpdateConfigUuid( uid );
      }
    }

    /// <summary>
    /// Same flow as New, except the form is first given the values stored for this uid.
    /// </summary>
    public void Edit(IMgrConsole console, int uid, string name) {
      ObderenVncShadowingForm f = new ObderenVncShadowingForm();
      f.Settings = ObderenVncShadowingSettings.Load(uid);
      if (DialogResult.OK == f.ShowDialog(console)) {
        f.Settings.Save(uid);
        if ( f.ValuesChanged)
          RemotingClient.Instance.ClientCfg_UpdateConfigUuid( uid );
      }
    }

    /// <summary>
    /// Refreshes the uuid even when no key existed to delete.
    /// </summary>
    public void Delete(int uid, string name) {
      ObderenVncShadowingSettings.Delete( uid );
      RemotingClient.Instance.ClientCfg_UpdateConfigUuid( uid );
    }

    public void Copy(int srcid, string name, int dstid) {
      ObderenVncShadowingSettings.Copy(srcid, dstid);
    }

    /// <summary>
    /// Every operation is allowed for every uid.
    /// </summary>
    public bool CanDo(int uid, MgrConsolePluginOperation op) {
      return true;
    }
    #endregion
    #region IMgrConsolePluginCommands2 implementation

    public bool HasClient(int uid) {
      // The nested key is opened only when the root handle is positive, and the open never creates
      // keys, so this check leaves the registry unchanged.
      int regroot = -1;
      RemotingClient client = RemotingClient.Instance;

      if (0 < (regroot = client.Reg_OpenRoot(uid, false)))
        return 0 < client.Reg_OpenKey(regroot, Properties.Resources.SystemRegKey, create: false);
      else
        return false;


    }

    /// <summary>
    /// True only when the vnc.cfg key opens without being created; the name argument is ignored.
    /// </summary>
    public bool Exists(int uid, string name) {
      return 0 < ObderenVncShadowingSettings.OpenRegKey(uid);
    }

    public string GetPlatformName() {
      return Properties.Resources.PlatformName;
    }
    #endregion
    #region IMgrConsolePluginCommands3 Members

    /// <summary>
    /// Yields a single connection when the key exists, otherwise an empty list, never null.
    /// </summary>
    public List<ClientConnection> EnumerateConnections(int uid) {
      if (this.Exists(uid, "")) {
        return new List<ClientConnection>() { new ClientConnection(PLUGIN_NAME, DESCRIPTION, uid) };
      }
      else {
        return new List<ClientConnection>();
      }
    }
    #endregion
  }
}
