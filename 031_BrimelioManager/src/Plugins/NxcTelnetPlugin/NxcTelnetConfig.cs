/*
 * Exposes a telnet client as a console plugin. The constructor gives the base class the plugin's
 * name and type. New and Edit open the terminal applet with telnet arguments. The explicit
 * interface members pass each call to the inherited method of the same name.
 */
using System.Collections.Generic;
using System.Drawing;

using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Plugins.NxcTelnetPlugin.Properties;


namespace Brimelio.Manager.Plugins.NxcTelnetPlugin
{
    public class NxcTelnetConfig : NxcLinuxConsolePlugin, Console.IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcTelnet";
        public const string NXC_TYPE = "Telnet";
        public const string DESCRIPTION = "Telnet client";


        /// <summary>
        /// The name and type are handed to the base class here, once per instance, before any
        /// interface member is called.
        /// </summary>
        public NxcTelnetConfig()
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


        public Image GetIcon(Console.MgrConsolePluginIconType type)
        {
            Image img = null;

            // Only the ALT_LARGE request gets the alt image; every other icon type falls back to the
            // standard one.
            if (type == Console.MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Resources.telnet32_alt;
            }
            else
            {
                img = Resources.telnet32;
            }

            return img;
        }

        public void New(Console.IMgrConsole console, int uid)
        {
            // Unlike Edit, no "-s" session argument is passed, so the applet starts without a
            // named session.
            ShowTermApplet(console, uid, "-c telnet");
        }


        public void Edit(Console.IMgrConsole console, int uid, string name)
        {
            // The name is quoted, so a name containing spaces reaches the terminal applet as
            // a single argument.
            ShowTermApplet(console, uid, "-c telnet -s \"" + name + "\"");
        }


        /// <summary>
        /// An explicit implementation can't be called by its simple name, so the unqualified call
        /// binds to the inherited method rather than recursing into this one.
        /// </summary>
        string Console.IMgrConsolePlugin.GetPlatformName()
        {
            return GetPlatformName();
        }


        List<ClientConnection> Console.IMgrConsolePlugin.EnumerateConnections(int uid)
        {
            return EnumerateConnections(uid);
        }


        void Console.IMgrConsolePlugin.Delete(int uid, string name)
        {
            Delete(uid, name);
        }


        void Console.IMgrConsolePlugin.Copy(int srcid, string name, int dstid)
        {
            Copy(srcid, name, dstid);
        }


        bool Console.IMgrConsolePlugin.Exists(int uid, string name)
        {
            return Exists(uid, name);
        }


        bool Console.IMgrConsolePlugin.HasClient(int uid)
        {
            return HasClient(uid);
        }


        /// <summary>
        /// The operation is passed through unchanged, so the inherited method decides which
        /// operations are allowed for this user id.
        /// </summary>
        bool Console.IMgrConsolePlugin.CanDo(int uid, Console.MgrConsolePluginOperation op)
        {
            return CanDo(uid, op);
        }
    }
}
