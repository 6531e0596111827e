using System.Collections.Generic;
using System.Xml.Serialization;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;
using System.Windows.Forms;
using System.Drawing;

using Brimelio.Manager.Console;

namespace Brimelio.Manager.Plugins.GRDPlugin
{
    /// <summary>
    /// Console plugin exposing one debug entry per user; the only action is opening a registry
    /// browser, and every other operation is either empty or refused.
    /// </summary>
    public class GRDebug : IMgrConsolePlugin
    {
        private RemotingClient rem;

        public GRDebug()
        {
            rem = RemotingClient.Instance;
        }
        
        public const string PLUGIN_NAME = "GlobalRegDebug";
        public const string TITLE = "RegistryRoot";
        
        public string GetPluginName() { return PLUGIN_NAME; }
        public string GetDescription() { return TITLE; }
        public Image GetIcon(MgrConsolePluginIconType type) { return Properties.Resources.table2_selection_row; }
        public void New(IMgrConsole console, int uid){}
        public void Edit(IMgrConsole console, int uid, string name)
        {
            // Each edit opens a separate non-modal window sharing the one remoting client.
            Console.Debug.RegExplorer r = new Console.Debug.RegExplorer(rem);
            r.Show((IWin32Window)console);
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // Always exactly one connection, keyed by the plugin name and titled with TITLE,
            // regardless of what the user holds.
            return new List<ClientConnection>() { new ClientConnection(PLUGIN_NAME, TITLE, uid) };
        }
        public void Delete(int uid, string name) { }
        public void Copy(int srcid, string name, int dstid) { }
        public bool Exists(int uid, string name) { return true; }
        public string GetPlatformName() { return "Debug"; }
        /// <summary>
        /// Returns false for every operation, so the console should offer none.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op) { return false; }
        public bool HasClient(int uid) { return true; }
    }
}
