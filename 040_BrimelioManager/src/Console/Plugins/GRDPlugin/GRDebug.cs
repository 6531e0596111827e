using System;
using System.Collections;
using System.Drawing;

using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using Brimelio.Manager.Console.Debug;

namespace Brimelio.Manager.Console.Plugins.GRDPlugin
{
  /// <summary>
  /// Console plugin for one debugging entry with fixed name, description and icon; every request
  /// for a uid reports one connection and an existing client.
  /// </summary>
  public class GRDebug : IMgrConsolePlugin
  {
    public const string PLUGIN_NAME = "GlobalRegDebug";
    public const string TITLE = "RegistryRoot";

    private RemotingClient _rem;
        
    public GRDebug()
    {
      _rem = RemotingClient.GetInstance();
    }

    public String GetPluginName()
    {
      return PLUGIN_NAME;
    }

    public String GetDescription()
    {
      return TITLE;
    }

    public Image GetIcon(MgrConsolePluginIconType type)
    {
      // The same icon is returned whatever size or kind is asked for.
      return global::GRDPlugin.Properties.Resources.randall_32;
    }

    public void New(IMgrConsole console, int uid)
    {
      // Do nothing.
    }

    public void Edit(IMgrConsole console, int uid, String name)
    {
      // Each Edit opens a new non-modal explorer window sharing the one remote client, so repeated
      // edits open several windows.
      RegExplorer moni = new RegExplorer(_rem);
      moni.Show();
    }

    public ArrayList EnumerateConnections(int uid)
    {
      ArrayList arr = new ArrayList();
      arr.Add(new ClientConnection(PLUGIN_NAME, TITLE, uid));
      return arr;
    }

    public void Delete(int uid, String name)
    {
      // Do nothing
    }

    public void Copy(int srcid, String name, int dstid)
    {
      // Do nothing
    }

    public bool Exist(int uid, String name)
    {
      return true;
    }

    public String GetPlatformName()
    {
      return "Debug";
    }

    public bool CanDo(MgrConsolePluginOperation ope)
    {
      // No operation is offered, whatever is asked.
      return false;
    }

    public bool HasClient(int uid)
    {
      return true;
    }
  }
}
