/*
 * Exposes TN5250E display sessions to the manager console through IMgrConsolePlugin, on top of the
 * shared TN5250E registry handling. New and Edit each start a separate thread that runs
 * properties.exe through StartFltkApp with different arguments. After that call returns, the
 * thread asks the console to refresh its connection list. Platform, client and capability queries
 * are forwarded to the base class.
 */
using System;
using System.Drawing;
using System.Threading;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Plugins.NxcTN5250EPlugin.Properties;

namespace Brimelio.Manager.Plugins.NxcTN5250EPlugin
{
    public class NxcTN5250EDisplayCfg : NxcTN5250ECfg, IMgrConsolePlugin
    {
        #region Constructors
        public NxcTN5250EDisplayCfg()
            : base()
        {
            // Registers this plugin's name and NXC_TYPE with the base before any other member is
            // used.
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }
        #endregion

        #region Data Members
        public const string PLUGIN_NAME = @"NxcTN5250EDisplayCfg";
        public const string NXC_TYPE = @"TN5250DSP";
        public const string DESCRIPTION = @"TN5250E Display Session";
        #endregion

        #region base Methods Overrides
        // IMgrConsolePlugin interface methods implementation
        public string GetPluginName()
        {
            return (PLUGIN_NAME);
        }
        public string GetDescription()
        {
            return (DESCRIPTION);
        }
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            Image img = null;

            // Only ALT_LARGE selects the alternate image; every other icon type gets the default
            // one.
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Resources.tn5250eDsp_alt;
            }
            else
            {
                img = Resources.tn5250eDsp;
            }

            return (img);
        }
        public void New(IMgrConsole console, int uid)
        {
            // The dialog runs off the caller's thread, so New returns right away.
            Thread t = new Thread(show_DoWork);

            t.Start(new NxcParams(console, uid, @"-w0"));
        }
        public void Edit(IMgrConsole console, int uid, string name)
        {
            int id = 0;
            // Edit needs a prior enumeration and a numeric subkey id. For example, "Sales" mapped
            // to "3" produces the arguments "-C0 S3", while a name that is missing or has a
            // non-numeric id does nothing.
            if (_connMap.ContainsKey(name) && int.TryParse(_connMap[name], out id))
            {
                Thread t = new Thread(show_DoWork);

                // Bring up the edit UI
                t.Start(new NxcParams(console, uid, @"-C0 S" + id));
            }
        }
        #endregion

        #region Other Methods
        private void show_DoWork(object obj)
        {
            // Expects the NxcParams built by New or Edit; any other argument makes the cast throw
            // on the worker thread.
            NxcParams parms = (NxcParams)obj;

            StartFltkApp(Remoting, parms.UserId, @"properties.exe", parms.Args);
            // Refreshes after the dialog call finishes, so changes made in it show up in the
            // console list.
            parms.Console.RefreshConnectionList();
        }
        #endregion

        #region IMgrConsolePlugin INTERFACE IMPLEMENTATION
        /// <summary>
        /// These explicit implementations forward to the inherited methods so the interface calls
        /// behave like the base class.
        /// </summary>
        string IMgrConsolePlugin.GetPlatformName()
        {
            return (base.GetPlatformName());
        }
        bool IMgrConsolePlugin.HasClient(int uid)
        {
            return (base.HasClient(uid));
        }
        bool IMgrConsolePlugin.CanDo(int uid, MgrConsolePluginOperation op)
        {
            return (base.CanDo(uid, op));
        }
        #endregion
    }
}
