/*
 * Exposes TN5250E printer sessions to the manager console through IMgrConsolePlugin. It mirrors
 * the display plugin but uses its own name, type, description, icons and argument values. New and
 * Edit start properties.exe on a separate thread through StartFltkApp. When that returns, the
 * console's connection list is refreshed. The remaining interface queries are passed to the base
 * class.
 */
using System;
using System.Drawing;
using System.Threading;
using Brimelio.Manager.Console;
using Brimelio.Manager.NxcApi;
using Brimelio.Manager.Plugins.NxcTN5250EPlugin.Properties;

namespace Brimelio.Manager.Plugins.NxcTN5250EPlugin
{
    public class NxcTN5250EPrinterCfg : NxcTN5250ECfg, IMgrConsolePlugin
    {
        #region Constructors
        public NxcTN5250EPrinterCfg()
            : base()
        {
            // Registers the printer name and NXC_TYPE with the base during construction, ahead of
            // other use.
            SetPluginInfo(PLUGIN_NAME, NXC_TYPE);
        }
        #endregion

        #region Data Members
        public const string PLUGIN_NAME = @"NxcTN5250EPrinterCfg";
        public const string NXC_TYPE = @"TN5250PRT";
        public const string DESCRIPTION = @"TN5250E Printer Session";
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

            // Any icon type other than ALT_LARGE falls back to the default printer image.
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                img = Resources.tn5250ePrt_alt;
            }
            else
            {
                img = Resources.tn5250ePrt;
            }

            return (img);
        }
        public void New(IMgrConsole console, int uid)
        {
            // Runs the dialog on its own thread so the console caller is not blocked.
            Thread t = new Thread(show_DoWork);

            t.Start(new NxcParams(console, uid, @"-w1"));
        }
        public void Edit(IMgrConsole console, int uid, string name)
        {
            int id = 0;
            // Edit works only when the name was enumerated and its subkey id parses as an int. For
            // example, id "7" yields "-C1 S7", and otherwise the call has no effect.
            if (_connMap.ContainsKey(name) && int.TryParse(_connMap[name], out id))
            {
                Thread t = new Thread(show_DoWork);

                // Bring up the edit UI
                t.Start(new NxcParams(console, uid, @"-C1 S" + id));
            }
        }
        #endregion

        #region Other Methods
        private void show_DoWork(object obj)
        {
            // The cast relies on New or Edit having passed an NxcParams.
            NxcParams parms = (NxcParams)obj;

            StartFltkApp(Remoting, parms.UserId, @"properties.exe", parms.Args);
            // The refresh runs once StartFltkApp returns, so the console picks up entries added or
            // changed in the dialog.
            parms.Console.RefreshConnectionList();
        }
        #endregion

        #region IMgrConsolePlugin INTERFACE IMPLEMENTATION
        /// <summary>
        /// These explicit interface members delegate to the inherited base implementations.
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
