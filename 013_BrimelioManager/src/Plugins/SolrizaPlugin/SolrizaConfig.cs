/*
 * Console plug-in, used from both the desktop and the web console, for the single "5250 Settings"
 * connection of a configuration group, stored as the Solriza key under the group's registry root.
 * Exists, Copy and Delete act on that key directly through the shared RemotingClient. Edit, New
 * and the web GetSettings methods load a SolrizaSettings bound to the group root, and Edit or
 * SaveSettings write it back. HasClient reads the registration key that the server plug-in
 * creates. The settings field keeps the last object loaded by any of these calls.
 */
using System;
using System.Collections.Generic;

using Brimelio.Controls;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Plugins.SolrizaPlugin.Console;
using Brimelio.Manager.Plugins.SolrizaPlugin.Properties;

namespace Brimelio.Manager.Plugins.SolrizaPlugin
{
    [Serializable]
    public class SolrizaConfig : IMgrWebConsolePlugin, IMgrConsolePlugin
    {
        public const string REG_MAIN_KEY_PATH = @"SOFTWARE\telveNia\MgrService\SolrizaPlugin";

        public const string NAME = "SolrizaConfig";
        /// <summary>
        /// Display name of the one connection this plug-in reports; New also passes it to Edit as
        /// the name.
        /// </summary>
        public const string CONN_NAME = "5250 Settings";
        public const string DESCRIPTION = "Solriza 5250 Emulation Configuration";

        #region Inner Types

        public delegate void ProgressOp(object state);

        #endregion

        #region Properties
        /// <summary>
        /// Taken from the shared instance when the plug-in object is created. Every method checks
        /// it for null and then does nothing or returns false, an empty list or null.
        /// </summary>
        private RemotingClient rem = RemotingClient.Instance;
        #endregion

        /// <summary>
        /// Replaced by each Edit, GetSettings and GetNewSettings call. SaveSettings uses its own
        /// parameter of the same name, not this field.
        /// </summary>
        SolrizaSettings settings;

        /// <summary>
        /// Every user may perform every operation.
        /// </summary>
        public bool CanDo(int uid, MgrConsolePluginOperation op)
        {
            return true;
        }

