/*
 * Adapts the time and date settings of one client, identified by uid, to the manager console's
 * plugin interface. New and Edit show ObderenTimeConfigForm modally and, only when the user
 * presses OK, write form.Settings back through ObderenTimeSettings.Save. Delete and Copy pass
 * straight to the static members of ObderenTimeSettings. Existence checks open keys in the
 * client's remote registry through RemotingClient, where a returned handle above zero means the
 * key was opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;

using Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.TimeConfig {

 public class ObderenTimeConfig : IMgrConsolePlugin {

 public const String PLUGIN_NAME = "ObderenTimeDate_v10";
 public const String DESCRIPTION = "Time";

 public ObderenTimeConfig() : base() {
 }

 public String GetPluginName() {
  return PLUGIN_NAME;
 }

 public String GetDescription() {
  return DESCRIPTION;
 }

 /// <summary>
 /// SMALL maps to time16 and ALT_LARGE to time32_alt; every other icon type falls through to
 /// time32.
 /// </summary>
 public Image GetIcon(MgrConsolePluginIconType type) {
   switch (type) {
     case MgrConsolePluginIconType.SMALL:
       return Resources.time16;
     case MgrConsolePluginIconType.ALT_LARGE:
       return Resources.time32_alt;
     default:
       return Resources.time32;
   }
 }

  /// <summary>
  /// If the dialog is cancelled, nothing is written and the config uuid is left alone.
  /// </summary>
  public void New(IMgrConsole console, int uid) {
    ObderenTimeConfigForm form = new ObderenTimeConfigForm();
    if (DialogResult.OK == form.ShowDialog(console)) {
      form.Settings.Save(uid);
      if (form.ValuesChanged) {
          RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
      }
    }
  }

  /// <summary>
  /// Load returns default settings when the client has no stored key, so Edit still opens with
  /// valid values.
  /// </summary>
  public void Edit(IMgrConsole console, int uid, String name) {
    ObderenTimeConfigForm form = new ObderenTimeConfigForm();
    form.Settings = ObderenTimeSettings.Load(uid);

    if (DialogResult.OK == form.ShowDialog(console)) {
      form.Settings.Save(uid);
      if (form.ValuesChanged) {
          RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
      }
    }
  }

  /// <summary>
  /// The config uuid is refreshed here even when no key existed to delete.
  /// </summary>
  public void Delete(int uid, String name) {
    ObderenTimeSettings.Delete(uid);
    RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
  }

  public void Copy(int srcid, String name, int dstid) {
    ObderenTimeSettings.Copy(srcid, dstid);
  }

  /// <summary>
  /// Every operation is allowed for every uid.
  /// </summary>
  public bool CanDo(int uid, MgrConsolePluginOperation op) {
    return true;
  }

  /// <summary>
  /// Opening with create set to false means the check never creates the root or the system key.
  /// </summary>
  public bool HasClient(int uid) {
    int parentKey = -1;
    RemotingClient rclient = RemotingClient.Instance;
    if ((parentKey = rclient.Reg_OpenRoot(uid, false)) > 0) {
      return rclient.Reg_OpenKey(parentKey, global::Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties.Resources.SystemRegKey, false) > 0;
    }
    return false;
  }

  /// <summary>
  /// The name is ignored; the result depends only on whether the clock.cfg key opens.
  /// </summary>
  public bool Exists(int uid, String name) {
    return (ObderenTimeSettings.OpenRegKey(uid) > 0);
  }

  public String GetPlatformName() {
    return global::Brimelio.Manager.Plugins.Linux_v10_Plugin.Properties.Resources.PlatformName;
  }

  /// <summary>
  /// Yields at most one connection, named after the plugin, and only when stored settings exist.
  /// </summary>
  public List<ClientConnection> EnumerateConnections(int uid) {
    if (Exists(uid, "")) {
      return new List<ClientConnection>() { new ClientConnection(ObderenTimeConfig.PLUGIN_NAME, ObderenTimeConfig.DESCRIPTION, uid) };
    }
    return new List<ClientConnection>();
  }

 }

}
