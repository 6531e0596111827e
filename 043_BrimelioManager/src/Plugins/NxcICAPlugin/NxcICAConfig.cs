/*
 * Plugs the ICA client type into the manager console. The constructor gives the base class the
 * plugin name and type, and icon and description queries return fixed resources and strings. New
 * and Edit open the terminal applet with ICA arguments, and the explicit interface members pass
 * the other console operations to the base class unchanged.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using Brimelio.Manager;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Plugins.NxcICAPlugin
{
    public class NxcICAConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        /// <summary>
        /// The constructor passes this to SetPluginInfo together with NXC_TYPE, and GetPluginName
        /// returns the same value.
        /// </summary>
        public const string PLUGIN_NAME = "NxcICA";
        public const string NXC_TYPE = "ICA";
        public const string DESCRIPTION = "ICA client";

        public NxcICAConfig()
            : base()
        {
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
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
        /// Only ALT_LARGE gets the alternate image; every other icon type falls back to the standard
        /// one.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image img = null;

            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Properties.Resources.xen_ica32_alt;
            }
            else
            {
                img = Properties.Resources.xen_ica32;
            }
            return img;
        }

        public void New(IMgrConsole console, int uid)
        {
            // Passes only the client type, while Edit adds the -s argument with the entry name.
            ShowTermApplet(console, uid, "-c ica");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The name is appended quoted, so an entry name containing spaces reaches the applet
            // as one argument.
            ShowTermApplet(console, uid, "-c ica -s \"" + name + "\"");
        }


        /// <summary>
        /// As explicit interface implementations these are reachable only through
        /// IMgrConsolePlugin, and each calls the base version with the same arguments.
        /// </summary>
        string IMgrConsolePlugin.GetPlatformName() { return base.GetPlatformName(); }
        List<ClientConnection> IMgrConsolePlugin.EnumerateConnections(int uid) { return base.EnumerateConnections(uid); }
        void IMgrConsolePlugin.Delete(int uid, string name) { base.Delete(uid, name); }
        void IMgrConsolePlugin.Copy(int srcid, string name, int dstid) { base.Copy(srcid, name, dstid); }
        bool IMgrConsolePlugin.Exists(int uid, string name) { return base.Exists(uid, name); }
        bool IMgrConsolePlugin.HasClient(int uid) { return base.HasClient(uid); }
        bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation op) { return base.CanDo(uid, op); }

    }

}
