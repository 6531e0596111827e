/*
 * Stores a tree of registry-style keys in the regkey table, where each row has an id, a parent id
 * (pid) and a name. Top-level roots hang under pid 0 with a braced name. Paths are resolved one
 * segment at a time through _GetSubKey and _InsertSubKey. GetSubKeyMap flattens a subtree into
 * id-to-path pairs, and the copy and delete routines walk the tree recursively. Values belong to
 * keys by id and are handled through DAORegValues, which DeleteKey and DuplicateSubKeys call for
 * each key they visit.
 */
using System;
using System.Data.Odbc;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Brimelio.Manager.Logging;

using Brimelio.Manager.Server.DBRegistry;
using MySql.Data.MySqlClient;

namespace Brimelio.Manager.Server.Data {
    public class DAORegKeys {
        private const string TABLE_NAME = "regkey";

        /// <summary>
        /// Resets the table's auto-increment counter only when the MySQL check setting is on; it
        /// returns true either way, so callers cannot detect a failure here.
        /// </summary>
        public static bool Init() {
            if (Settings.MgrSettings.Instance.RunMySqlCheck) {
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");
            }
            return true;
        }

        /// <summary>
        /// INSERT IGNORE does not raise an error when the insert is ignored, so the return value is
        /// whatever ExecuteInsert yields in that case; -1 means there was no connection.
        /// </summary>
        private static int _InsertSubKey(int pid, string name) {
            if (DBConnection.Instance.Connected) {
                return DBConnection.Instance.ExecuteInsert("INSERT IGNORE INTO regkey (`pid`, `name`) VALUES(@pid, @name)",
                    new MySqlParameter("@pid", pid),
                    new MySqlParameter("@name", name)
                    );
            }
            return -1;
        }
        /// <summary>
        /// Looks up the single child of pid with this exact name; -1 stands for "not found" as well
        /// as "not connected", and callers treat both the same way.
        /// </summary>
        private static int _GetSubKey(int pid, string name) {
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader("SELECT `id` FROM regkey WHERE `pid` = @pid AND `name` = @name",
                    new MySqlParameter("@pid", pid),
                    new MySqlParameter("@name", name)
                    )) {
                    if (dr.HasRows && dr.Read() && !dr.IsDBNull(0)) {
                        return dr.GetInt32(0);
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Falls back to the literal "Default" when the id has no row or there is no connection, so
        /// callers never get null.
        /// </summary>
        private static string _GetSubKeyName(int id) {
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `name` FROM {0} WHERE `id` = {1}", TABLE_NAME, id)
                    )) {
                    if (dr.HasRows && dr.Read() && !dr.IsDBNull(0)) {
                        return dr.GetString(0);
                    }
                }
            }
            return "Default";
        }
        /// <summary>
        /// Opens one level only: the name is matched as a single child name. With bCreate set, a
        /// miss is followed by an insert under pid.
        /// </summary>
        private static int _OpenOrCreateSubKey(int pid, string name, bool bCreate = false) {
            int subkeyId = -1;
            if (DBConnection.Instance.Connected) {
                if ((subkeyId = _GetSubKey(pid, name)) == -1 && bCreate) {
                    subkeyId = _InsertSubKey(pid, name);
                }
            }
            return subkeyId;
        }
        /// <summary>
        /// Walks the path from pid one segment at a time, and each found id becomes the parent for
        /// the next lookup. For example, with pid 5 and segments A, B: A under 5 gives 12, then B
        /// under 12 gives 40, so the result is 40. If a segment is missing and bCreate is false,
        /// the loop stops and returns -1. A null path, an empty path or any blank segment returns
        /// -1 before any query runs.
        /// </summary>
        private static int _OpenOrCreateSubKey(int pid, IEnumerable<string> path, bool bCreate = false) {
            int subkeyId = pid;
            if (DBConnection.Instance.Connected && path != null && path.Any()) {
                if (path.All(p => !string.IsNullOrWhiteSpace(p))) {
                    foreach (var p in path) {
                        if ((subkeyId = _OpenOrCreateSubKey(subkeyId, p, bCreate)) == -1) {
                            break;
                        }
                    }
                    return subkeyId;
                }
            }
            return -1;
        }

