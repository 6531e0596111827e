/*
 * Sets up a console plugin with a fixed name and type, and gives back a description and one of two
 * icons. It opens a terminal applet in browser mode, either plain for a new entry or with a name
 * for an existing one.
 */
using System;

using Brimelio.Manager.NxcApi;
using NxcFirefoxPlugin.Properties;

namespace Brimelio.Manager.Console.Plugins.NxcFirefox
{
    public class NxcFirefoxConfig : NxcLinuxConsolePlugin, IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcFirefox";
        public const string NXC_TYPE    = "Browser";
        
        public NxcFirefoxConfig() : base()
        {
            // Both constants go to the base at construction, so every instance carries the same
            // name and type.
            base.SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return "Web Browser";
        }

        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            System.Drawing.Image image = null;

            // Only the alternate toolbar type selects the alt image; every other icon type falls
            // back to fx32.
            if (type == MgrConsolePluginIconType.ToolbarIconAlternate)
            {
                image = Resources.fx32_alt;
            }
            else
            {
                image = Resources.fx32;
            }

            return image;
        }


        public void New(IMgrConsole console, int uid)
        {
            // A new entry gets only the browser mode switch; Edit adds the name after it.
            base.ShowTermApplet(console, uid, "-c browser");
            
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            // The name is appended quoted after "-s", so a name containing spaces reaches the
            // applet as one argument.
            base.ShowTermApplet(console, uid, "-c browser -s \"" + name + "\"");
        }
    }
}
