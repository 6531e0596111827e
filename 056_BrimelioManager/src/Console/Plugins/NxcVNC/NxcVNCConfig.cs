/*
 * Registers a VNC viewer as a console plugin. The constructor hands the plugin name and type to
 * the Linux console base class. New and Edit open a terminal applet running vncviewer, and Edit
 * also passes the saved name. The explicit interface members forward connection listing, deletion,
 * copying, existence and capability checks to the base class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimelio.Manager.NxcApi;
using NxcVNCPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.NxcVNC {
    public class NxcVNCConfig : NxcLinuxConsolePlugin,IMgrConsolePlugin {

        public const string PLUGIN_NAME = "NxcVNC";
        public const string NXC_TYPE="VNCviewer";

        public NxcVNCConfig() {
            // Both constants go to the base class here, before any forwarded operation runs.
            base.SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }

        public string GetPluginName() {
            return PLUGIN_NAME;
        }

        public string GetDescription() {
            return "VNC client";
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image res = null;
            // Any icon type other than DARK falls back to the standard icon.
            if (type == MgrConsolePluginIconType.DARK) {
                res = Resources.vnc32_alt;
            } else {
                res = Resources.vnc32;
            }
            return res;
        }

        public void New(IMgrConsole console,int uid) {
            // No -s argument is passed, so no saved name reaches the viewer.
            ShowTermApplet(console, uid, "-c vncviewer");
        }

        public void Edit(IMgrConsole console, int uid, string name) {
            // The name is appended quoted, so a name containing spaces reaches the applet as
            // one argument.
            ShowTermApplet(console, uid, "-c vncviewer -s \"" + name + "\"");
        }

        // need forwards

        string IMgrConsolePlugin.GetPlatformName()
        {
            // Each explicit member below calls the base method of the same name and returns its
            // result unchanged.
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
