/*
 * Stores a tree of registry-style keys in the regkey table, where each row has an id, a parent id
 * (pid) and a name, and root keys hang under pid 0 with a name wrapped in braces.
 * Backslash-separated paths are resolved one level at a time by the private _OpenOrCreateSubKey
 * overloads, which can insert missing levels. Recursive walks over pid build id-to-path maps, copy
 * subtrees (handing value copies to DAORegValues) and delete subtrees, removing values before key
 * rows. Each operation checks DBConnection.Instance.Connected first and yields -1, an empty
 * collection, false or no action when it is not connected.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    internal static class DAORegKeyExtensions
    {
        /// <summary>
        /// Splits on backslashes and drops empty segments, so "\A\\B\" gives ["A","B"]. A null or
        /// whitespace string, which the extension call accepts, gives an empty array, and
        /// _OpenOrCreateSubKey answers that with -1.
        /// </summary>
        public static string[] SplitPath(this string path)
        {
            return string.IsNullOrWhiteSpace(path) ? new string[0] : path.Split(new char[] {'\\'}, 
                                                                                StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public class DAORegKeys
    {
        const string TABLE_NAME = "regkey";

        /// <summary>
        /// Checks the table engine and, only when the RunMySqlCheck setting is on, resets the
        /// table's auto-increment; it reports success in every case.
        /// </summary>
        public static bool Init()
        {
            DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
            if (Settings.MgrSettings.Instance.RunMySqlCheck)
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME, "BrimelioMgr");
            return true;
        }

        /// <summary>
        /// INSERT IGNORE makes MySQL skip a row that would raise an error such as a duplicate key
        /// rather than fail the statement. The result is whatever ExecuteInsert yields, or -1 when
        /// not connected.
        /// </summary>
        static int _InsertSubKey(int pid, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return DBConnection.Instance.ExecuteInsert(string.Concat("INSERT IGNORE INTO regkey (`pid`, `name`) ",
                                                                         "VALUES(@pid, @name)"),
                                                           new MySqlParameter("@pid", pid),
                                                           new MySqlParameter("@name", name));
            }
            return -1;
        }

        /// <summary>
        /// Looks up a direct child of pid by exact name; -1 means not connected, no such child, or
        /// a NULL id.
        /// </summary>
        static int _GetSubKey(int pid, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `id` FROM regkey WHERE `pid` = @pid AND `name` = @name",
                                                                                    new MySqlParameter("@pid", pid),
                                                                                    new MySqlParameter("@name", name)))
                {
                    if (reader != null && reader.HasRows && reader.Read() && !reader.IsDBNull(0))
                        return reader.GetInt32(0);
                }
            }
            return -1;
        }

        /// <summary>
        /// Falls back to the literal "Default" when disconnected or when no row has this id, so a
        /// missing key reads the same as one named Default.
        /// </summary>
        static string _GetSubKeyName(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `name` FROM {0} WHERE `id` = {1}", TABLE_NAME, id)))
                {
                    if (reader != null && reader.HasRows && reader.Read() && !reader.IsDBNull(0))
                        return reader.GetString(0);
                }
            }
            return "Default";
        }

        /// <summary>
        /// Single-level step: returns the existing child's id, inserts the child only when bCreate
        /// is true, and otherwise gives -1. The name is one segment, so a string containing
        /// backslashes is matched literally, not split.
        /// </summary>
        static int _OpenOrCreateSubKey(int pid, string name, bool bCreate = false)
        {
            int subkeyid = -1;
            if (DBConnection.Instance.Connected)
            {
                if (((subkeyid = _GetSubKey(pid, name)) == -1) && bCreate)
                    subkeyid = _InsertSubKey(pid, name);
            }
            return subkeyid;
        }

        /// <summary>
        /// Walks the path from pid one segment at a time, using each found id as the next parent.
        /// For example, pid 5 and path ["A","B"] finds A under 5 (say id 12), then B under 12 (say
        /// id 30), and returns 30. A null or empty path, or any blank segment, returns -1 with no
        /// query, and the first level that is neither found nor created stops the walk with -1.
        /// </summary>
        static int _OpenOrCreateSubKey(int pid, IEnumerable<string> path, bool bCreate = false)
        {
            int subkeyid = pid;
            if (DBConnection.Instance.Connected && (path != null) && path.Any()
                && path.All(p => !string.IsNullOrWhiteSpace(p)))
            {
                foreach (string subkey in path)
                {
                    if ((subkeyid = _OpenOrCreateSubKey(subkeyid, subkey, bCreate)) == -1)
                        break;
                }
                return subkeyid;
            }
            return -1;
        }

        /// <summary>
        /// Removes only this row; DeleteKey deletes children and values before calling this.
        /// </summary>
        static void _DeleteKey(int id)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(String.Format("DELETE FROM {0} WHERE `id` = {1}", TABLE_NAME, id));
        }

        /// <summary>
        /// Direct children only; the loop stops at the first NULL id instead of skipping it.
        /// </summary>
        static List<int> _EnumerateSubKeyIds(int pid)
        {
            List<int> keys = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `id` FROM {0} WHERE `pid` = {1}", TABLE_NAME, pid)))
                {
                    while ((reader != null) && reader.HasRows && reader.Read() && !reader.IsDBNull(0))
                        keys.Add(reader.GetInt32(0));
                }
            }
            return keys;
        }

        /// <summary>
        /// Direct children with their names. Unlike _EnumerateSubKeyIds, a row with a NULL id or
        /// name is skipped and reading continues. Rows are buffered into a list, so the reader is
        /// closed before callers recurse and issue more queries.
        /// </summary>
        static IEnumerable<Tuple<int, string>> _EnumerateSubKeys(int pid)
        {
            List<Tuple<int, string>> keys = new List<Tuple<int, string>>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `id`, `name` FROM {0} WHERE `pid` = {1}", TABLE_NAME, pid)))
                {
                    while ((reader != null) && reader.HasRows && reader.Read())
                    {
                        if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                            keys.Add(new Tuple<int, string>(reader.GetInt32(0), reader.GetString(1)));
                    }
                }
            }
            return keys;
        }

        /// <summary>
        /// Depth-first walk that adds each descendant of pid to map as id -&gt; path relative to
        /// the starting key, with names joined by backslashes. A path already present as a value is
        /// not added again, but its subtree is still walked. For example, a child A (id 8) with its
        /// own child B (id 9) gives {8: "A", 9: "A\B"}.
        /// </summary>
        public static void GetSubKeyMap(string parentPath, Dictionary<int, string> map, int pid)
        {
            string subKeyPath = String.Empty;
            if (DBConnection.Instance.Connected)
            {
                foreach (var subkey in _EnumerateSubKeys(pid))
                {
                    subKeyPath = (string.IsNullOrWhiteSpace(parentPath) ? subkey.Item2 : (parentPath + "\\" + subkey.Item2));
                    if (!map.ContainsValue(subKeyPath))
                        map.Add(subkey.Item1, subKeyPath);
                    GetSubKeyMap(subKeyPath, map, subkey.Item1);
                }
            }
        }

        /// <summary>
        /// The starting key itself is not in the result, only its descendants, with paths relative
        /// to it.
        /// </summary>
        public static Dictionary<int, string> GetSubKeyMap(int id)
        {
            var map = new Dictionary<int, string>();
            GetSubKeyMap(null, map, id);
            return map;
        }

        /// <summary>
        /// An excluded key is skipped together with its whole subtree. Exclusions are consulted
        /// when the collection holds at least one entry.
        /// </summary>
        public static void GetSubKeyMap(string parentPath, Dictionary<int, string> map, int pid, RegistryExclusionCollection exclusions)
        {
            string subKeyPath = String.Empty;
            if (DBConnection.Instance.Connected)
            {
                foreach (var subkey in _EnumerateSubKeys(pid))
                {
                    subKeyPath = (string.IsNullOrWhiteSpace(parentPath) ? subkey.Item2 : (parentPath + "\\" + subkey.Item2));
                    // Exclusions are matched against the path relative to the key where the walk
                    // started, so their key paths have to be written on that base.
                    if ((exclusions == null) || (exclusions.Count < 1) || !exclusions.ShouldExcludeKey(subKeyPath))
                    {
                        if (!map.ContainsValue(subKeyPath))
                            map.Add(subkey.Item1, subKeyPath);
                        GetSubKeyMap(subKeyPath, map, subkey.Item1, exclusions);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves subkeyPath under pid without creating anything, then puts that key itself in
        /// the map under subkeyPath and walks below it. Every path in the result, and every path
        /// checked against exclusions, therefore starts with subkeyPath. A blank path or a missing
        /// key gives an empty map, since the &gt; 0 test treats both 0 and -1 as not found.
        /// </summary>
        public static Dictionary<int, string> GetSubKeyMap(int pid, string subkeyPath, RegistryExclusionCollection exclusions)
        {
            var map = new Dictionary<int, string>();
            int subkeyId = _OpenOrCreateSubKey(pid, subkeyPath.SplitPath());
            if (subkeyId > 0)
            {
                map.Add(subkeyId, subkeyPath);
                GetSubKeyMap(subkeyPath, map, subkeyId, exclusions);
            }
            return map;
        }

        /// <summary>
        /// Recursive copy: the values of srcId are copied first, then each named child is found or
        /// created under destId by name and copied in turn. overwrite only decides whether existing
        /// destination values are replaced; existing destination keys are reused and keys found
        /// only at the destination are left alone. Equal ids are ignored, which stops a key from
        /// being copied onto itself.
        /// </summary>
        public static void DuplicateSubKeys(int srcId, int destId, bool overwrite)
        {
            if (DBConnection.Instance.Connected && srcId != destId)
            {
                DAORegValues.DuplicateValues(srcId, destId, overwrite);
                foreach (var subkey in _EnumerateSubKeys(srcId))
                {
                    if (subkey != null && !string.IsNullOrWhiteSpace(subkey.Item2))
                    {
                        int destSubKeyId = _OpenOrCreateSubKey(destId, subkey.Item2, true);
                        DuplicateSubKeys(subkey.Item1, destSubKeyId, overwrite);
                    }
                }
            }
        }
        
        /// <summary>
        /// Flattens the source tree with GetSubKeyMap(idsrc) and treats each relative path
        /// separately. The path is recreated under iddst with creation on, then its values are
        /// copied with that path's value exclusions. Because each level is created as needed, the
        /// order of map entries does not matter. The map holds descendants only, so values stored
        /// directly on idsrc are not copied here, and each key is tested by ShouldExcludeKey on its
        /// own path rather than by pruning during the walk.
        /// </summary>
        public static void DuplicateSubKeys(int idsrc, int iddst, bool overwrite, RegistryExclusionCollection exclusions)
        {
            int subKeyIdDst = -1;
            if (DBConnection.Instance.Connected && idsrc != iddst)
            {
                var keys = GetSubKeyMap(idsrc);
                ServerLog.LogDebug(string.Format("Map size : {0}", keys.Count));
                foreach (var subkey in keys)
                {
                    // A blank path shares the else branch and so is logged as excluded too.
                    if (!string.IsNullOrWhiteSpace(subkey.Value) && !exclusions.ShouldExcludeKey(subkey.Value))
                    {
                        if ((subKeyIdDst = _OpenOrCreateSubKey(iddst, subkey.Value.SplitPath(), true)) > 0)
                        {
                            DAORegValues.DuplicateValues(subkey.Key, subKeyIdDst, overwrite,
                                                         exclusions.GetValueExclusions(subkey.Value));
                        }
                    }
                    else
                    {
                        ServerLog.LogWarning("Excluding Key: [" + subkey.Value + "]");
                    }
                }
            }
        }

        /// <summary>
        /// Names of direct children sorted by name; reading stops at the first NULL name.
        /// </summary>
        public static List<string> EnumerateSubKeys(int pid)
        {
            List<string> keys = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `name` FROM {0} WHERE `pid` = {1} ORDER BY `name`", TABLE_NAME, pid)))
                {
                    while ((reader != null) && reader.HasRows && reader.Read() && !reader.IsDBNull(0))
                        keys.Add(reader.GetString(0));
                }
            }
            return keys;
        }

        /// <summary>
        /// Ordered by name, the same as EnumerateSubKeys.
        /// </summary>
        public static int[] EnumerateSubKeyIds(int pid)
        {
            List<int> subKeys = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `id` FROM {0} WHERE `pid` = {1} ORDER BY `name`", TABLE_NAME, pid)))
                {
                    while ((reader != null) && reader.HasRows && reader.Read() && !reader.IsDBNull(0))
                        subKeys.Add(reader.GetInt32(0));
                }
            }
            return subKeys.ToArray();
        }

        /// <summary>
        /// EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
        /// </summary>
        public static bool HasSubKeys(int pid)
        {
            if (DBConnection.Instance.Connected)
            {
                var result = DBConnection.Instance.ExecuteScalar(String.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE `pid` = {1} LIMIT 1)", TABLE_NAME, pid));
                return Convert.ToBoolean(result);
            }
            return false;
        }

        /// <summary>
        /// The path goes in as a single name, not split on backslashes, so only a direct child of
        /// pid is checked; OpenOrCreateKey is the call that splits multi-level paths.
        /// </summary>
        public static bool KeyExists(int pid, string path)
        {
            return (_OpenOrCreateSubKey(pid, path, false) > 0);
        }

        /// <summary>
        /// Splits path and resolves it level by level from pid, inserting every missing level when
        /// bCreate is true. A blank path returns -1 rather than pid.
        /// </summary>
        public static int OpenOrCreateKey(int pid, string path, bool bCreate = false)
        {
            return _OpenOrCreateSubKey(pid, path.SplitPath(), bCreate);
        }

        /// <summary>
        /// Renames by id, whatever the key's parent.
        /// </summary>
        public static void RenameKey(int id, string newName)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE regkey SET `name` = @newName WHERE `id` = @id",
                                                     new MySqlParameter("@id", id),
                                                     new MySqlParameter("@newName", newName));
            }
        }

        /// <summary>
        /// Renames the direct child of pid called oldName; no row changes if there is no such
        /// child.
        /// </summary>
        public static void RenameSubKey(int pid, string oldName, string newName)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE regkey SET `name` = @newName WHERE `pid` = @pid AND `name` = @oldName",
                                                     new MySqlParameter("@pid", pid),
                                                     new MySqlParameter("@oldName", oldName),
                                                     new MySqlParameter("@newName", newName));
            }
        }

        /// <summary>
        /// Depth first: each child subtree is deleted before this key's values and then its own
        /// row, so all descendants are gone before their parent row.
        /// </summary>
        public static void DeleteKey(int id)
        {
            if (DBConnection.Instance.Connected)
            {
                foreach (int subkey in _EnumerateSubKeyIds(id))
                    DeleteKey(subkey);
                DAORegValues.DeleteValues(id);
                _DeleteKey(id);
            }
        }

        /// <summary>
        /// subkeyPath is matched as one child name under pid, not split into levels, and nothing is
        /// deleted when it is not found.
        /// </summary>
        public static void DeleteSubKey(int pid, string subkeyPath)
        {
            int id = 0;
            if ((id = _OpenOrCreateSubKey(pid, subkeyPath)) > 0)
                DeleteKey(id);
        }

        /// <summary>
        /// Root keys sit under pid 0 with the name in braces, so uid 42 becomes "{42}".
        /// </summary>
        public static int OpenOrCreateRoot(int uid, bool create = false)
        {
            return _OpenOrCreateSubKey(0, ("{" + uid.ToString() + "}"), create);
        }

        /// <summary>
        /// Uses the same braces rule, so the name "42" maps to the same root as uid 42.
        /// </summary>
        public static int OpenOrCreateRoot(string name, bool create = false)
        {
            return _OpenOrCreateSubKey(0, ("{" + name + "}"), create);
        }
        
        /// <summary>
        /// Deletes only when the root is found (id &gt; 0). create stays false, so a missing root
        /// is not created just to be deleted.
        /// </summary>
        public static void DeleteRoot(int uid)
        {
            int id = OpenOrCreateRoot(uid);
            if (id > 0)
                DeleteKey(id);
        }

        public static void DeleteRoot(string name)
        {
            DeleteKey(OpenOrCreateRoot(name));
        }

        /// <summary>
        /// Reparents one key, and its subtree moves with it because children point at it by id. The
        /// only case refused is making a key its own parent.
        /// </summary>
        public static void ChangeParentKey(int id, int newPid)
        {
            if (DBConnection.Instance.Connected && id != newPid)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE regkey SET `pid` = @newPid WHERE `id` = @id",
                                                     new MySqlParameter("@id", id),
                                                     new MySqlParameter("@newPid", newPid));
            }
        }

        /// <summary>
        /// Moves all direct children of oldPid under newPid in one statement; deeper levels follow
        /// because they still point at their own parents.
        /// </summary>
        public static void MoveSubKeys(int oldPid, int newPid)
        {
            if (DBConnection.Instance.Connected && oldPid != newPid)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE regkey SET `pid` = @newPid WHERE `pid` = @oldPid",
                                                     new MySqlParameter("@oldPid", oldPid),
                                                     new MySqlParameter("@newPid", newPid));
            }
        }
    }
}
