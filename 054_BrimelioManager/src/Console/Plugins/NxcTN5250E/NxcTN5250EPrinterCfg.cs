/*
 * Acts as the console plugin for printer sessions and mirrors the display plugin with the printer
 * type and icons. New starts properties.exe with -w1 on a worker thread. Edit starts it with -C1
 * and S followed by the connection's numeric subkey, taken from the inherited
 * description-to-subkey map. The worker then has the console refresh its connection list. The
 * explicit interface members forward to the base class.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Drawing;
using System.Threading;

using Brimelio;
using Brimelio.Manager;
using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcTN5250E
{
    public class NxcTN5250EPrinterCfg : NxcTN5250ECfg, IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcTN5250EPrinterCfg";
        public const string NXC_TYPE = "TN5250PRT";
        public const string DESCRIPTION = "TN5250E Printer Session";

        public NxcTN5250EPrinterCfg()
        {
            // Hands the plugin name and the TN5250PRT session type to the base class.
            base.SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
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
            Image img = null;
            // Only the OFFLINE type gets the alternate printer image.
            if (type == MgrConsolePluginIconType.MgrConsolePluginIconType_OFFLINE)
                img = global::NxcTN5250EPlugin.Properties.Resources.tn5250ePrt_alt;
            else
                img = global::NxcTN5250EPlugin.Properties.Resources.tn5250ePrt;

            return img;
        }

        public void New(IMgrConsole console, int uid)
        {
            Thread tr;
            tr = new Thread(new ParameterizedThreadStart(show_DoWork));
            tr.Start(new NxcParams(console, uid, "-w1"));
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            int id = 0;
            // The name must have been mapped by the last enumeration. A non-numeric subkey means
            // no thread is started; subkey 7 gives -C1 S7.
            if (int.TryParse(_connMap[name], out id))
            {
                Thread tr;
                tr = new Thread(new ParameterizedThreadStart(show_DoWork));
                tr.Start(new NxcParams(console, uid, "-C1 S" + id));
            }
        }

        void show_DoWork(object obj)
        {
            NxcParams cmd = (NxcParams)obj;

            // Runs on the worker thread, so the console refresh follows the program call without
            // holding up the caller of New or Edit.
            StartFltkApp(Remoting, cmd.UserId, "properties.exe", cmd.Args);

            cmd.Console.RefreshConnectionList();
        }

        String IMgrConsolePlugin.GetPlatformName()
        {
            return base.GetPlatformName();
        }

        bool IMgrConsolePlugin.HasClient(int id)
        {
            return base.HasClient(id);
        }

        bool IMgrConsolePlugin.CanDo(MgrConsolePluginOperation op)
        {
            return base.CanDo(op);
        }
    }
}
