/*
 * Console-side plugin for creating, editing, listing, deleting and copying RDP connection settings
 * that are kept in a per-id registry tree, reached through the shared RemotingClient instance.
 * Every operation first opens the root for the given id, then the connections key under it, and
 * goes on only while each returned handle is positive; otherwise it does nothing or returns an
 * empty list, false or null. New and Edit show RdpCfgForm modally over the console, and save only
 * when the dialog returns OK, with a progress box around the slow load or save. The web-console
 * members expose the same name, platform and description, and hand out settings objects that a
 * caller later passes back to SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.RdpCfgPlugin.Console;
using Brimelio.Manager.Plugins.RdpCfgPlugin.Properties;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.RdpCfgPlugin
{
    [Serializable]
    public class RdpConfig : IMgrWebConsolePlugin, IMgrConsolePlugin
    {
        public const string NAME = "RdpConfig";
        public const string DESCRIPTION = "Microsoft RDP Connection";

        /// <summary>
        /// Holds the settings from the most recent New or Edit call; each call replaces it.
        /// </summary>
        private RdpSettings settings;
        /// <summary>
        /// Taken from the singleton when the plugin is constructed; every registry method checks it
        /// for null before use.
        /// </summary>
        private RemotingClient remoting = RemotingClient.Instance;

        public RdpConfig()
        {
        }

        public string GetPluginName()
        {
            return NAME;
        }

        public string GetPlatformName()
        {
            return "Windows";
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        /// <summary>
        /// Returns a fresh bitmap for the three known icon sizes, and null for any other enum
        /// value.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                case MgrConsolePluginIconType.LARGE:
                    return Resources.connection32.ToBitmap();
                case MgrConsolePluginIconType.ALT_LARGE:
                    return Resources.connection32_alt.ToBitmap();
                case MgrConsolePluginIconType.SMALL:
                    return Resources.connection16.ToBitmap();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens the root with true, as GetNewSettings and the copy destination do, unlike the
        /// read-only lookups that pass false. The new settings are bound to that root handle and
        /// written only if the user confirms the form.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            int idKey = -1;
            RdpCfgForm form = null;

            if (remoting != null)
            {
                if ((idKey = remoting.Reg_OpenRoot(uid, true)) > 0)
                {
                    settings = new RdpSettings(remoting, idKey);

                    form = new RdpCfgForm(settings);
                    if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
                    {
                        ProgressDialogBox p = ProgressDialogBox.Show("Saving RDP Connection settings...");
                        settings.Save();
                        p.Complete();
                    }
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string connName)
        {
            int idKey = -1;
            RdpCfgForm form = null;

            if (remoting != null)
            {
                // Unlike New, the root is opened with false, and the existing connection is loaded
                // by name from that root before the form opens on it.
                if ((idKey = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    ProgressDialogBox p = ProgressDialogBox.Show("Loading RDP Connection settings...");

                    settings = RdpSettings.Load(idKey, connName);
                    p.Complete();

                    form = new RdpCfgForm(settings);
                    if (DialogResult.OK == form.ShowDialog((IWin32Window)console))
                    {
                        ProgressDialogBox s = ProgressDialogBox.Show("Saving RDP Connection settings...");
                        settings.Save();
                        s.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Each non-empty subkey name under the connections key becomes a ClientConnection tagged
        /// with this plugin's NAME and the uid. A failure at any open step yields an empty list
        /// rather than null, so callers such as Exists can enumerate it directly.
        /// </summary>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            int rootKeyId = -1;
            int keyId = -1;

            if (remoting != null)
            {
                if ((rootKeyId = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((keyId = remoting.Reg_OpenKey(rootKeyId, Resources.ConnectionsKey, false)) > 0)
                    {
                        return remoting.Reg_EnumerateSubKeys(keyId)
                            .Where(n => !n.IsEmpty())
                            .Select(n => new ClientConnection(NAME, n, uid)).ToList();
                    }
                }
            }
            return new List<ClientConnection>();
        }

        /// <summary>
        /// The connection is opened by the path "&lt;ConnectionsKey&gt;\&lt;name&gt;"; if no such
        /// key exists, no progress box appears and nothing is deleted.
        /// </summary>
        public void Delete(int uid, string name)
        {
            int rootKeyId = -1;
            int keyId = -1;

            if (remoting != null)
            {
                if ((rootKeyId = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    if ((keyId = remoting.Reg_OpenKey(rootKeyId, Resources.ConnectionsKey + @"\" + name, false)) > 0)
                    {
                        ProgressDialogBox p = ProgressDialogBox.Show("Deleting RDP connection settings...");
                        remoting.Reg_DeleteKey(keyId);
                        p.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// All four handles must be positive before anything is copied. The destination key is
        /// created with the same connection name under the destination root, and the source subtree
        /// is then duplicated into it.
        /// </summary>
        public void Copy(int srcId, string name, int dstId)
        {
            int srcRootId = -1;
            int dstRootId = -1;
            int srcKeyId = -1;
            int dstKeyId = -1;

            if (remoting != null)
            {
                if ((srcRootId = remoting.Reg_OpenRoot(srcId, false)) > 0)
                {
                    if ((dstRootId = remoting.Reg_OpenRoot(dstId, true)) > 0)
                    {
                        if ((srcKeyId = remoting.Reg_OpenKey(srcRootId, Resources.ConnectionsKey + @"\" + name, false)) > 0)
                        {
                            if ((dstKeyId = remoting.Reg_CreateKey(dstRootId, Resources.ConnectionsKey + @"\" + name)) > 0)
                            {
                                ProgressDialogBox p = ProgressDialogBox.Show("Copying RDP connection settings...");
                                remoting.Reg_DuplicateSubKeys(srcKeyId, dstKeyId, true);
                                p.Complete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-enumerates every connection on each call and compares names with string.Equals, which
        /// is ordinal and case-sensitive.
        /// </summary>
        public bool Exists(int uid, string connName)
        {
            return EnumerateConnections(uid).Any(x => x.Name.Equals(connName));
        }

        /// <summary>
        /// The client counts as registered when the key "&lt;ClientRegistrationKey&gt;\RdpConfig"
        /// exists under the root; RdpCfgServer.RegisterClient creates that same key path.
        /// </summary>
        public bool HasClient(int uid)
        {
            int root = -1;
            int client = -1;

            if (remoting != null)
            {
                if ((root = remoting.Reg_OpenRoot(uid, false)) > 0)
                { 
                    if ((client = remoting.Reg_OpenKey(root, Resources.ClientRegistrationKey, false)) > 0)
                    {
                        return (remoting.Reg_OpenKey(client, NAME, false) > 0);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Permits every operation for every id.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        #region IMgrWebConsolePlugin methods
        public string Name
        {
            get { return GetPluginName(); }
        }

        public string PlatformName
        {
            get { return GetPlatformName(); }
        }

        public string Description
        {
            get { return GetDescription(); }
        }

        public string GetJavaScript()
        {
            return Resources.RdpSettingsJS;
        }

        public string GetXmlDefinition()
        {
            return "";
        }

        /// <summary>
        /// Opens the root with true and binds new, unsaved settings to it; returns null if remoting
        /// is missing or the root cannot be opened.
        /// </summary>
        public object GetNewSettings(int uid)
        {
            int keyId = -1;
            if (remoting != null)
            {
                if ((keyId = remoting.Reg_OpenRoot(uid, true)) > 0)
                {
                    return new RdpSettings(remoting, keyId);
                }
            }
            return null;
        }

        /// <summary>
        /// Loads by passing the root handle itself to RdpSettings.Load, as Edit does, and returns
        /// null when the root cannot be opened.
        /// </summary>
        public object GetSettings(int uid, string name)
        {
            int rootId = -1;

            if (remoting != null)
            {
                if ((rootId = remoting.Reg_OpenRoot(uid, false)) > 0)
                {
                    return RdpSettings.Load(rootId, name);
                }
            }
            return null;
        }

        /// <summary>
        /// Expects an object produced by GetNewSettings or GetSettings, and saves it against the
        /// given uid.
        /// </summary>
        public void SaveSettings(int uid, object settings)
        {
            (settings as RdpSettings).Save(uid);
        }
        #endregion
    }
}
