/*
 * Lists, creates, edits, copies and deletes named connection entries, each stored as a registry
 * subkey under a connections key that is reached through the remoting client singleton. Every
 * operation opens a root handle for a uid and walks down to the connection's key. If any handle
 * comes back as zero or less, the operation stops there: it does nothing, returns false, or
 * returns an empty list. After a copy, a delete, or a save from Edit or New,
 * ClientCfg_UpdateConfigUuid is called for the uid whose data changed, and the work is shown in a
 * progress dialog. Edit and New put a settings object in _settings; the form edits it, and it is
 * written back only when the dialog returns OK.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Console;
using Brimelio.Manager.Common;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Plugins.ObderenKavizaPlugin.Properties;
using Brimelio.Manager.Client;
using System.IO;
using Brimelio.Controls;

namespace Brimelio.Manager.Plugins.ObderenKavizaPlugin
{
    public class ObderenKavizaConfig : IMgrConsolePlugin
    {
        /// <summary>
        /// Returned as the plugin name, and also given to each ClientConnection built by
        /// EnumerateConnections so those entries point back to this plugin.
        /// </summary>
        public const string _name = "ObderenKavizaConfig";
        public const string _description = "Kaviza Connection";
        private readonly RemotingClient _remoting = RemotingClient.Instance;
        /// <summary>
        /// Replaced on every Edit or New call; it holds the object that the form edits and that
        /// SaveSettings writes.
        /// </summary>
        private ObderenKavizaSettings _settings;

        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            // Every uid and every operation is allowed.
            return true;
        }

        public void Copy(int srcId, string name, int dstId)
        {
            int srcKey = -1;
            int src = -1;
            int dstKey = -1;
            int dst = -1;

            if (null != _remoting)
            {
                // The source root is opened with false and the destination with true; in this
                // class, true is passed only where a key will be created (Copy's destination and
                // New).
                srcKey = _remoting.Reg_OpenRoot(srcId, false);
                if (0 < srcKey)
                {
                    dstKey = _remoting.Reg_OpenRoot(dstId, true);
                    if (0 < dstKey)
                    {
                        // Path.Combine joins the connections key and the entry name with a
                        // separator, so a connection named Office is found at the connections key
                        // followed by \Office.
                        src = _remoting.Reg_OpenKey(srcKey, Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name), false);
                        if (0 < src)
                        {
                            dst = _remoting.Reg_CreateKey(dstKey, Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name));
                            if (0 < dst)
                            {
                                ProgressDialogBox progBox = ProgressDialogBox.Show("Copying Kaviza connection settings...");
                                _remoting.Reg_DuplicateSubKeys(src, dst, true);
                                // Only the destination uid gets a new config uuid, because the
                                // source is only read.
                                _remoting.ClientCfg_UpdateConfigUuid(dstId);
                                progBox.Complete();
                            }
                        }
                    }
                }
            }
        }

        public void Delete(int uid, string name)
        {
            int key = -1;
            int conns = -1;
            
            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, false);
                if (0 < key)
                {
                    conns = _remoting.Reg_OpenKey(key, Path.Combine(Resources.KAVIZA_CONNECTIONS_KEY, name), false);
                    if (0 < conns)
                    {
                        ProgressDialogBox progBox = ProgressDialogBox.Show("Deleting Kaviza connection settings...");

                        // Removes only this connection's own key; the parent connections key and
                        // any sibling entries stay.
                        _remoting.Reg_DeleteKey(conns);

                        _remoting.ClientCfg_UpdateConfigUuid(uid);

                        progBox.Complete();
                    }
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string connName)
        {
            int key = -1;

            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, false);
                if (0 < key)
                {
                    // Passing connName ties the settings to an existing entry; GetSettings runs
                    // before the form opens so the form shows the stored values.
                    _settings = new ObderenKavizaSettings(_remoting, key, connName);
                    ProgressDialogBox progBox = ProgressDialogBox.Show("Loading Kaviza Connection settings...");
                    _settings.GetSettings();
                    progBox.Complete();

                    var cfgForm = new ObderenKavizaCfgForm(_settings);
                    // If the dialog is cancelled, nothing is saved and the config uuid is left
                    // unchanged.
                    if (DialogResult.OK == cfgForm.ShowDialog(console))
                    {
                        progBox = ProgressDialogBox.Show("Saving Kaviza Connection settings...");
                        _settings.SaveSettings();
                        RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                        progBox.Complete();
                    }
                }
            }
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            int key;
            int conns;
            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, false);
                if (0 < key)
                {
                    conns = _remoting.Reg_OpenKey(key, Resources.KAVIZA_CONNECTIONS_KEY, false);
                    if (0 < conns)
                    {
                        // Blank or whitespace-only subkey names are dropped; each remaining name
                        // becomes a ClientConnection tagged with this plugin's name and the uid.
                        return _remoting.Reg_EnumerateSubKeys(conns)
                            .Where(n => !String.IsNullOrWhiteSpace(n))
                            .Select(n => new ClientConnection(_name, n, uid))
                            .ToList<ClientConnection>();
                    }
                }
            }
            // A failed open at any level gives an empty list, never null.
            return new List<ClientConnection>();
        }
        
        public bool Exists(int uid, string connName)
        {
            int key;
            int conns;
            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, false);
                if (0 < key)
                {
                    conns = _remoting.Reg_OpenKey(key, Resources.KAVIZA_CONNECTIONS_KEY, false);
                    if (0 < conns)
                    {
                        // Contains compares strings exactly and case-sensitively, so the name must
                        // match the stored subkey name character for character.
                        return _remoting.Reg_EnumerateSubKeys(conns).Contains(connName);
                    }
                }
            }
            return false;
        }
        
        public string GetDescription()
        {
            return _description;
        }

        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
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
                    // Any other icon type gets no image.
                    return null;
            }
        }
        
        public string GetPluginName()
        {
            return _name;
        }

        public string GetPlatformName()
        {
            return "PKOS";
        }

        public bool HasClient(int uid)
        {
            int key;
            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, false);
                if (0 < key)
                {
                    // The client counts as present if KAVIZA_KEY opens, whether or not any
                    // connections are stored under it.
                    return 0 < _remoting.Reg_OpenKey(key, Resources.KAVIZA_KEY, false);
                }
            }
            return false;
        }

        public void New(IMgrConsole console, int uid)
        {
            int key = -1;
            
            if (null != _remoting)
            {
                key = _remoting.Reg_OpenRoot(uid, true);
                if (0 < key)
                {
                    // This constructor takes no connection name and nothing is loaded first, so
                    // the form starts from the settings object's own initial values.
                    _settings = new ObderenKavizaSettings(_remoting, key);

                    var cfgForm = new ObderenKavizaCfgForm(_settings);
                    if (DialogResult.OK == cfgForm.ShowDialog(console))
                    {
                        ProgressDialogBox progBox = ProgressDialogBox.Show("Saving Kaviza Connection settings...");
                        _settings.SaveSettings();
                        RemotingClient.Instance.ClientCfg_UpdateConfigUuid(uid);
                        progBox.Complete();
                    }
                }
            }
        }
    }
}
