/*
 * Manages saved 2X connection definitions in a per-client registry tree, reached through a
 * remoting client, as a console plugin. Each operation opens the client's root key by uid, treats
 * a positive key id as success, and silently does nothing (or returns an empty or false result) on
 * any failed step. Edit and New load or create an Nxc2xSettings object, hand it to Nxc2xCfgForm,
 * and write it back only when the dialog returns OK. Every path that changes the registry (Copy,
 * Delete, and Edit or New on OK) ends by calling ClientCfg_UpdateConfigUuid for the affected uid.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.Nxc2xPlugin.Properties;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Nxc2xPlugin
{
    public class Nxc2xConfig : IMgrConsolePlugin
    {
        /// <summary>
        /// Used both as the plugin name and as the tag on every ClientConnection that
        /// EnumerateConnections builds.
        /// </summary>
        public static string _name = "Nxc2xConfig";
        public static string _description = "2X Connection";
        /// <summary>
        /// Replaced on each Edit or New call; it holds the object that the dialog edits and that is
        /// then saved.
        /// </summary>
        private Nxc2xSettings _settings;
        /// <summary>
        /// Taken once from the singleton at construction; every method checks it for null before
        /// touching the registry.
        /// </summary>
        private RemotingClient _remoting = RemotingClient.Instance;        

        #region IMgrConsolePlugin

        public Nxc2xConfig() { }

        /// <summary>
        /// Approves every uid and every operation without checking anything.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op) { return true; }

        /// <summary>
        /// Copies one named connection from client srcId to client dstId by duplicating its
        /// registry subtree under the same relative path.
        /// </summary>
        public void Copy(int srcId, string name, int dstId)
        {
            int iKeyId = -1; 
            int iDstKeyId = -1;  
            int iDstRootKeyId = -1;
            int iDstConnKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(srcId, false)))
                {
                    // The destination root is opened with the flag set to true, as New does, while
                    // the pure reads in this class pass false.
                    if (0 < (iDstRootKeyId = _remoting.Reg_OpenRoot(dstId, true)))
                    {
                        // Despite its name, this id is the source connection key, opened under the
                        // source root.
                        if (0 < (iDstKeyId = _remoting.Reg_OpenKey(iKeyId,
                            Path.Combine(Resources.TWOX_CONNECTIONS_KEY, name), false)))
                        {
                            // Creates the matching connection path under the destination root; the
                            // copy runs only if this also yields a positive id.
                            if (0 < (iDstConnKeyId = _remoting.Reg_CreateKey(iDstRootKeyId,
                                Path.Combine(Resources.TWOX_CONNECTIONS_KEY, name))))
                            {
                                ProgressDialogBox pd = ProgressDialogBox.Show("Copying 2X connection settings...");
                                // Duplicates the subkeys from the source connection key into the
                                // newly created destination key, passing true for the flag.
                                _remoting.Reg_DuplicateSubKeys(iDstKeyId, iDstConnKeyId, true);
                                _remoting.ClientCfg_UpdateConfigUuid(dstId);
                                pd.Complete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one connection's key; if the key cannot be opened, nothing is deleted and the
        /// config uuid is left unchanged.
        /// </summary>
        public void Delete(int uid, string name)
        {
            int iKeyId = -1;
            int iConnKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, false)))
                {
                    if (0 < (iConnKeyId = _remoting.Reg_OpenKey(iKeyId,
                        Path.Combine(Resources.TWOX_CONNECTIONS_KEY, name), false)))
                    {
                        ProgressDialogBox pd = ProgressDialogBox.Show("Deleting 2X connection settings...");
                        _remoting.Reg_DeleteKey(iConnKeyId);
                        _remoting.ClientCfg_UpdateConfigUuid(uid);
                        pd.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the named connection into a fresh settings object before the dialog opens, so the
        /// form starts with the stored values.
        /// </summary>
        public void Edit(IMgrConsole console, int uid, string connName)
        {
            int iKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, false)))
                {
                    _settings = new Nxc2xSettings(_remoting, iKeyId, connName);
                    ProgressDialogBox pd = ProgressDialogBox.Show("Loading 2X Connection settings...");
                    _settings.GetSettings();
                    pd.Complete();
                    Nxc2xCfgForm frm = new Nxc2xCfgForm(_settings);
                    // The explicit cast requires the console object to implement IWin32Window. On
                    // any result other than OK, nothing is written.
                    if (DialogResult.OK == frm.ShowDialog((IWin32Window)console))
                    {
                        pd = ProgressDialogBox.Show("Saving 2X Connection settings...");
                        _settings.SaveSettings();
                        _remoting.ClientCfg_UpdateConfigUuid(uid);
                        pd.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Lists each non-empty subkey name under the connections key as a ClientConnection for
        /// this uid. Any failed open gives an empty list, never null.
        /// </summary>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            int iKeyId = -1;
            int iConnKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, false)))
                {
                    if (0 < (iConnKeyId = _remoting.Reg_OpenKey(iKeyId, Resources.TWOX_CONNECTIONS_KEY, false)))
                    {
                        return _remoting.Reg_EnumerateSubKeys(iConnKeyId)
                            .Where(n => !n.IsEmpty())
                            .Select(n => new ClientConnection(_name, n, uid))
                            .ToList();
                    }
                }
            }
            return new List<ClientConnection>(); // empty list
        }

        public bool Exists(int uid, string connName)
        {
            int iKeyId = -1;
            int iConnKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, false)))
                {
                    if (0 < (iConnKeyId = _remoting.Reg_OpenKey(iKeyId, Resources.TWOX_CONNECTIONS_KEY, false)))
                    {
                        // Compares connName against the raw subkey names; unlike
                        // EnumerateConnections, no empty names are filtered out.
                        return _remoting.Reg_EnumerateSubKeys(iConnKeyId).Contains(connName);
                    }
                }
            }
            return false;
        }

        public string GetDescription()
        {
            return _description;
        }

        /// <summary>
        /// Converts the stored icon resource to a bitmap on each call; any icon type other than the
        /// three listed gives null.
        /// </summary>
        public Image GetIcon(MgrConsolePluginIconType type)
        {
            switch (type)
            {
                case MgrConsolePluginIconType.LARGE:
                    return Resources._2x_conn32.ToBitmap();
                case MgrConsolePluginIconType.ALT_LARGE:
                    return Resources._2x_conn32_alt.ToBitmap();
                case MgrConsolePluginIconType.SMALL:
                    return Resources._2x_conn16.ToBitmap();
                default:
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

        /// <summary>
        /// Reports a client by whether the top-level 2X key opens under the client root, not by
        /// whether any connection exists.
        /// </summary>
        public bool HasClient(int uid)
        {
            int iKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, false)))
                {
                    return 0 < _remoting.Reg_OpenKey(iKeyId, Resources.TWOX_KEY, false);
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from constructor defaults with an empty connection name; SaveSettings later uses
        /// whatever Connection holds when the dialog closes with OK.
        /// </summary>
        public void New(IMgrConsole console, int uid)
        {
            int iKeyId = -1;

            if (null != _remoting)
            {
                if (0 < (iKeyId = _remoting.Reg_OpenRoot(uid, true)))
                {
                    _settings = new Nxc2xSettings(_remoting, iKeyId);
                    Nxc2xCfgForm frm = new Nxc2xCfgForm(_settings);
                    if (DialogResult.OK == frm.ShowDialog((IWin32Window)console))
                    {
                        ProgressDialogBox pd = ProgressDialogBox.Show("Saving 2X Connection settings...");
                        _settings.SaveSettings();
                        _remoting.ClientCfg_UpdateConfigUuid(uid);
                        pd.Complete();
                    }
                }
            }
        }

        #endregion

    }
}
