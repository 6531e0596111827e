/*
 * Plugs a Linux time settings editor into the manager console. New and Edit fill a shared
 * NxcTimeProperties object for a group id and copy it into a modal TimeConfig dialog, then write
 * the edited values back and save only when the dialog reports Valid. Delete, Copy and Exists pass
 * the group id straight to that same object. HasClient asks the remoting client for the group's
 * platform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Brimelio.Manager.Common;
using Brimelio.Manager.Client;


using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Console.Plugins.NxcTimePlugin
{
    public class NxcTimeConfig : IMgrConsolePlugin
    {
        public const string PLUGIN_NAME = "NxcTime";
        public const string DISPLAY_PROPERTIES = "Time settings";
        
        /// <summary>
        /// One properties object is reused by every call on this plugin instance, so New and Edit
        /// each reload it before the form is filled.
        /// </summary>
        NxcTimeProperties m_time;
        RemotingClient m_rem;

        public NxcTimeConfig()
        {
            m_rem = RemotingClient.Instance;
            m_time = new NxcTimeProperties();
        }

        public string GetPluginName() { return PLUGIN_NAME; }
        public string GetDescription() { return DISPLAY_PROPERTIES; }
        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            System.Drawing.Image icon = null;
            if (type == MgrConsolePluginIconType.ALT_LARGE)
            {
                icon = global::NxcTimePlugin.Properties.Resources.tm_32_alt;
            }
            else
            {
                icon = global::NxcTimePlugin.Properties.Resources.tm_32;
            }

            return icon;
        }
        public void New(IMgrConsole console, int uid)
        {
            global::NxcTimePlugin.TimeConfig form = new global::NxcTimePlugin.TimeConfig();
            // A new entry starts from LoadFromSessions, while Edit reads with Load; in both cases
            // the object is loaded before Load copies it into the form.
            m_time.LoadFromSessions(uid);
            Load(form, uid);
            // ShowDialog blocks until the form closes. Valid is true only after Ok, so closing the
            // dialog any other way discards the edits.
            form.ShowDialog();
            if (form.Valid)
                Save(form, uid);
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            global::NxcTimePlugin.TimeConfig form = new global::NxcTimePlugin.TimeConfig();
            m_time.Load(uid);
            Load(form, uid);

            form.ShowDialog();
            if (form.Valid)
                Save(form, uid);
        }

        private void Load(global::NxcTimePlugin.TimeConfig form, int uid)
        {
            form.NTP = m_time.EnableNTP;
            form.TimeServer = m_time.TimeServer;
            form.TimeRefresh = m_time.TimeRefresh;
            form.TimeZone = m_time.TimeZone;
        }

        private void Save(global::NxcTimePlugin.TimeConfig form, int uid)
        {
                m_time.EnableNTP = form.NTP;
                m_time.TimeServer = form.TimeServer;
                m_time.TimeRefresh = form.TimeRefresh;
                m_time.TimeZone = form.TimeZone;
                
                m_time.Save(uid);
        }

        public void Delete(int uid, string name)
        { m_time.Delete(uid); }
        public void Copy(int srcid, string name, int dstid)
        { m_time.Copy(srcid, dstid); }
        public bool CanDo(int uid, MgrConsolePluginOperation ope)
        { return true; }

        public bool HasClient(int uid)
        {
            // An id with no group, or a group on any platform other than Linux, yields false.
            UserGroup g = m_rem.UserGroup_Get(uid);
            if (g != null)
            {
                if (g.Platform == ThinClientPlatform.LINUX)
                    return true;
            }

            return false;
        }

        public bool Exists(int uid, string name)
        {            
            // Any result above zero counts as existing; zero or a negative result means nothing is
            // found for this id.
            return (m_time.OpenNetworkRegKey(uid, false) > 0);
        }

        public string GetPlatformName()
        { return "Linux"; }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            List<ClientConnection> cons = new List<ClientConnection>();
            // Yields either an empty list or a single connection named after the plugin.
            if (Exists(uid, ""))
            { cons.Add(new ClientConnection(PLUGIN_NAME, DISPLAY_PROPERTIES, uid)); }
            return cons;
        }
    }
}
