using System;
using System.Threading;
using System.Drawing;

using Brimelio.Manager.Plugins.NxcWebConnectPlugin.Properties;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Plugins.NxcWebConnectPlugin
{
    /// <summary>
    /// Explicit IMgrConsolePlugin members below forward to the shared base, so listing, deleting,
    /// copying and checks behave the same as in other Linux client plugins.
    /// </summary>
    public class NxcWebConnectConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
      {
        public const string PLUGIN_NAME = "NxcWebConnect";
        /// <summary>
        /// Name of the NX client used in connection 
        /// configuration files.
        /// </summary>
        public const string NXC_TYPE = "EricomWebConnect";
        /// <summary>
        /// The plugin's friendly name. May contain spaces and
        /// be as long as you like.
        /// </summary>
        public const string DESCRIPTION = "Ericom Web Connect client";

        /// <summary>
        /// A plugin must set its plugin name and client type in
        /// the contructor, otherwise other components will access
        /// empty values.
        /// </summary>
        public NxcWebConnectConfig()
        {
            // Must run before any other member is used; the base otherwise holds empty plugin name
            // and client type.
            base.SetPluginInfo(NxcWebConnectConfig.PLUGIN_NAME, NxcWebConnectConfig.NXC_TYPE);
        }

        /// <summary>
        /// Returns plugin name.
        /// </summary>
        public string GetPluginName()
        {
            return NxcWebConnectConfig.PLUGIN_NAME;
        }

        /// <summary>
        /// Returns plugin description.
        /// </summary>
        public string GetDescription()
        {
            return NxcWebConnectConfig.DESCRIPTION;
        }

        /// <summary>
        /// ALT_LARGE gets the alternate icon; every other icon type falls back to the default one.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image icon = null;
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                icon = Brimelio.Manager.Plugins.NxcWebConnectPlugin.Properties.Resources.ericom32_alt;
            }
            else
            {
                icon = Brimelio.Manager.Plugins.NxcWebConnectPlugin.Properties.Resources.ericom32;
            }
            return icon;
        }

        /// <summary>
        /// Processes a request to create a new connection.
        /// </summary>
        /// <param name="console">Console instance requesting the 
        /// operation.</param>
        /// <param name="uid">User associated with the connection.</param>
        public void New(IMgrConsole console, Int32 uid)
        {
            // The setup tool runs on its own thread so the console stays responsive; StartFltkApp
            // is expected to block until the window closes, so the refresh in show_DoWork runs
            // afterwards. "-w" asks for a new connection.
            Thread showWindow = new Thread(show_DoWork);
            showWindow.Start(new NxcParams(console, uid, "-w"));
        }

        /// <summary>
        /// Processes a request to edit an existing configuration.
        /// </summary>
        public void Edit(IMgrConsole console, Int32 uid, String name)
        {
            Thread showWindow = new Thread(show_DoWork);
            // The name is appended after a space without quoting, so a name containing spaces
            // reaches the tool as several arguments.
            showWindow.Start(new NxcParams(console, uid, "-e " + name));
        }

        /// <summary>
        /// Runs on a worker thread, so RefreshConnectionList is called off the thread that started
        /// New or Edit; the console's form refreshes on its own thread.
        /// </summary>
        void show_DoWork(System.Object obj)
        {
            // The cast only succeeds because New and Edit always start this thread with an
            // NxcParams.
            NxcParams nxcParams = (NxcParams)obj;
            NxcLinuxConsolePlugin.StartFltkApp(base.Remoting, nxcParams.UserId, "webConnectClient.exe", nxcParams.Args);
            // After window is closed, (edit command) 
            // we refresh connections.
            nxcParams.Console.RefreshConnectionList();
        }
        
        string IMgrConsolePlugin.GetPlatformName()
        {
            return base.GetPlatformName();
        }

        System.Collections.Generic.List<Common.ClientConnection> IMgrConsolePlugin.EnumerateConnections(Int32 uid)
        {
            return base.EnumerateConnections(uid);
        }

        void IMgrConsolePlugin.Delete(Int32 uid, String name)
        {
            base.Delete(uid, name);
        }

        void IMgrConsolePlugin.Copy(Int32 srcid, String name, Int32 dstid)
        {
            base.Copy(srcid, name, dstid);
        }
        bool IMgrConsolePlugin.Exists(Int32 uid, String name)
        {
            return base.Exists(uid, name);
        }

        bool IMgrConsolePlugin.HasClient(Int32 uid)
        {
            return base.HasClient(uid);
        }

        bool IMgrConsolePlugin.CanDo(Int32 uid, MgrConsolePluginOperation op)
        {
            return base.CanDo(uid, op);
        }
    }
}