        /// <summary>
        /// Copies every subkey under the Solriza key of srcId into dstId. name is not used. If the
        /// source has no Solriza key, nothing is created on the destination.
        /// </summary>
        public void Copy(int srcId, string name, int dstId)
        {
            // The source root is opened with false and the destination root with true. Each id
            // must be positive before the next step runs, so a missing source key stops the copy
            // before any destination key is created.
            int srcCfgGroup = -1, srcKeyId = -1, dstCfgGroup = -1, dstKeyId = -1;

            if (rem != null)
            {
                if (0 < (srcCfgGroup = rem.Reg_OpenRoot(srcId, false)))
                {
                    if (0 < (dstCfgGroup = rem.Reg_OpenRoot(dstId, true)))
                    {

                        if (0 < (srcKeyId = rem.Reg_OpenKey(srcCfgGroup, Resources.SolrizaKey, false)))
                        {
                            if (0 < (dstKeyId = rem.Reg_CreateKey(dstCfgGroup, Resources.SolrizaKey)))
                            {
                                ProgressDialogBox pdb = ProgressDialogBox.Show("Copying 5250 Emulation settings...");
                                // The progress dialog covers only the subkey duplication, which is
                                // the step that can take long.
                                rem.Reg_DuplicateSubKeys(srcKeyId, dstKeyId, true);
                                pdb.Complete();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the whole Solriza key for uid. name is ignored, because each group holds at
        /// most one such connection.
        /// </summary>
        public void Delete(int uid, string name)
        {
            int cfgGroup = -1, keyId = -1;

            if (rem != null)
            {
                if (0 < (cfgGroup = rem.Reg_OpenRoot(uid, false)))
                {
                    // The key is looked up with false, so a missing key is not created just to be
                    // deleted.
                    if (0 < (keyId = rem.Reg_OpenKey(cfgGroup, Resources.SolrizaKey, false)))
                    {
                        ProgressDialogBox pdb = ProgressDialogBox.Show("Deleting 5250 Emulation settings...");
                        rem.Reg_DeleteKey(keyId);
                        pdb.Complete();
                    }
                }
            }
        }

        public void Edit(IMgrConsole console, int uid, string name)
        {
            int cfgGroup = -1;
            ClientConfigForm ccf = null;

            if (rem != null)
            {
                // The root is opened with true here, as in GetNewSettings, because Edit also
                // serves New for a group that may not have settings yet.
                if (0 < (cfgGroup = rem.Reg_OpenRoot(uid, true)))
                {
                    settings = new SolrizaSettings(rem, cfgGroup);
                    ProgressDialogBox pdb = ProgressDialogBox.Show("Loading SolriZa Emulation settings...");

                    settings.GetSettings();

                    pdb.Complete();

                    ccf = new ClientConfigForm(settings);

                    // The console must implement IWin32Window, or this cast throws
                    // InvalidCastException. On Cancel nothing is saved.
                    if (System.Windows.Forms.DialogResult.OK == ccf.ShowDialog((System.Windows.Forms.IWin32Window)console))
                    {
                        // The settings object's background thread is joined so it has finished
                        // before SaveSettings runs. The wait cursor shows during the join, which
                        // blocks the UI thread.
                        if (settings.getEmulSettingsThread != null)
                        {
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                            settings.getEmulSettingsThread.Join();
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        }
                        pdb = ProgressDialogBox.Show("Saving SolriZa Emulation settings...");
                        settings.SaveSettings();
                        pdb.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// The connection exists only when the Solriza key is present under the group root.
        /// Opening here with false never creates it.
        /// </summary>
        public bool Exists(int uid, string name)
        {
            int cfgGroup = -1;

            if (rem != null)
            {
                if (0 < (cfgGroup = rem.Reg_OpenRoot(uid, false)))
                {
                    return 0 < rem.Reg_OpenKey(cfgGroup, Resources.SolrizaKey, false);
                }
            }
            return false;
        }

        public List<ClientConnection> EnumerateConnections(int uid)
        {
            // There is at most one connection: a single entry with the plug-in NAME and CONN_NAME,
            // or an empty list, never null.
            if (Exists(uid, String.Empty))
            {
                return new List<ClientConnection>(new ClientConnection[] { new ClientConnection(NAME, CONN_NAME, uid) });
            }
            return new List<ClientConnection>();
        }

        public string GetDescription()
        {
            return DESCRIPTION;
        }

        public System.Drawing.Image GetIcon(MgrConsolePluginIconType type)
        {
            System.Drawing.Image i;
            // Each case returns a new bitmap from the resource icon; any other icon type gives
            // null.
            switch (type)
            {
                case MgrConsolePluginIconType.LARGE:
                    i = Resources.bosemul32.ToBitmap();
                    break;

                case MgrConsolePluginIconType.ALT_LARGE:
                    i = Resources.bosemul32_alt.ToBitmap();
                    break;

                case MgrConsolePluginIconType.SMALL:
                    i = Resources.bosemul16.ToBitmap();
                    break;

                default:
                    i = null;
                    break;
            }
            return i;
        }

        public string GetPluginName()
        {
            return NAME;
        }

        /// <summary>
        /// Gets the name of the platform plugin targets.
        /// </summary>
        /// <returns>
        /// A string indicating the platform plugin targets (i.e. "Windows", "Linux", "MacOS", etc.)
        /// </returns>
        public string GetPlatformName()
        {
            return "Windows";
        }
        /// <summary>
        /// Check if the client has the specified connection.
        /// </summary>
        /// <param name="uid">The thin client node id.</param>
        /// <returns>Returns boolean</returns>
        public bool HasClient(int uid)
        {
            // Both the root and the registration key are opened with false, so checking a device
            // never creates keys.
            int rootReg = -1, regKey = -1;

            if (rem != null)
            {
                if (0 < (rootReg = rem.Reg_OpenRoot(uid, false)))
                {
                    // Client registration lives under ClientRegistrationKey\NAME.
                    // SolrizaServer.RegisterClient writes the literal "SolrizaConfig", which has
                    // to stay equal to NAME.
                    if (0 < (regKey = rem.Reg_OpenKey(rootReg, Resources.ClientRegistrationKey, false)))
                    {
                        // Check if our reg key exists
                        return 0 < rem.Reg_OpenKey(regKey, NAME, false);
                    }
                }
            }
            return false;
        }

        public void New(IMgrConsole console, int uid)
        {
            // New is the same as Edit with the fixed connection name, since a group holds one
            // connection.
            Edit(console, uid, CONN_NAME);
        }

        #region IMgrWebConsolePlugin Members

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
            // The web console gets its settings script from the plug-in resources; no XML
            // definition is given, as GetXmlDefinition returns an empty string.
            return Resources.SolrizaSettingsJS;
        }

        public string GetXmlDefinition()
        {
            return String.Empty;
        }

        public object GetNewSettings(int uid)
        {
            int cfgGroup = -1;

            if (rem != null)
            {
                // Unlike GetSettings, the root is opened with true, so a group that has no
                // settings yet can still get an object with loaded defaults.
                if (0 < (cfgGroup = rem.Reg_OpenRoot(uid, true)))
                {
                    settings = new SolrizaSettings(rem, cfgGroup);
                    settings.GetSettings();

                    return settings;
                }
            }
            return null;
        }

        public object GetSettings(int uid, string name)
        {
            int cfgGroup = -1;

            if (rem != null)
            {
                // Opened with false, so a group whose root does not open gives null instead of a
                // settings object.
                if (0 < (cfgGroup = rem.Reg_OpenRoot(uid, false)))
                {
                    settings = new SolrizaSettings(rem, cfgGroup);

                    settings.GetSettings();

                    return settings;
                }
            }
            return null;
        }

        /// <summary>
        /// The web console may hand back a settings object that came from another request.
        /// ClientKeyId is set to the freshly opened root before saving, so the write goes to uid. A
        /// non-SolrizaSettings object is ignored without any error.
        /// </summary>
        public void SaveSettings(int uid, object settings)
        {
            int cfgGroup = -1;

            // The && short-circuits, so the root is opened only when rem is not null; a root id of
            // 0 or less skips the save without any error.
            if (rem != null && 0 < (cfgGroup = rem.Reg_OpenRoot(uid, true)))
            {
                SolrizaSettings settingsWrap = settings as SolrizaSettings;

                if (settingsWrap != null)
                {
                    settingsWrap.ClientKeyId = cfgGroup;
                    settingsWrap.SaveSettings();
                }
            }
        }

        #endregion
    }
}
