/*
 * Exposes the ICA client to the management console as a plugin. Construction hands the plugin name
 * and connection type to the Linux console base class. Description and icons feed the console
 * display. New and Edit open the terminal applet with ICA arguments. The explicit interface
 * members pass straight to the inherited base methods.
 */
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcICA
{
    public class NxcICAConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcICA";
        public const string NXC_TYPE = "ICA";

        public NxcICAConfig()
        {
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }


        public string GetPluginName()
        {
            return NxcICAConfig.PLUGIN_NAME;
        }


        public string GetDescription()
        {
            return "ICA client";
        }


        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            System.Drawing.Image img = null;
            // Only LARGE gets the alternate image; every other icon type gets xen_ica32.
            if (type == MgrConsolePluginIconType.LARGE)
            {
                img = NxcICAPlugin.Properties.Resources.xen_ica32_alt;
            }
            else
            {
                img = NxcICAPlugin.Properties.Resources.xen_ica32;
            }

            return img;
        }


        public void New(IMgrConsole console, int uid)
        {
            // Unlike Edit, no -s argument is passed, so the applet opens without naming an
            // existing connection.
            ShowTermApplet(console, uid, "-c ica");
        }


        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The name is appended quoted, so a name containing spaces reaches the applet as
            // one argument.
            ShowTermApplet(console, uid, "-c ica -s \"" + name + "\"");
        }


        string IMgrConsolePlugin.GetPlatformName()
        {
            return base.GetPlatformName();
        }


        System.Collections.ArrayList IMgrConsolePlugin.EnumerateConnections(int uid)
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


        bool IMgrConsolePlugin.Exists(int uid, string name)
        {
            // The interface's Exists maps onto the base method named Exist.
            return base.Exist(uid, name);
        }


        bool IMgrConsolePlugin.HasClient(int uid)
        {
            return base.HasClient(uid);
        }


        bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation operation)
        {
            // The uid is not passed on; the base decides from the operation alone.
            return base.CanDo(operation);
        }
    }
}
