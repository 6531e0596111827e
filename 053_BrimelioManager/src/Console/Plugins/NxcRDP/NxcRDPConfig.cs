/*
 * Adds an RDP connection type to the management console. The constructor registers the plugin name
 * and type with the base class. The icon and description methods supply what the console shows,
 * and New and Edit open the terminal applet with rdp arguments. Every other console operation,
 * such as listing, deleting, copying and checking connections, goes straight to the inherited base
 * implementation.
 */
using System;
using System.Collections;
using System.Drawing;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcRDP
{
    public class NxcRDPConfig: NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcRDP";
        public const string NXC_TYPE = "RDP";

        public NxcRDPConfig()
        {
            // Records this plugin's name and the RDP type with the base class when the object is
            // created.
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return "RDP client";
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image icon = null;
            // Only the large icon type gets the alternate image; any other value falls through to
            // the plain image.
            if (type == MgrConsolePluginIconType.MgrConsolePluginIconTypeLarge)
            {
                icon = NxcRdpPlugin.Properties.Resources.rdp32_alt;
            }
            else
            {
                icon = NxcRdpPlugin.Properties.Resources.rdp32;
            }
            return icon;
        }       

        public void New(IMgrConsole console, int uid)
        {
            // Unlike Edit, no -s argument is passed, so no session name reaches the applet.
            ShowTermApplet(console, uid, "-c rdp");
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The name is appended quoted, so a name containing spaces reaches the applet as
            // one argument.
            ShowTermApplet(console, uid, "-c rdp -s \""+name+"\"");
        }

        /// <summary>
        /// These explicit interface members only call the same-named base members and add no
        /// behaviour of their own.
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
        void IMgrConsolePlugin.Copy(int uid, string from, int uid_to)
        {
            base.Copy(uid, from, uid_to);
        }
        bool IMgrConsolePlugin.Exist(int uid, string name)
        {
            return base.Exist(uid, name);
        }
        bool IMgrConsolePlugin.HasClient(int uid)
        {
            return base.HasClient(uid);
        }
        bool IMgrConsolePlugin.CanDo(MgrConsolePluginOperation op)
        {
            return base.CanDo(op);
        }
    }
}
