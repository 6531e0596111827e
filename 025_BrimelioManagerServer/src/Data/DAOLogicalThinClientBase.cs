/*
 * Reads and writes the logical_client table, which maps client ids to group ids with a dynamic
 * flag, and joins it to the client table for platform, agent and IP lookups. Every method first
 * checks DBConnection.Instance.Connected and, when disconnected, returns an empty list, false or
 * 0, or does nothing. Group 0 acts as the root: Insert adds a root row only when no non-dynamic
 * row for the id exists in any group, and the hideGroupedRootEntries option lets listings and
 * Count skip root ids that also sit in another group. Insert, Move and the Exists overloads work
 * together so that re-adding or moving a client updates or removes rows instead of adding
 * duplicate id and group pairs.
 */
using Brimelio.Manager.Common;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Text;

namespace Brimelio.Manager.Server.Data
{
    public class DAOLogicalThinClientBase
    {
        /// <summary>
        /// Most statements use this constant, but the listing queries, ResolveClientEntries'
        /// INSERT, ClearDynamicEntries() and Exists(string, bool) write logical_client out
        /// directly, so a rename has to touch both.
        /// </summary>
        public const string TABLE_NAME = "logical_client";

        /// <summary>
        /// Get a list of Id's of thin clients, belonging to the group.
        /// </summary>
        /// <param name="grpid"></param>
        /// <returns></returns>
        public static List<string> GetClientIdList(int grpid, ClientPlatform? platformToFilter = null, AgentType? agentType = null, bool hideGroupedRootEntries = false)
        {
            var list = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                // The SELECT is built in steps: the source table (plain or deduplicated), the join
                // to client, then optional AND filters appended to the WHERE clause.
                var queryStr = new StringBuilder($"\nSELECT t1.`id`");
                // Hiding only applies to the root group; with id A in group 0 and in group 3,
                // COUNT is 2, so A is left out of the root listing.
                if (grpid == 0 & hideGroupedRootEntries)
                {
                    // Excludes any client with the same id appearing more than once
                    queryStr.Append($"\nFROM (SELECT * FROM logical_client GROUP BY `id` HAVING COUNT(`id`) = 1) AS t1");
                }
                else
                {
                    queryStr.Append($"\nFROM logical_client AS t1");
                }
                // A logical row with no matching client row gives NULL for t2.`id`, and NULL
                // compared with 'unknown' is not true, so only ids also present in client are
                // returned.
                queryStr.Append($"\nLEFT JOIN client AS t2 ON t1.`id` = t2.`id`" +
                                $"\nWHERE t1.`grpid` = {grpid} AND t2.`id` != 'unknown'");
                // Null and the zero enum value both mean no platform filter; otherwise the enum is
                // written into the SQL as its integer value.
                if (platformToFilter != null && platformToFilter != 0)
                {
                    queryStr.Append($"\nAND t2.`platform` = {(int)platformToFilter}");
                }
                // The agent filter follows the same rule: null or zero leaves it out.
                if (agentType != null && agentType != 0)
                {
                    queryStr.Append($"\nAND t2.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(queryStr.ToString()))
                {
                    // An empty result gives an empty list; Read returning false ends the loop once
                    // the rows run out.
                    while (reader.HasRows && reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Runs the same query as GetClientIdList but returns whole logical_client rows as
        /// LogicalClient objects.
        /// </summary>
        public static List<LogicalClient> GetLogicalClientList(int grpid, ClientPlatform? platformToFilter = null, AgentType? agentType = null, bool hideGroupedRootEntries = false)
        {
            var list = new List<LogicalClient>();
            if (DBConnection.Instance.Connected)
            {
                var queryStr = new StringBuilder($"\nSELECT t1.*");
                if (grpid == 0 & hideGroupedRootEntries)
                {
                    // hides root entries with the same ids as those nested in any groups
                    queryStr.Append($"\nFROM (SELECT * FROM logical_client GROUP BY `id` HAVING COUNT(`id`) = 1) AS t1");
                }
                else
                {
                    queryStr.Append($"\nFROM logical_client AS t1");
                }
                queryStr.Append($"\nLEFT JOIN client AS t2 ON t1.`id` = t2.`id`" +
                                $"\nWHERE t1.`grpid` = {grpid} AND t2.`id` != 'unknown'");
                if (platformToFilter != null && platformToFilter != 0)
                {
                    queryStr.Append($"\nAND t2.`platform` = {(int)platformToFilter}");
                }
                if (agentType != null && agentType != 0)
                {
                    queryStr.Append($"\nAND t2.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(queryStr.ToString()))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Columns are read by position, so this relies on logical_client's column
                        // order being id, grpid, dynamic, the order Insert names them in.
                        list.Add(new LogicalClient(reader.GetString(0), reader.GetInt32(1), reader.GetBoolean(2)));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Unlike the two listings above there is no 'unknown' filter, so logical rows without a
        /// client row still join and yield the NULL rows handled below.
        /// </summary>
        public static List<string> GetIpAddressList(int grpid, bool hideGroupedRootEntries = false)
        {
            var list = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                var queryStr = new StringBuilder($"\nSELECT DISTINCT(t2.`lastip`)");
                if (grpid == 0 & hideGroupedRootEntries)
                {
                    // Excludes any client with the same id appearing more than once
                    queryStr.Append($"\nFROM (SELECT * FROM logical_client GROUP BY `id` HAVING COUNT(`id`) = 1) AS t1");
                }
                else
                {
                    queryStr.Append($"\nFROM logical_client AS t1");
                }
                queryStr.Append($"\nLEFT JOIN client AS t2 ON t1.`id` = t2.`id`" +
                                $"\nWHERE t1.`grpid` = {grpid}" +
                                $"\nORDER BY t2.`lastip`\n");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(queryStr.ToString()))
                {
                    if (reader.HasRows)
                    {
                        // MySQL sorts NULL first in ascending order; a client with no lastip
                        // (or no client row) gives a NULL row, which is skipped.
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(0))
                                list.Add(reader.GetString(0));
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Insert a new thin client Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="grpid"></param>
        public static void Insert(string id, int grpid = 0, bool @dynamic = false)
        {
            if (DBConnection.Instance.Connected &&
                !string.IsNullOrWhiteSpace(id) &&
                !id.Equals("unknown", StringComparison.OrdinalIgnoreCase))
            {
                // Negative group ids are clamped to the root group 0.
                grpid = grpid >= 0 ? grpid : 0;
                if (grpid == 0)
                {
                    // For the root, the id is added only when no non-dynamic row for it exists in
                    // any group; with A already in group 5, Insert("A") adds nothing.
                    if (!Exists(id))
                    {
                        // INSERT IGNORE turns a duplicate-key error into a no-op instead of an
                        // exception.
                        DBConnection.Instance.ExecuteInsert($"INSERT IGNORE INTO {TABLE_NAME} (`id`, `grpid`, `dynamic`) VALUES(@id, @grpid, @dynamic)",
                            new MySqlParameter("@id", id),
                            new MySqlParameter("@grpid", grpid),
                            new MySqlParameter("@dynamic", @dynamic));
                    }
                }
                else if (grpid > 0)
                {
                    // Exists is scoped to this group and counts dynamic rows only when the new row
                    // is dynamic, so a dynamic insert over a static row takes the UPDATE branch
                    // and sets the flag, while a static insert beside a dynamic row takes the
                    // INSERT IGNORE path.
                    if (!Exists(id, grpid, @dynamic))
                    {
                        DBConnection.Instance.ExecuteInsert($"INSERT IGNORE INTO {TABLE_NAME} (`id`, `grpid`, `dynamic`) VALUES(@id, @grpid, @dynamic)",
                            new MySqlParameter("@id", id),
                            new MySqlParameter("@grpid", grpid),
                            new MySqlParameter("@dynamic", @dynamic));
                    }
                    else
                    {
                        // Update dynamic if already exists
                        DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `dynamic` = @dynamic WHERE `id` = @id AND `grpid` = @grpid",
                            new MySqlParameter("@id", id),
                            new MySqlParameter("@grpid", grpid),
                            new MySqlParameter("@dynamic", @dynamic));
                    }
                }
            }
        }

        public static void Insert(LogicalClient client)
        {
            // Delegates to the field-based overload, so the same clamping and existence rules
            // apply.
            Insert(client.Id, client.GroupId, client.Dynamic);
        }

        /// <summary>
        /// Update a new thin client Id
        /// </summary>
        /// <param name="oldId"></param>
        /// <param name="newId"></param>
        public static void UpdateId(string oldId, string newId)
        {
            if (DBConnection.Instance.Connected)
            {
                // With no group id, every row with oldId is renamed, in all groups.
                DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `id` = @newId WHERE `id` = @oldId",
                    new MySqlParameter("@oldId", oldId),
                    new MySqlParameter("@newId", newId));
            }
        }

        public static void UpdateId(string oldId, int grpid, string newId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Renames only the row in the given group.
                DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `id` = @newId WHERE `id` = @oldId AND `grpid` = @grpid",
                    new MySqlParameter("@oldId", oldId),
                    new MySqlParameter("@grpid", grpid),
                    new MySqlParameter("@newId", newId));
            }
        }

        public static void Move(string id, int grpid, int ngrpid)
        {
            // Moving to the same group does nothing.
            if (DBConnection.Instance.Connected && grpid != ngrpid)
            {
                // update or delete based on whether it already exists in the db
                if (Exists(id, ngrpid) && Exists(id, grpid))
                {
                    // When the id already has a non-dynamic row in the target group, the source
                    // row is deleted instead of updated, so no duplicate row for the id and ngrpid
                    // appears.
                    Delete(id, grpid);
                }
                else
                {
                    // Otherwise the source row is re-pointed to the new group; a dynamic row in
                    // the target does not count for Exists, so it also leads here, and if nothing
                    // matches id and grpid no row changes.
                    DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `grpid` = @ngrpid WHERE `id` = @id AND `grpid` = @grpid",
                    new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid), new MySqlParameter("@ngrpid", ngrpid));
                }
            }
        }

        public static void Delete(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = @grpid",
                    new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid));
            }
        }

        /// <summary>
        /// Delete a thin client Id
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(string id)
        {
            // Removes the id from every group, root included.
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = @id",
                    new MySqlParameter("@id", id));

        }

