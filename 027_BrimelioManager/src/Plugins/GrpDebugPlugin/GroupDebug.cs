/*
 * Console plugin that lists one fixed entry per user and, when that entry is edited, opens a group
 * explorer window on the shared remoting client. Creation, deletion and copying do nothing here,
 * and the lookup methods return fixed answers whatever their arguments are.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Client;
using Brimelio.Manager.Plugins.Debug;


namespace Brimelio.Manager.Plugins.GrpDebugPlugin
{
    public class GroupDebug : IMgrConsolePlugin
    {
        /// <summary>
        /// Set once from RemotingClient.Instance in the constructor and handed to every explorer
        /// window this plugin opens.
        /// </summary>
        RemotingClient rem;

        public const string PLUGIN_NAME = "GroupDebug";
        public const string TITLE = "Groups";

        public GroupDebug()
        {
            rem = RemotingClient.Instance;
        }

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return TITLE;
        }

        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                // With only a default case, every icon type gets the same image.
                default:
                    return Properties.Resources.tables_row;
            }

        }

        public void New(Brimelio.Manager.Console.IMgrConsole console, int uid)
        {
        }

        /// <summary>
        /// Builds a new GrpExplorer on each call; uid and name are not used.
        /// </summary>
        public void Edit(Brimelio.Manager.Console.IMgrConsole console, int uid, string name)
        {
            GrpExplorer f = new GrpExplorer(rem);
            f.Show(console);
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            List<ClientConnection> lcc = new List<ClientConnection>();
            // Always exactly one entry, keyed by PLUGIN_NAME, whatever uid is passed.
            lcc.Add(new ClientConnection(PLUGIN_NAME, TITLE, uid));
            return lcc;
        }

        public void Delete(int uid, string name)
        {
        }

        public void Copy(int srcid, string name, int dstid)
        {
        }

        public bool Exists(int uid, string name)
        {
            return true;
        }

        public string GetPlatformName()
        {
            return "Debug";
        }

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Every operation is refused, although Exists and HasClient answer true for any input.
            return false;
        }

        public bool HasClient(int uid)
        {
            return true;
        }


    }
}
