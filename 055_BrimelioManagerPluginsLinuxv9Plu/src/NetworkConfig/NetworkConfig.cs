/*
 * Holds one config group's network settings: a wired LAN connection that starts as the only
 * connection and the default, any wireless connections read from the store, and the name of the
 * default connection. All storage goes through the RemotingClient singleton's Reg_* calls, which
 * return integer handles; the code treats only values above zero as success. Load walks the
 * subkeys under the network key, fills the wired entry and adds wireless ones, then applies the
 * stored default name through the DefaultConnection setter so the IsDefault flags follow. Save
 * deletes and rebuilds the network key and rewrites the manifest value, in which the lines
 * starting with "network" belong to this class. Certs is filled from the group's config archive
 * the first time it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

using Manager = Brimelio.Manager;
using Plugin = Brimelio.Manager.Plugins.Linux_v9_Plugin;
using Mgr = Brimelio.Manager;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.NetworkConfig
{
    /// <summary>
    /// Value-style equality and cloning sit beside INotifyPropertyChanged; only the Connections and
    /// DefaultConnection setters raise PropertyChanged.
    /// </summary>
    [Serializable]
    public class NetworkConfig : ICloneable, IEquatable<NetworkConfig>, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Name of the subkey under the manifest key that holds all network data, and the prefix
        /// that marks this class's lines in the manifest value.
        /// </summary>
        public const String NETWORK_SUBKEY = "network";     // subkey
        /// <summary>
        /// Subkey under the network key whose "network" value stores the default connection's name;
        /// Load reads it separately and never builds a connection from it.
        /// </summary>
        public const String DEFAULT_SUBKEY = "default";     // subkey

        /// <summary>
        /// Stays -1 unless the uid constructor or the UID setter supplies the config group id; Save
        /// and Load pass it to Reg_OpenRoot.
        /// </summary>
        protected Int32 uid = -1;

        /// <summary>
        /// Created once per instance and placed in connections by the constructor; Load fills this
        /// same object in place instead of adding a second wired entry.
        /// </summary>
        protected WiredConnection lanConnection = new WiredConnection();
        protected List<NetConnection> connections;
        protected String defaultConnection = "";

        /// <summary>
        /// Stays null until Certs is first read; because GetConfigCerts returns null on error, a
        /// failed read leaves it null and the next read tries again.
        /// </summary>
        protected List<String> certs;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public Int32 UID
        {
            get { return uid; }
            set { uid = value; }
        }


        #region Properties

        /// <summary>
        /// Network key path relative to the config root: the manifest resource path joined with
        /// "network" by Path.Combine.
        /// </summary>
        public static String KeyPath
        {
            get { return Path.Combine(Plugin.Properties.Resources.ConfigManifest, NETWORK_SUBKEY); }
        }

        public WiredConnection LanConnection
        {
            get { return lanConnection; }
            set { lanConnection = value; }
        }

        public List<NetConnection> Connections
        {
            get { return connections; }
            set
            {
                // Replaces the list only when its elements differ in order or by Equals; a null
                // value makes SequenceEqual throw ArgumentNullException. The default name and the
                // IsDefault flags are not updated here.
                if (!connections.SequenceEqual(value))
                {
                    connections = value;
                    OnPropertyChanged("Connections");
                }
            }
        }

        /// <summary>
        /// The name of the default connection.
        /// </summary>
        public String DefaultConnection
        {
            get { return defaultConnection; }
            set
            {
                try
                {
                    // Ignores empty names, the current name, and names with no matching
                    // connection, so an unknown stored default leaves the old one in place. Any
                    // exception, such as from a connection whose Name is null, is logged rather
                    // than thrown.
                    if (!value.IsEmpty() && defaultConnection != value && connections.Any((c) => c.Name.Equals(value)))
                    {
                        // Sets IsDefault on each connection whose Name matches and clears it on
                        // all others.
                        connections.ForEach((c) => c.IsDefault = c.Name.Equals(value));
                        defaultConnection = value;
                        OnPropertyChanged("DefaultConnection");
                    }
                }
                catch (Exception e)
                {
                    Manager.Logging.ConsoleLog.LogException(e);
                }
            }
        }

        /// <summary>
        /// These are all the certificates in the config group.  The list is loaded the first time this
        /// property is accessed.
        /// </summary>
        public List<String> Certs
        {
            get
            {
                if (certs == null)
                    certs = GetConfigCerts(uid);
                return certs;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The wired connection becomes the single entry and the default, and its Name becomes the
        /// default name.
        /// </summary>
        public NetworkConfig()
        {
            lanConnection.IsDefault = true;
            connections = new List<NetConnection> { lanConnection };
            defaultConnection = lanConnection.Name;
        }

        public NetworkConfig(Int32 uid) : this()
        {
            this.uid = uid;
        }

        #region ICloneable Members
        /// <see cref="System.ICloneable.Clone"/>
        public virtual object Clone()
        {
            // MemberwiseClone shares the certs list with the original. The connection list is
            // replaced, and lanConnection is pointed at the matching entry of the cloned list.
            var tmp = MemberwiseClone() as NetworkConfig;
            tmp.connections = Connections.Clone();
            int lanIndex = connections.FindIndex((c) => ReferenceEquals(c, lanConnection));
            // When the wired connection is not in the list the index is -1, and the copy keeps the
            // original's lanConnection object; the same happens if the entry at that index is not
            // a WiredConnection.
            if (lanIndex >= 0)
                tmp.lanConnection = tmp.connections[lanIndex] as WiredConnection ?? tmp.lanConnection;
            return tmp;
        }
        #endregion // ICloneable Members

        #region IEquatable Members
        public override bool Equals(object obj)
        {
            return obj is NetworkConfig && Equals(obj as NetworkConfig);
        }

        public bool Equals(NetworkConfig other)
        {
            if (other == null) return false;

            // UID, connection order and contents, and the default name all count; Certs and event
            // subscribers do not.
            return (UID == other.UID &&
                Connections.SequenceEqual(other.Connections) &&
                DefaultConnection == other.DefaultConnection);
        }

        public static bool operator ==(NetworkConfig a, NetworkConfig b)
        {
            // The reference check covers the case where both are null; the object casts keep the
            // null tests from calling this operator again.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if ((((object)a) == null) || (((object)b) == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(NetworkConfig a, NetworkConfig b)
        {
            return !(a == b);
        }
        #endregion // IEquatable Members
        #endregion // Constructors

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region ObjectOverrides
        /// <summary>
        /// Keeps the reference-based hash from object, while Equals compares values.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion // ObjectOverrides

        #region Static Methods
        /// <summary>
        /// Determines if a network configuration exists for the specified config group.
        /// </summary>
        /// <param name="uid">The config group ID.</param>
        /// <returns>True if the network configuration exists, or false otherwise.</returns>
        public static Boolean Exists(Int32 uid)
        {
            Int32 clientConfig = -1;
            Manager.Client.RemotingClient dac = Manager.Client.RemotingClient.Instance;

            try
            {
                // True only when both the config root and the network key open with handles above
                // zero; a missing group or key gives false, as does any exception, which is
                // logged.
                if (0 < (clientConfig = dac.Reg_OpenRoot(uid, false)) &&
                    0 < dac.Reg_OpenKey(clientConfig, KeyPath, false))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Manager.Logging.ConsoleLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Saves the settings to the specified UID.
        /// </summary>
        public Boolean Save()
        {
            Int32 cfgHandle = -1;
            Int32 plugHandle = -1;
            Int32 keyHandle = -1;
            Manager.Client.RemotingClient dac = Manager.Client.RemotingClient.Instance;
            List<String> manifest = new List<String>();

            try
            {
                // Opens the root with true and creates the manifest key if it is absent; if either
                // handle is not above zero, the missing configuration is logged and false is
                // returned.
                if ((cfgHandle = dac.Reg_OpenRoot(uid, true)) > 0 &&
                    (plugHandle = dac.Reg_CreateKey(cfgHandle, Plugin.Properties.Resources.ConfigManifest)) > 0)
                {
                    // Splits the manifest value on newlines and drops the lines that start with
                    // "network", ignoring case, so this class's entries can be rebuilt from the
                    // current connections; e.g. "a\nNetwork.x\n\nb" becomes ["a", "b"], because
                    // empty lines are dropped too.
                    manifest = dac.Reg_GetValue(plugHandle, String.Empty).String.
                        Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).
                        Where(s => !s.StartsWith(NETWORK_SUBKEY, StringComparison.OrdinalIgnoreCase)).ToList();

                    // Deleting the whole subtree first means connections removed from the list
                    // leave nothing in the store; if the key cannot be recreated below, false is
                    // returned with the subtree gone and the manifest value not rewritten.
                    dac.Reg_DeleteSubKey(plugHandle, NETWORK_SUBKEY);

                    if ((keyHandle = dac.Reg_CreateKey(cfgHandle, KeyPath)) > 0)
                    {
                        // Save known connections.
                        foreach (NetConnection conn in connections)
                        {
                           // A connection adds its ManifestEntry only when its own Save succeeds,
                           // and a case-insensitive check keeps the same entry from appearing
                           // twice.
                           if (conn.Save(keyHandle) && !manifest.Contains(conn.ManifestEntry,
                               StringComparer.OrdinalIgnoreCase))
                                manifest.Add(conn.ManifestEntry);
                        }

                        // Save the default connection, if one was selected.
                        if (!defaultConnection.IsEmpty())
                        {
                            // A failed create of the default subkey is ignored, and the save still
                            // reports success.
                            Int32 handle = dac.Reg_CreateKey(keyHandle, DEFAULT_SUBKEY);
                            if (handle > 0)
                                dac.Reg_SetValue(handle, RegistryValueKind.String, NETWORK_SUBKEY, defaultConnection);
                        }

                        // Update Directory.manifest
                        dac.Reg_SetValue(plugHandle, RegistryValueKind.String, String.Empty, manifest.StringJoin("\n"));

                        return true;
                    }

                    return false;
                }

                Manager.Logging.ConsoleLog.LogError("The client configuration does not exist.");
            }
            catch (Exception ex)
            {
                Manager.Logging.ConsoleLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Loads the newtwork settings from the client config group UID.
        /// </summary>
        protected Boolean Load()
        {
            Manager.Client.RemotingClient dac = Manager.Client.RemotingClient.Instance;
            Int32 cfgHandle = -1;
            Int32 plugHandle = -1;
            Int32 keyHandle = -1;
            String defConn = String.Empty;

            try
            {
                // Opens both the root and the network key without creating them; if either fails,
                // nothing is loaded and false is returned.
                if ((cfgHandle = dac.Reg_OpenRoot(uid, false)) > 0 &&
                    (plugHandle = dac.Reg_OpenKey(cfgHandle, KeyPath, false)) > 0)
                {
                    // Subkeys are visited in sorted order, so wireless connections are appended by
                    // name after the wired one.
                    foreach (String key in from s in dac.Reg_EnumerateSubKeys(plugHandle) orderby s select s)
                    {
                        if (key.IsEmpty())
                            continue;

                        // A subkey that cannot be opened is skipped without logging.
                        if ((keyHandle = dac.Reg_OpenKey(plugHandle, key, false)) <= 0)
                            continue;

                        // The default name is only recorded here and applied after the loop, once
                        // every wireless connection is in the list for the setter to match
                        // against.
                        if (key.Equals(DEFAULT_SUBKEY))
                        {
                            defConn = dac.Reg_GetValue(keyHandle, NETWORK_SUBKEY).String;
                            continue;
                        }

                        // The wired data goes into the existing lanConnection, which is already in
                        // the list; subkeys other than this one, the default subkey and names
                        // ending in ".ess" are ignored.
                        if (key.Equals("wiredeth"))
                        {
                            lanConnection.UID = uid;
                            lanConnection.LoadFromSubkey(keyHandle);
                        }
                        else if (key.EndsWith(".ess", StringComparison.OrdinalIgnoreCase))
                        {
                            // A wireless connection is built from its subkey name and added only
                            // if its data loads.
                            var wlnConnection = new WirelessConnection(uid, key);
                            if (wlnConnection.LoadFromSubkey(keyHandle))
                                connections.Add(wlnConnection);
                        }
                    }

                    // Goes through the setter, so an empty or unmatched stored name leaves the
                    // wired connection as the default.
                    DefaultConnection = defConn;

                    return true;
                }

                Manager.Logging.ConsoleLog.LogError("The client configuration does not exist.");
            }
            catch (Exception ex)
            {
                Manager.Logging.ConsoleLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Loads the network settings from the specified config group.
        /// </summary>
        /// <param name="uid">The UID of the config group to load from.</param>
        /// <returns>A populated NetworkConfig, or null on error.</returns>
        public static NetworkConfig LoadFromDatabase(Int32 uid)
        {
            var networkConfig = new NetworkConfig(uid);

            // Gives null rather than a blank config when the group or the network key is missing;
            // Copy checks for that.
            if (!networkConfig.Load())
                return null;

            return networkConfig;
        }

        /// <summary>
        /// Compiles the list of certificates in a config group.
        /// </summary>
        /// <param name="uid">The config group to read from.</param>
        /// <returns>The list of certificates, or null on error.</returns>
        public static List<String> GetConfigCerts(Int32 uid)
        {
            Manager.Common.ConfigGroup clientCfg = null;

            try
            {
                // A null group from ConfigGroup_Get is logged as a likely bad id, and the method
                // then returns null.
                if (null == (clientCfg = Manager.Client.RemotingClient.Instance.ConfigGroup_Get(uid)))
                {
                    Manager.Logging.ConsoleLog.LogError("Failed to retrieve certificate list from client configuration. "
                        + "(Possibly invalid group ID.)");
                }
                else
                {
                    // Template groups are looked up under a "_templates\" prefix. The filter takes
                    // the .crt files in the cacerts folder; each path gets its alternate
                    // separators turned into the platform separator before the folder prefix is
                    // removed, so on Windows "tmp/config/files/cacerts/a.crt" becomes "a.crt".
                    // Results are sorted.
                    return (from cert in Manager.Client.RemotingClient.Instance.ClientCfg_GetConfigArchiveFileList(
                                (clientCfg.Type == Manager.Common.ConfigGroupType.XmlConfigTemplate ? "_templates\\" : "") + clientCfg.Name,
                                    new String[] { @"tmp\config\files\cacerts\*.crt" })
                                let value = cert.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)
                                    .Replace(@"tmp\config\files\cacerts\", "")
                            orderby value
                            select value).ToList();
                }
            }
            catch (Exception ex)
            {
                Manager.Logging.ConsoleLog.LogException(ex, true, "Failed to retrieve certificate list from client configuration.");
            }

            return null;
        }
        /// <summary>
        /// Copy the settings from a source client to a destination client.
        /// </summary>
        /// <param name="srcId">The source client.</param>
        /// <param name="dstId">The destination client.</param>
        public static void Copy(Int32 srcId, Int32 dstId)
        {
            NetworkConfig netConfig = LoadFromDatabase(srcId);

            if (null == netConfig)
            {
                Manager.Logging.ConsoleLog.LogError("The source network settings do not exist.");
                return;
            }

            // Only the UID changes before saving, so Save replaces the destination's network key
            // and manifest lines with the source's connections; the result of Save is not checked.
            netConfig.UID = dstId;
            netConfig.Save();
        }

        /// <summary>
        /// Deletes the settings from the specified config group.
        /// </summary>
        /// <param name="uid"></param>
        public static void Delete(Int32 uid)
        {
            Int32 cfgHandle = -1;
            Int32 plugHandle = -1;
            Manager.Client.RemotingClient dac = Manager.Client.RemotingClient.Instance;
            List<String> manifest = new List<String>();

            try
            {
                if ((cfgHandle = dac.Reg_OpenRoot(uid, false)) > 0 &&
                    (plugHandle = dac.Reg_CreateKey(cfgHandle, Plugin.Properties.Resources.ConfigManifest)) > 0)
                {
                    // Removes the network subtree first, then writes the manifest value back
                    // without its lines that start with "network"; the manifest key is created
                    // here if it was missing.
                    dac.Reg_DeleteSubKey(plugHandle, NETWORK_SUBKEY);

                    manifest = dac.Reg_GetValue(plugHandle, String.Empty).String.
                        Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).
                        Where(s => !s.StartsWith(NETWORK_SUBKEY, StringComparison.OrdinalIgnoreCase)).ToList();

                    dac.Reg_SetValue(plugHandle, RegistryValueKind.String, String.Empty, manifest.StringJoin("\n"));
                    return;
                }

                Manager.Logging.ConsoleLog.LogError("The client configuration does not exist.");
            }
            catch (Exception ex)
            {
                Manager.Logging.ConsoleLog.LogException(ex);
            }
        }
        #endregion
    }
}
