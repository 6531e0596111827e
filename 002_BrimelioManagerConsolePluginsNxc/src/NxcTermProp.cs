/*
 * Exposes a user's terminal properties as a manager console plugin for Linux clients. Whether a
 * user has these properties is decided by opening a fixed key under that user's registry root
 * through the shared remoting client. Editing hands the user id to a background thread, which
 * calls NxcLinuxConsolePlugin.StartTermProp. New, Delete and Copy do nothing, and CanDo refuses
 * every operation.
 */
namespace Brimelio.Manager.Console.Plugins.NxcTerminalProperties
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Threading;
    using Brimelio.Manager.Common;
    using Brimelio.Manager.Client;
    using Brimelio.Manager.Logger;
    using Brimelio.Manager.NxcApi;

    public class NxcTermProp : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcTermProp";
        public const string TERM_PROP = "Properties";
        /// <summary>
        /// Singleton client taken in the constructor; the registry lookups and the editor thread
        /// both go through it.
        /// </summary>
        private RemotingClient _rem;

        #region Members of IMgrConsolePlugin
        public NxcTermProp()
        {
            _rem = RemotingClient.Instance;
        }

        public string GetPluginName()
        {
            return PLUGIN_NAME;
        }

        public string GetDescription()
        {
            return "Terminal properties";
        }

        private void LogError(string func, string msg)
        {
            ConsoleLog.LogError("[NxcTermProp::" + func + "] " + msg);
        }

        public Image GetIcon(MgrConsolePluginIconType type)
        {
            return NxcTermPropPlugin.Properties.Resources.prop32;
        }

        public void New(IMgrConsole console, int uid)
        {
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            StartFLTKTerm(console, uid);
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            List<ClientConnection> l = new List<ClientConnection>();
            // The name argument is not used, so the list holds either one Properties connection
            // for the user or none.
            if (Exists(uid, ""))
            {
                l.Add(new ClientConnection(PLUGIN_NAME, TERM_PROP, uid));
            }
            return l;
        }

        public void Delete(int uid, string name)
        {
        }

        public void Copy(int srcid, string name, int dstid)
        {
        }

        public bool Exists(int uid, string name)
        {
            // Only a positive handle counts as found, so the -1 returned when the root fails to
            // open gives false.
            return (OpenPropertiesRegKey(uid) > 0);
        }

        public string GetPlatformName()
        {
            return "Linux";
        }

        public bool CanDo(int uid, MgrConsolePluginOperation ope)
        {
            return false;
        }

        public bool HasClient(int uid)
        {
            return Exists(uid, "");
        }
        #endregion

        private int OpenPropertiesRegKey(int uid)
        {
            int hRoot;
            // Starts at -1 so that, when the root handle is not positive, the key is never opened
            // and the caller sees "absent".
            int hKey = -1;

            hRoot = _rem.Reg_OpenRoot(uid);
            if (hRoot > 0)
            {
                hKey = _rem.Reg_OpenKey(hRoot, "sessions.conf\\HKEY_LOCAL_MACHINE\\Software\\CompuMaster", false);
            }
            return hKey;
        }

        private void StartFLTKTerm(IMgrConsole console, int uid)
        {
            // The editor runs on its own thread so Edit returns at once; the thread is started and
            // not joined.
            Thread edit = new Thread(new ParameterizedThreadStart(edit_DoWork));
            edit.Start(new NxcParams(console, uid, ""));
        }

        private void edit_DoWork(object obj)
        {
            // The argument is cast back to the NxcParams built in StartFLTKTerm, and only its
            // UserId is passed on.
            NxcLinuxConsolePlugin.StartTermProp(_rem, ((NxcParams)obj).UserId);
        }
    }
}