        public static bool IsDynamic(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `dynamic` FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = @grpid",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@grpid", grpid)))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return ConfigBool.IsTrue(reader.GetInt32(0));
                    }
                }
            }
            // Reached when disconnected or when no row matches the id and group.
            return false;
        }

        
        /// <summary>
        /// Resolves all the thin client entries in clients- and connections table and moves them to the thin clients tables
        /// </summary>
        public static void ResolveClientEntries()
        {
            if (DBConnection.Instance.Connected)
            {
                // The first statement gives every client id lacking a logical_client row a new row
                // with column defaults for grpid and dynamic; the second then deletes client rows
                // with id 'Unknown' together with any matching logical rows, including the one the
                // first statement just made, and the LEFT JOIN lets the client row go even when no
                // logical row exists.
                DBConnection.Instance.ExecuteCommand($@"
INSERT IGNORE INTO logical_client (`id`)
SELECT t1.`id` FROM client AS t1
LEFT JOIN {TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t2.`id` IS NULL;

DELETE t1, t2 FROM client AS t1
LEFT JOIN {TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t1.`id` = 'Unknown';
");
            }
        }

        public static void ClearDynamicEntries()
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes dynamic rows from every group; the overload below limits this to one
                // group.
                DBConnection.Instance.ExecuteCommand($"DELETE FROM logical_client WHERE `dynamic` = 1");
            }
        }

        /// <summary>
        /// Remove dynamic group entries only from specified group id.
        /// </summary>
        /// <param name="grpid"></param>
        public static void ClearDynamicEntries(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `grpid` = {grpid} AND `dynamic` = 1");
            }
        }

        public static void ClearGroup(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes every row of the group, static and dynamic alike.
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `grpid` = {grpid}");
            }
        }

        /// <summary>
        /// Looks across all groups, counting dynamic rows only when includingDynamic is true;
        /// SELECT EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
        /// </summary>
        public static bool Exists(string id, bool includingDynamic = false)
        {
            if (DBConnection.Instance.Connected)
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1 FROM logical_client WHERE `id` = @id
    {(includingDynamic ? "" : " AND NOT `dynamic` = 1")}
    LIMIT 1)
