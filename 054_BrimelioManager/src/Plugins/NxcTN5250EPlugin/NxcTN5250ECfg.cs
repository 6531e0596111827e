/*
 * Manages TN5250E connection entries stored as registry subkeys inside the sessions.conf hive,
 * under a Connections key built from the plugin's Type. EnumerateConnections reads each subkey's
 * Description value and records a name-to-subkey map in _connMap. OpenConnectionKey, Delete, Copy
 * and Exists look names up in that map, so they only act on names seen by an earlier
 * EnumerateConnections call. Until then, those lookups fail quietly: they return -1 or false, or
 * do nothing.
 */
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.NxcApi;

namespace Brimelio.Manager.Plugins.NxcTN5250EPlugin
{
    public class NxcTN5250ECfg : NxcLinuxConsolePlugin
    {
        #region Data Members
        /// <summary>
        /// Maps a connection's Description text to the registry subkey name it was read from. It is
        /// not keyed by uid, so enumerating for one user replaces the entries used for another.
        /// </summary>
        protected Dictionary<string, string> _connMap = new Dictionary<string, string>();
        #endregion

        #region Methods
        /// <summary>
        /// Open (create, if instructed) connection registry key
        /// </summary>
        /// <param name="name">Connection name</param>
        /// <param name="uid">User identifier</param>
        /// <param name="create">Whether to create the connection, if needed</param>
        /// <returns>Selected connection</returns>
        public int OpenConnectionKey(int uid, string name, bool create = false)
        {
            // An unknown name gives -1 without touching the registry, the same failure sign
            // EnumerateConnections tests for with a positive handle check.
            if (!_connMap.ContainsKey(name))
                return -1;

            // Forwards create unchanged, so a key for a known name can be recreated if its subkey
            // has since disappeared.
            return (OpenRegKey(uid,
                    @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" +
                    _connMap[name], create));
        }

        /// <summary>
        /// Enumerate connections
        /// </summary>
        /// <returns>List of connections</returns>
        public List<ClientConnection> EnumerateConnections(int uid)
        {
            int rootKey = -1;
            int connKey = -1;
            List<ClientConnection> connections = new List<ClientConnection>();

            // Only a positive handle counts as opened; on failure an empty list is returned and
            // _connMap keeps its previous contents.
            if (0 < (rootKey =
                    OpenRegKey(uid,
                        @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\",
                        false)))
            {
                // Clearing happens only after the root opens, so names of subkeys deleted since
                // the last call no longer resolve.
                _connMap.Clear();

                foreach (string id in Remoting.Reg_EnumerateSubKeys(rootKey))
                {
                    if (0 < (connKey = Remoting.Reg_OpenKey(rootKey, id, false)))
                    {
                        string connName = Remoting.Reg_GetValue(connKey, "Description").String;

                        // Subkeys with a missing, empty or whitespace Description are left out of
                        // both the list and the map.
                        if (!string.IsNullOrWhiteSpace(connName))
                        {
                            connections.Add(new ClientConnection(Name, connName, uid));

                            // With duplicate descriptions, each one appears in the returned list,
                            // but the map keeps the first subkey id. For example, two "Sales"
                            // entries in subkeys "2" and "5" both get listed, yet "Sales" resolves
                            // only to "2".
                            if (!_connMap.ContainsKey(connName))
                                _connMap.Add(connName, id);
                        }
                    }
                }
            }

            return (connections);
        }

        /// <summary>
        /// Delete session
        /// </summary>
        /// <param name="name">Connection name</param>
        public void Delete(int uid, string name)
        {
            // Names not in the map are ignored silently. The map entry is left in place after
            // deletion until the next enumeration.
            if (_connMap.ContainsKey(name))
                DeleteRegKey(uid, 
                    @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" +
                    _connMap[name]);
        }
        /// <summary>
        /// Copy session
        /// </summary>
        /// <param name="name">Connection name</param>
        public void Copy(int srcid, string name, int dstid)
        {
            // The source path is resolved with srcid, and dstid is handed to CopyRegKey unchanged.
            if (_connMap.ContainsKey(name))
                CopyRegKey(srcid, 
                    @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" +
                    _connMap[name], dstid);
        }

        /// <summary>
        /// Check whether connection exsits
        /// </summary>
        /// <param name="name">Connection name</param>
        /// <returns>Whether the connection key exists</returns>
        public bool Exists(int uid, string name)
        {
            // A mapped name still gets a registry check, because the key may have been removed
            // since enumeration.
            if (!_connMap.ContainsKey(name))
                return (false);

            return (RegKeyExists(uid,
                    @"sessions.conf\HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\" + Type + @"\Connections\" +
                    _connMap[name]));
        }
        #endregion
    }
}