        private static void _DeleteKey(int id) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    string.Format("DELETE FROM {0} WHERE `id` = {1}", TABLE_NAME, id)
                    );
            }
        }
        
        /// <summary>
        /// Collects the ids of the direct children only; DeleteKey recurses over this list itself.
        /// </summary>
        private static List<int> _EnumerateSubKeyIds(int pid) {
            var ids = new List<int>();
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `id` FROM {0} WHERE `pid` = {1}", TABLE_NAME, pid)
                    )) {
                    while (dr.HasRows && dr.Read() && !dr.IsDBNull(0)) {
                        ids.Add(dr.GetInt32(0));
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Returns (id, name) pairs for the direct children of pid and skips rows where either
        /// column is null.
        /// </summary>
        private static IEnumerable<Tuple<int, string>> _EnumerateSubKeys(int pid) {
            var result = new List<Tuple<int, string>>();
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `id`, `name` FROM {0} WHERE `pid` = {1}", TABLE_NAME, pid)
                    )) {
                    while (dr.HasRows && dr.Read()) {
                        if (!dr.IsDBNull(0) && !dr.IsDBNull(1)) {
                            result.Add(new Tuple<int, string>(dr.GetInt32(0), dr.GetString(1)));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first walk that fills map with id to backslash-joined path, relative to the
        /// starting pid; the start key itself is not added. For example, key 3 has child A (10),
        /// which has child B (11); this gives {10:"A", 11:"A\B"}. A path that is already in the map
        /// as a value is not added again, but its children are still visited.
        /// </summary>
        public static void GetSubKeyMap(string parentPath, Dictionary<int, string> map, int pid) {
            string path = string.Empty;
            if (DBConnection.Instance.Connected) {
                foreach (var key in _EnumerateSubKeys(pid)) {
                    path = !string.IsNullOrWhiteSpace(parentPath) ? 
                        $"{parentPath}\\{key.Item2}" : key.Item2;
                    if (!map.ContainsValue(path)) {
                        map.Add(key.Item1, path);
                    }
                    GetSubKeyMap(path, map, key.Item1);
                }
            }
        }
        
        /// <summary>
        /// Convenience entry point that starts with an empty map and no parent path.
        /// </summary>
        public static Dictionary<int, string> GetSubKeyMap(int id) {
            var map = new Dictionary<int, string>();
            GetSubKeyMap(null, map, id);
            return map;
        }

        /// <summary>
        /// Same walk as the overload above, but a key that matches the exclusions is skipped before
        /// the recursion, so its whole subtree is left out of the map.
        /// </summary>
        public static void GetSubKeyMap(string parentPath, Dictionary<int, string> map, int pid, RegistryExclusionCollection exclusions) {
            string path = string.Empty;
            if (DBConnection.Instance.Connected) {
                foreach (var key in _EnumerateSubKeys(pid)) {
                    path = !string.IsNullOrWhiteSpace(parentPath) ? $"{parentPath}\\{key.Item2}" : key.Item2;
                    
                    // The exclusion list is only consulted when it holds at least one entry.
                    if (exclusions!= null && exclusions.Count > 0 &&
                        exclusions.ShouldExcludeKey(path)) {
                        //this key had a path match against the exclusion list. skip it.
                        continue;
                    }

                    if (!map.ContainsValue(path)) {
                        map.Add(key.Item1, path);
                    }
                    GetSubKeyMap(path, map, key.Item1, exclusions);
                }
            }
        }

        /// <summary>
        /// Unlike the other entry points, this one resolves subkeyPath under pid without creating
        /// anything and adds that key itself under the full subkeyPath. Its descendants are then
        /// prefixed with that path. subkeyPath itself is not tested against the exclusions, and if
        /// it cannot be resolved the result is an empty map.
        /// </summary>
        public static Dictionary<int, string> GetSubKeyMap(int pid, string subkeyPath, RegistryExclusionCollection exclusions) {
            var map = new Dictionary<int, string>();
            var subkeyId = _OpenOrCreateSubKey(pid, subkeyPath.SplitPath(), false);
            if (subkeyId > 0) {
                map.Add(subkeyId, subkeyPath);
                GetSubKeyMap(subkeyPath, map, subkeyId, exclusions);
            }
            return map;
        }

        /// <summary>
        /// Recursive copy: it copies the source key's values first, then opens or creates each
        /// same-named child under destId and recurses into it. Equal ids are rejected so that a key
        /// is never copied onto itself.
        /// </summary>
        public static void DuplicateSubKeys(int srcId, int destId, bool overwrite) {
            if (DBConnection.Instance.Connected
                && srcId != destId
                ) {

                //copy values
                DAORegValues.DuplicateValues(srcId, destId, overwrite);

                // copy subkeys
                foreach (var key in _EnumerateSubKeys(srcId)) {
                    if (key != null && !string.IsNullOrWhiteSpace(key.Item2)) {
                        //create the dest subkey
                        var new_dest_id = _OpenOrCreateSubKey(destId, key.Item2, true);
                        // recurse on the src and dest subkeys
                        DuplicateSubKeys(key.Item1, new_dest_id, overwrite);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the complete relative map of the source subtree first, without exclusions, and
        /// then tests each path separately. The source key's own values are not among the map
        /// entries, so only its descendants are copied. Each kept path is opened or created under
        /// iddst at the same relative location, and its values are copied with that path's value
        /// exclusions.
        /// </summary>
        public static void DuplicateSubKeys(int idsrc, int iddst, bool overwrite, RegistryExclusionCollection exclusions) {
            int keyId = -1;
            if (DBConnection.Instance.Connected
                && idsrc != iddst
                ) {
                // generate a map of all the subkeys we need to create
                var keyMap = GetSubKeyMap(idsrc);
                
                ServerLog.LogDebug($"Map size : {keyMap.Count}");
                
                foreach (var kv in keyMap) {
                    if (!string.IsNullOrWhiteSpace(kv.Value) && !exclusions.ShouldExcludeKey(kv.Value)) {
                        //get/create the dest subkey
                        if (0 < (keyId = _OpenOrCreateSubKey(iddst, kv.Value.SplitPath(), true))) {
                            //copy the values directly without RegistryValue cast. speed.
                            DAORegValues.DuplicateValues(kv.Key, keyId, overwrite, exclusions.GetValueExclusions(kv.Value));
                        }
                    }
                    else {
                        ServerLog.LogWarning($"Excluding Key: [{kv.Value}]");
                    }
                }
            }
        }

        /// <summary>
        /// Child names come back sorted by name, which is the same order EnumerateSubKeyIds uses.
        /// </summary>
        public static List<string> EnumerateSubKeys(int pid) {
            var subKeys = new List<string>();
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `name` FROM {0} WHERE `pid` = {1} ORDER BY `name`", TABLE_NAME, pid)
                    )) {
                    while (dr.HasRows && dr.Read() && !dr.IsDBNull(0)) {
                        subKeys.Add(dr.GetString(0));
                    }
                }
            }
            return subKeys;
        }

        /// <summary>
        /// The ids are ordered by their key names, not by id, so they line up with EnumerateSubKeys
        /// for the same pid.
        /// </summary>
        public static int[] EnumerateSubKeyIds(int pid) {
            List<int> ids = new List<int>();
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `id` FROM {0} WHERE `pid` = {1} ORDER BY `name`", TABLE_NAME, pid)
                    ))
                {
                    while (dr.HasRows && dr.Read() && !dr.IsDBNull(0)) {
                        ids.Add(dr.GetInt32(0));
                    }
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true; when there is no
        /// connection the query is not run and the result is false.
        /// </summary>
        public static bool HasSubKeys(int pid) {
            return DBConnection.Instance.Connected
                   && Convert.ToBoolean(
                       DBConnection.Instance.ExecuteScalar(
                            string.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE `pid` = {1} LIMIT 1)", TABLE_NAME, pid)
                        ));
        }

        /// <summary>
        /// The path is passed as one string to the single-level overload, so it is matched as one
        /// child name of pid rather than split into segments.
        /// </summary>
        public static bool KeyExists(int pid, string path) {
            return _OpenOrCreateSubKey(pid, path, false) > 0;
        }

        /// <summary>
        /// Unlike KeyExists, this method splits the path with SplitPath and resolves it level by
        /// level, creating the missing levels when bCreate is set.
        /// </summary>
        public static int OpenOrCreateKey(int pid, string path, bool bCreate = false) {
            return _OpenOrCreateSubKey(pid, path.SplitPath(), bCreate);
        }

        /// <summary>
        /// Renames by id; RenameSubKey below selects the row by parent and old name instead.
        /// </summary>
        public static void RenameKey(int id, string newName) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    "UPDATE regkey SET `name` = @newName WHERE `id` = @id",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@newName", newName)
                    );
            }
        }

        public static void RenameSubKey(int pid, string oldName, string newName) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    "UPDATE regkey SET `name` = @newName WHERE `pid` = @pid AND `name` = @oldName",
                    new MySqlParameter("@pid", pid),
                    new MySqlParameter("@oldName", oldName),
                    new MySqlParameter("@newName", newName)
                    );
            }
        }

        /// <summary>
        /// Post-order delete: it deletes the children first (each with its own values), then this
        /// key's values, and finally the key row, so no value rows are left behind under a deleted
        /// key id.
        /// </summary>
        public static void DeleteKey(int id) {
            if (DBConnection.Instance.Connected) {                    
                // recurse and delete subkeys
                foreach (var subid in _EnumerateSubKeyIds(id)) {
                    DeleteKey(subid);
                }
                
                // delete all the values
                DAORegValues.DeleteValues(id);
                
                // delete the key now that all of the above is done
                _DeleteKey(id);
            }
        }

        /// <summary>
        /// Like KeyExists, this resolves subkeyPath as a single child name of pid and deletes only
        /// when the lookup finds an id greater than 0.
        /// </summary>
        public static void DeleteSubKey(int pid, string subkeyPath) {
            var subkeyId = _OpenOrCreateSubKey(pid, subkeyPath, false);
            if (subkeyId > 0) {
                DeleteKey(subkeyId);
            }
        }

        /// <summary>
        /// Roots live under pid 0 with the uid in braces; for example, uid 7 becomes the name
        /// "{7}".
        /// </summary>
        public static int OpenOrCreateRoot(int uid, bool create = false)
        {
            return _OpenOrCreateSubKey(0, "{" +uid.ToString()+"}", create);
        }
        
        public static int OpenOrCreateRoot(string name, bool create = false) {
            return _OpenOrCreateSubKey(0, "{" +name+"}", create);
        }

        public static void DeleteRoot(int uid) {
            var keyId = OpenOrCreateRoot(uid, false);
            if (keyId > 0) {
                DeleteKey(keyId);
            }
        }

        public static void DeleteRoot(string name) {
            DeleteKey(OpenOrCreateRoot(name));
        }

        /// <summary>
        /// A key is never made its own parent; the update moves the key together with its whole
        /// subtree, because the children still point to this key's id.
        /// </summary>
        public static void ChangeParentKey(int id, int newPid) {
            if (DBConnection.Instance.Connected) {
                if (id == newPid) {
                    return;
                }

                DBConnection.Instance.ExecuteCommand(
                    "UPDATE regkey SET `pid` = @newPid WHERE `id` = @id",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@newPid", newPid)
                    );
            }
        }

        /// <summary>
        /// Re-parents all direct children of oldPid in a single statement; their own descendants
        /// follow them because they stay linked by id.
        /// </summary>
        public static void MoveSubKeys(int oldPid, int newPid) {
            if (DBConnection.Instance.Connected) {
                if (oldPid == newPid) {
                    return;
                }

                DBConnection.Instance.ExecuteCommand(
                    "UPDATE regkey SET `pid` = @newPid WHERE `pid` = @oldPid",
                    new MySqlParameter("@oldPid", oldPid),
                    new MySqlParameter("@newPid", newPid)
                    );
            }
        }
    }
}