", new MySqlParameter("@id", id)));
            return false;
        }

        /// <summary>
        /// Same check, limited to one group.
        /// </summary>
        public static bool Exists(string id, int grpid, bool includingDynamic = false)
        {
            if (DBConnection.Instance.Connected)
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = {grpid}
    {(includingDynamic ? "" : " AND NOT `dynamic` = 1")}
    LIMIT 1)
", new MySqlParameter("@id", id)));
            return false;
        }

        // used for checking whether a client has already been added as a dynamic group
        public static bool DynamicExists(string id, int grpid)
        {
            // Counterpart of Exists that matches dynamic rows only.
            if (DBConnection.Instance.Connected)
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = {grpid}
    AND `dynamic` = 1
    LIMIT 1)
", new MySqlParameter("@id", id)));
            return false;
        }

        public static int Count(int grpid, bool hideGroupedRootEntries = false)
        {
            object obj = null;
            if (DBConnection.Instance.Connected)
            {
                // Uses the same once-only derived table as the listings, so root ids that also
                // appear in another group are not counted.
                if (grpid == 0 & hideGroupedRootEntries)
                {
                    // Excludes any client with the same id appearing more than once
                    obj = DBConnection.Instance.ExecuteScalar($@"
SELECT COUNT(*)
FROM (SELECT * FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) = 1) AS t1
WHERE t1.`grpid` = {grpid}
");
                }
                else
                {
                    obj = DBConnection.Instance.ExecuteScalar($"SELECT COUNT(*) FROM {TABLE_NAME} WHERE `grpid` = {grpid}");
                }
                // A NULL scalar falls through to the 0 returned below.
                if (!Convert.DBNull.Equals(obj))
                {
                    return Convert.ToInt32(obj);
                }
            }
            return 0;
        }

        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // Empties the whole table, across all groups, through DBConnection's truncate
                // helper.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
