/*
 * Exposes a VNC client as a console plugin by forwarding most interface calls to its Linux console
 * plugin base and supplying its own name, description and icons. The constructor registers the
 * plugin's name and type with the base first. New and Edit both open the base's terminal applet
 * with a vncviewer command; only Edit passes a name.
 */
using System.Collections.Generic;
using System.Drawing;

using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Plugins.NxcVNCPlugin
{
    public class NxcVNCConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcVNC";
        public const string NXC_TYPE = "VNCviewer";
        public const string DESCRIPTION = "VNC client";

        public NxcVNCConfig() : base()
        {
            // This runs in the constructor, so the name and type are set on the base before any
            // other member of the instance can be called.
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }

        /// <summary>
        /// This and the other explicit interface members can only be reached through an
        /// IMgrConsolePlugin reference, and each one passes its arguments unchanged to the base
        /// implementation.
        /// </summary>
        string IMgrConsolePlugin.GetPlatformName()
        {
            return (base.GetPlatformName());
        }

        public string GetPluginName()
        {
            return (PLUGIN_NAME);
        }

        public string GetDescription()
        {
            return (DESCRIPTION);
        }

        List<ClientConnection>
            IMgrConsolePlugin.EnumerateConnections(int uid)
        {
            return (base.EnumerateConnections(uid));
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image img = null;

            // Every type other than ALT_LARGE gets the plain icon.
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Properties.Resources.vnc32_alt;
            }
            else
            {
                // Enum values added later also fall through to this branch.
                img = Properties.Resources.vnc32;
            }
            return (img);
        }

        public void New(IMgrConsole console, int uid)
        {
            // Unlike Edit, this passes no -s argument, so the applet opens without a named entry.
            base.ShowTermApplet(console, uid, "-c vncviewer");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The name is appended quoted to the applet arguments, so a name containing spaces
            // reaches the applet as one word.
            base.ShowTermApplet(console, uid, "-c vncviewer -s \"" + name + "\"");
        }

        void IMgrConsolePlugin.Delete(int uid, string name)
        {
            base.Delete(uid, name);
        }

        void IMgrConsolePlugin.Copy(int srcid,
                                        string name,
                                        int dstid)
        {
            base.Copy(srcid, name, dstid);
        }

        bool IMgrConsolePlugin.Exists(int uid, string name)
        {
            return (base.Exists(uid, name));
        }

        bool IMgrConsolePlugin.HasClient(int uid)
        {
            return (base.HasClient(uid));
        }

        bool IMgrConsolePlugin.CanDo(
            int uid,
            MgrConsolePluginOperation op
            )
        {
            return (base.CanDo(uid, op));
        }
    }
}
