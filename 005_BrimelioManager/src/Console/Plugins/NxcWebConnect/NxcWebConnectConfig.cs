/*
 * Provides a console plugin for Ericom Web Connect connections, built on NxcLinuxConsolePlugin.
 * New and Edit each start webConnectClient.exe through StartFltkApp on a separate thread, then
 * refresh the console's connection list after that call returns. Listing, deleting, copying,
 * existence, client and capability checks are forwarded unchanged to the base class.
 */
using System;
using System.Collections;
using System.Drawing;
using Brimelio.Manager;
using System.Threading;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcWebConnect
{
  public class NxcWebConnectConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
  {
    public const string PLUGIN_NAME = "NxcWebConnect";
    public const string NXC_TYPE = "EricomWebConnect";

    public NxcWebConnectConfig()
    {
      // Hands the plugin name and type to the base class, which its forwarded operations rely on.
      SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
    }

    public string GetPluginName()
    {
      return PLUGIN_NAME;
    }

    public string GetDescription()
    {
      return "Ericom Web Connect client";
    }

    public Image GetIcon(MgrConsolePluginIconType type)
    {
      Image img = null;

      // Only the Small type gets the alternate image; every other icon type gets the standard one.
      if (MgrConsolePluginIconType.Small == type)
      {
        img = NxcWebConnectPlugin.Properties.Resources.ericom32_alt;
      }
      else
      {
        img = NxcWebConnectPlugin.Properties.Resources.ericom32;
      }

      return img;
    }

    public void New(IMgrConsole console, int uid)
    {
      // A new thread per call lets New return at once while the client runs.
      Thread thread = new Thread(new ParameterizedThreadStart(show_DoWork));
      thread.Start( new NxcParams(console, uid, "-w") );
    }

    public void Edit(IMgrConsole console, int uid, string name)
    {
      Thread thread = new Thread(new ParameterizedThreadStart(show_DoWork));
      // The name is appended unquoted, so "My Conn" yields the arguments "-e My Conn".
      thread.Start(new NxcParams(console, uid, "-e " + name));
    }

    private void show_DoWork(object obj)
    {
      NxcParams param = (NxcParams)obj;
      StartFltkApp(Remoting, param.UserId, "webConnectClient.exe", param.Args);
      // Runs only after StartFltkApp returns on this worker thread.
      param.Console.RefreshConnectionList();
    }

    /// <summary>
    /// These explicit interface members forward to the same-named base methods.
    /// </summary>
    string IMgrConsolePlugin.GetPlatformName()
    {
      return base.GetPlatformName();
    }

    ArrayList IMgrConsolePlugin.EnumerateConnections(int uid)
    {
      return base.EnumerateConnections(uid);
    }

    void IMgrConsolePlugin.Delete(int uid, string name)
    {
      base.Delete(uid, name);
    }

    void IMgrConsolePlugin.Copy(int uid, string name, int targetUid)
    {
      base.Copy(uid, name, targetUid);
    }

    bool IMgrConsolePlugin.Exist(int uid, string name)
    {
      return base.Exist(uid, name);
    }

    bool IMgrConsolePlugin.HasClient(int uid)
    {
      return base.HasClient(uid);
    }

   bool IMgrConsolePlugin.CanDo(MgrConsolePluginOperation operation)
   {
      return base.CanDo(operation);
   }
  }
}
