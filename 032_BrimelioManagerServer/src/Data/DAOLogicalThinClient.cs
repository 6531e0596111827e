/*
 * Keeps the logical_client table, which holds one (id, grpid, dynamic) row for each group a client
 * id belongs to, and answers most group-scoped client queries from it. Init creates or checks the
 * table, loads the SQL scripts for the exception log, the group-matching function and the
 * population procedures, and then adds missing rows through ResolveClientEntries. Insert, Move,
 * Delete and the Clear methods edit rows directly. The async Call methods hand client and group
 * population to stored procedures and, on failure, log recent rows of sp_exception_log. Readers
 * join the client, DAOWsClient, lock and group tables, share two helpers for the rule that hides
 * root rows, and sort through BuildOrderByClause.
 */
using MySqlConnector;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Models;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// All members are static and go through DBConnection.Instance. Most methods check Connected
    /// first and, when the connection is down, return an empty list, false, zero or null, so a lost
    /// connection reaches the caller as an empty result rather than an exception.
    /// </summary>
    public class DAOLogicalThinClient
    {
        /// <summary>
        /// Every statement here names the table through this constant. Its key is the pair (id,
        /// grpid), so a client holds at most one row per group. Group 0 is the group the hide-rule
        /// helpers below treat as the root when no other root is given.
        /// </summary>
        public const string TABLE_NAME = "logical_client";

        // Procedures/functions
        private const string SP_EXCEPTION_LOG = "sp_exception_log";
        /// <summary>
        /// Each name is also the suffix of the embedded script read in Init
        /// ("Brimelio.Manager.Server.DAO.&lt;name&gt;.sql"). The CALL statements spell the
        /// procedure names as literals, so changing a constant does not change what is called.
        /// </summary>
        private const string FN_CLIENT_MATCHES_GROUP_NAME = "fn_client_matches_group";
        private const string SP_POPULATE_CLIENT_NAME = "sp_populate_client";
        private const string SP_REPOPULATE_GROUP_NAME = "sp_repopulate_group";
        private const string SP_REPOPULATE_GROUPS_BATCH_NAME = "sp_repopulate_groups_batch";
        private const string SP_REPOPULATE_GROUP_TREE_NAME = "sp_repopulate_group_tree";
        private const string SP_REPOPULATE_GROUP_LINEAGE_NAME = "sp_repopulate_group_lineage";
        private const string SP_REPOPULATE_ALL_GROUPS_NAME = "sp_repopulate_all_groups";

        /// <summary>
        /// At most four sp_populate_client calls run at the same time across all clients, and
        /// further callers wait in WaitAsync. Only CallSpPopulateClientAsync takes a permit, so the
        /// group repopulation calls further down are not limited by it.
        /// </summary>
        private static readonly SemaphoreSlim _spGlobal = new SemaphoreSlim(4, 4);
        /// <summary>
        /// Maps a client id to the single population run in progress for it. Ids are compared
        /// without regard to case, so 'ABC' and 'abc' share one entry. EnqueuePopulateClientAsync
        /// adds and removes entries, while WaitForPopulateClientInFlightAsync only reads them.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<Task>> _inflight = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One row of sp_exception_log as GetStoredProcedureExceptionLogs reads it back.
        /// Parameters, StackTrace, SessionId and UserName are null when the column holds NULL. The
        /// other properties are read directly and expect a value.
        /// </summary>
        public class StoredProcedureExceptionLog
        {
            public long Id { get; set; }
            public string ProcedureName { get; set; }
            public int ErrorCode { get; set; }
            public string ErrorMessage { get; set; }
            public string ErrorState { get; set; }
            public string Parameters { get; set; }
            public string StackTrace { get; set; }
            /// <summary>
            /// Filled from created_at as the server returns it. LogRecentStoredProcedureExceptions
            /// compares this value with the local DateTime.Now.
            /// </summary>
            public DateTime CreatedAt { get; set; }
            public string SessionId { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// Initializes the Thin Client DB table.
        /// </summary>
        /// <returns><c>true</c>, if client table creation was successful, <c>false</c> if it failed.</returns>
        public static bool Init()
        {
            // Every step sits inside this one try. A failure at any point is logged and Init
            // returns false, and the steps that already ran stay applied. The table work, the
            // scripts and ResolveClientEntries run in that order on every call, not only when the
            // table is first created.
            try
            {
                // Check if the table exist...
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    // Both branches end with the same layout: the key (id, grpid) and indexes on
                    // grpid, (grpid, dynamic), (grpid, id) and (dynamic, grpid, id). CREATE TABLE
                    // IF NOT EXISTS keeps this step harmless if another process creates the table
                    // between the check and the statement.
                    string sql =
                        $@"
CREATE TABLE IF NOT EXISTS `{TABLE_NAME}` (
	`id` VARCHAR(32) NOT NULL,
	`grpid` INT NOT NULL,
	`dynamic` TINYINT(1) NOT NULL,
	PRIMARY KEY (`id`, `grpid`),
	INDEX `ix_grpid` (`grpid`),
    INDEX `ix_grpid_dynamic` (`grpid`, `dynamic`),
	INDEX `idx_logical_client_grpid_alive_id` (`grpid`, `id`),
	INDEX `idx_logical_client_dynamic_grpid` (`dynamic`, `grpid`, `id`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
";

                    DBConnection.Instance.ExecSQL(sql);
                }
                else
                {
                    // An existing table is brought into line in place, so the rows it already
                    // holds are kept. The engine is checked first, then the three columns, with
                    // dynamic given a default of 0, and then the key and the indexes.
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, DBConnection.DBEngine.InnoDB.ToString(), "BrimelioMgr");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "id", $"{DBConnection.SQLDataType.VARCHAR}(32)");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "grpid", $"{DBConnection.SQLDataType.INT}", true, "id");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(
                        TABLE_NAME,
                        "dynamic",
                        $"{DBConnection.SQLDataType.TINYINT}(1)",
                        true,
                        "0",
                        "grpid"
                    );

                    // id is an auxiliary column and must not be the only PRIMARY index
                    if (DBConnection.Instance.IndexExists(TABLE_NAME, "id", "BrimelioMgr"))
                        DBConnection.Instance.DropIndex(TABLE_NAME, "id", "BrimelioMgr");

                    // The index named id is dropped first, so the key is checked as the pair (id,
                    // grpid). That pair is what lets the same client hold one row in each of
                    // several groups.
                    DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, new string[] { "id", "grpid" });
					DBConnection.Instance.VerifyIndex(TABLE_NAME, "ix_grpid", new string[] { "grpid" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "ix_grpid_dynamic", new string[] { "grpid", "dynamic" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_logical_client_grpid_alive_id", new string[] { "grpid", "id" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_logical_client_dynamic_grpid", new string[] { "dynamic", "grpid", "id" });
                }

                    // Create exception logging infrastructure first
                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning("Creating MySQL exception logging infrastructure");


                    // The scripts run in this order: the exception log first, then
                    // fn_client_matches_group, then sp_populate_client, sp_repopulate_group,
                    // sp_repopulate_group_tree and finally sp_repopulate_groups_batch. Each
                    // resource name is built from a constant, so EmbeddedSql.Read must find a
                    // resource by exactly that name or Init fails at that step.
                    string sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{SP_EXCEPTION_LOG}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    // Create client group match function
                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning($"Creating MySQL function {FN_CLIENT_MATCHES_GROUP_NAME}");


                    sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{FN_CLIENT_MATCHES_GROUP_NAME}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    // Create population SP
                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning($"Creating MySQL stored procedure {SP_POPULATE_CLIENT_NAME}()");

                    sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{SP_POPULATE_CLIENT_NAME}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning($"Creating MySQL stored procedure {SP_REPOPULATE_GROUP_NAME}()");

                    sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{SP_REPOPULATE_GROUP_NAME}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning($"Creating MySQL stored procedure {SP_REPOPULATE_GROUP_TREE_NAME}()");

                    sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{SP_REPOPULATE_GROUP_TREE_NAME}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    if (ServerLog.DebugLogging)
                        ServerLog.LogWarning($"Creating MySQL stored procedure {SP_REPOPULATE_GROUPS_BATCH_NAME}()");

                    sqlScript = EmbeddedSql.Read($"Brimelio.Manager.Server.DAO.{SP_REPOPULATE_GROUPS_BATCH_NAME}.sql");
                    DBConnection.Instance.ExecuteCommand(sqlScript);

                    // Remove old population SP
                    if (DBConnection.Instance.StoredProcedureExists(SP_REPOPULATE_ALL_GROUPS_NAME, "BrimelioMgr"))
                        DBConnection.Instance.DropStoredProcedure(SP_REPOPULATE_ALL_GROUPS_NAME, "BrimelioMgr");

                    // Remove old lineage refresh SP from the logical client hot path
                    if (DBConnection.Instance.StoredProcedureExists(SP_REPOPULATE_GROUP_LINEAGE_NAME, "BrimelioMgr"))
                        DBConnection.Instance.DropStoredProcedure(SP_REPOPULATE_GROUP_LINEAGE_NAME, "BrimelioMgr");

                // Need to populate client entries that are currently missing...
                ResolveClientEntries();

                // Reached only after ResolveClientEntries has run, so true also means that clients
                // missing from the table have been added.
                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Clear database table contents if the connection is still attached.
        /// </summary>
        public static void Clear()
        {
            // TRUNCATE removes every membership row, whether root, static or dynamic. Nothing here
            // adds rows back, so clients stay out of every group until ResolveClientEntries or
            // Insert runs.
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }

        // -- Client related functions ---------------------------------------

        /// <summary>
        /// Checks the connection and looks for client entries that don't exist in logical and adds them.
        /// </summary>
        public static void ResolveClientEntries()
        {
            if (DBConnection.Instance.Connected)
            {
                // The first statement adds a row for each client id that has no logical_client row
                // at all. Only id is given, so grpid and dynamic fall back to their defaults; with
                // INSERT IGNORE a NOT NULL integer column without a declared default gets 0, which
                // puts such clients in the root group. The second statement deletes the client
                // 'Unknown' together with all of its membership rows.
                var sqlCommand =
                    $@"
INSERT IGNORE INTO {TABLE_NAME} (`id`)
SELECT t1.`id` FROM client AS t1
LEFT JOIN {TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t2.`id` IS NULL;

DELETE t1, t2 FROM client AS t1
LEFT JOIN {TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t1.`id` = 'Unknown';
";

                // Both statements go in one command and run in order. The clean-up therefore also
                // removes any row the INSERT has just added for 'Unknown'.
                DBConnection.Instance.ExecuteCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Removes all dynamic client entries from logical_client table.
        /// </summary>
        public static void ClearDynamicEntries()
        {
            if (DBConnection.Instance.Connected)
            {
                // Deletes the dynamic rows of every group, root included, in one statement. Static
                // rows are left untouched.
                var sqlCommand = $"DELETE FROM {TABLE_NAME} WHERE `dynamic` = 1";
                DBConnection.Instance.ExecuteCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Gets the specified client info.
        /// </summary>
        /// <returns>The client.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="grpid">Group Id.</param>
        public static ThinClient Get(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // The test on lc.grpid in the WHERE makes the LEFT JOIN to logical_client behave
                // as an inner join. A client that exists but has no row in grpid therefore gives
                // no result, and the method returns null. grpId and grpName come from the joined
                // group row, so they are NULL when no group row has that id.
                var sql = $@"
SELECT cl.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lck.`name` AS `lockId`, grp.`id` AS `grpId`, grp.`name` AS `grpName`
FROM {DAOThinClient.TABLE_NAME} AS cl
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON cl.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lck ON cl.`id` = lck.`name`
LEFT JOIN {TABLE_NAME} AS lc ON cl.`id` = lc.`id`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE cl.`id` = @id AND lc.`grpid` = @grpid";

                var param1 = new MySqlParameter("@id", id);
                var param2 = new MySqlParameter("@grpid", grpid);

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, param1, param2))
                {
                    // Only the first row is read and passed to ReadClientData with false as its
                    // second argument. Any further rows produced by the joins are ignored.
                    if (rdr != null && rdr.HasRows)
                    {
                        if (rdr.Read())
                        {
                            return DAOThinClient.ReadClientData(rdr, false);
                        }
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Determines if id is in logical_client table.
        /// </summary>
        /// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        /// <param name="id">Identifier.</param>
        public static bool Exists(string id, bool includingDynamic = false)
        {
            if (DBConnection.Instance.Connected)
            {
                // SELECT EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true.
                // With includingDynamic false, dynamic rows are ignored, so a client whose only
                // row is (A, 5, dynamic) reads as absent. It reads as present only when
                // includingDynamic is true.
                var sql = $@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME} WHERE `id` = @id
    {(includingDynamic ? "" : " AND NOT `dynamic` = 1")}
    LIMIT 1)
";
                var scalar = DBConnection.Instance.ExecuteScalar(sql, new MySqlParameter("@id", id));

                return Convert.ToBoolean(scalar);
            }

            return false;
        }

        /// <summary>
        /// Determines if id is in logical_client table for the specified grpId.
        /// </summary>
        /// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="grpid">Group Id</param>
        public static bool Exists(string id, int grpid, bool includingDynamic = false)
        {
            if (DBConnection.Instance.Connected)
            {
                // grpid is an int and goes straight into the text, while id stays a parameter. The
                // dynamic rule is the same as in the overload above, but the check covers one
                // group only.
                var sql = $@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = {grpid}
    {(includingDynamic ? "" : " AND NOT `dynamic` = 1")}
    LIMIT 1)
";
                var scalar = DBConnection.Instance.ExecuteScalar(sql, new MySqlParameter("@id", id));

                return Convert.ToBoolean(scalar);
            }

            return false;
        }

        /// <summary>
        /// Determines if id is in logical_client table for the specified grpId and is dynamic.
        /// </summary>
        /// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="grpid">Group Id</param>
        public static bool DynamicExists(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // Checks the opposite case of the overload above: it is true only when the row in
                // that group is flagged dynamic, so a static row in the same group gives false.
                var sql = $@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = {grpid}
    AND `dynamic` = 1
    LIMIT 1)
";
                var scalar = DBConnection.Instance.ExecuteScalar(sql, new MySqlParameter("@id", id));

                return Convert.ToBoolean(scalar);
            }

            return false;
        }

        /// <summary>
        /// Inserts the client id into logical_client table.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public static void Insert(string id, int grpid = 0, bool dynamic = false)
        {
            // Blank ids and the id 'unknown', in any letter case, are skipped without an error.
            // This keeps Insert in line with the 'Unknown' clean-up in ResolveClientEntries.
            if (DBConnection.Instance.Connected && !string.IsNullOrWhiteSpace(id) && !id.Equals("unknown", StringComparison.OrdinalIgnoreCase))
            {
                // Negative group ids are folded into the root group, so Insert(id, -3) behaves
                // exactly like Insert(id, 0).
                grpid = grpid >= 0 ? grpid : 0;
                var sql = string.Empty;

                if (grpid == 0)
                {
                    // A root row is added only when the client has no static row in any group. A
                    // client static in group 5 gets no root row. A client whose only row is
                    // dynamic in group 5 does get a root row.
                    if (!Exists(id))
                    {
                        sql = $"INSERT IGNORE INTO {TABLE_NAME} (`id`, `grpid`, `dynamic`) VALUES(@id, @grpid, @dynamic)";
                        // INSERT IGNORE turns a key clash into a no-op. If the client already has
                        // a dynamic root row, Exists(id) skipped that row, the insert then clashes
                        // on (id, 0), and the existing row keeps its dynamic flag.
                        DBConnection.Instance.ExecuteInsert(sql, new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid), new MySqlParameter("@dynamic", dynamic));
                    }
                }
                else if (grpid > 0)
                {
                    // Any existing row in the group, static or dynamic, counts as a match. On a
                    // match the existing row's flag is overwritten instead of adding a second row,
                    // which the (id, grpid) key would refuse.
                    if (!Exists(id, grpid, true))
                    {
                        sql = $"INSERT IGNORE INTO {TABLE_NAME} (`id`, `grpid`, `dynamic`) VALUES(@id, @grpid, @dynamic)";
                        DBConnection.Instance.ExecuteInsert(sql, new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid), new MySqlParameter("@dynamic", dynamic));
                    }
                    else
                    {
                        // Overwrites only the flag. Insert(id, 5, false) on a dynamic row makes it
                        // static, and Insert(id, 5, true) on a static row makes it dynamic.
                        sql = $"UPDATE {TABLE_NAME} SET `dynamic` = @dynamic WHERE `id` = @id AND `grpid` = @grpid";
                        DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid), new MySqlParameter("@dynamic", dynamic));
                    }
                }
            }
        }

        /// <summary>
        /// Insert the specified logical client.
        /// </summary>
        /// <param name="client">Logical client.</param>
        public static void Insert(LogicalClient client)
        {
            // client must not be null. Its GroupId and Dynamic go through the same rules as the
            // overload above, so a negative GroupId ends up in group 0.
            Insert(client.Id, client.GroupId, client.Dynamic);
        }

        /// <summary>
        /// Updates the logical client id.
        /// </summary>
        /// <param name="oldId">Old identifier.</param>
        /// <param name="newId">New identifier.</param>
        public static void UpdateId(string oldId, string newId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Renames the client in every group in one statement. If newId already has a row
                // in a group that oldId is also in, the (id, grpid) key rejects the update.
                var sql = $"UPDATE {TABLE_NAME} SET `id` = @newId WHERE `id` = @oldId";
                DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@oldId", oldId), new MySqlParameter("@newId", newId));
            }
        }

        /// <summary>
        /// Updates the logical client id for a given grpid.
        /// </summary>
        /// <param name="oldId">Old identifier.</param>
        /// <param name="grpid">Group Id.</param>
        /// <param name="newId">New identifier.</param>
        public static void UpdateId(string oldId, int grpid, string newId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Renames only the row in grpid. After UpdateId("A", 5, "B") the client can exist
                // as A in other groups and as B in group 5.
                var sql = $"UPDATE {TABLE_NAME} SET `id` = @newId WHERE `id` = @oldId AND `grpid` = @grpid";
                DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@oldId", oldId), new MySqlParameter("@grpid", grpid), new MySqlParameter("@newId", newId));
            }
        }

        /// <summary>
        /// Moves the specified logical client to the specified group.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="grpid">Old grpid.</param>
        /// <param name="ngrpid">New grpid.</param>
        public static void Move(string id, int grpid, int ngrpid)
        {
            // Does nothing when both group ids are equal. When the client has rows in both groups,
            // the rows are merged: with (A, 3, static) and (A, 7, dynamic), Insert(A, 7) makes the
            // target row static and then (A, 3) is deleted. With a dynamic old row, only the
            // delete runs and the target row keeps its flag.
            if (DBConnection.Instance.Connected && grpid != ngrpid)
            {

                // Check if the entry already exists...
                if (Exists(id, ngrpid, true) && Exists(id, grpid, true))
                {
                    // A static row moved onto a dynamic one leaves the client static there.
                    if (Exists(id, grpid))
                        Insert(id, ngrpid);
                    // Delete the grpid entry...
                    Delete(id, grpid);
                }
                else
                {
                    // Reached when the client lacks a row in at least one of the two groups. A row
                    // found only in grpid moves to ngrpid and keeps its dynamic flag. If grpid has
                    // no row, the UPDATE matches nothing, even when ngrpid already holds one.
                    var sql = $"UPDATE {TABLE_NAME} SET `grpid` = @ngrpid WHERE `id` = @id AND `grpid` = @grpid";
                    DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid), new MySqlParameter("@ngrpid", ngrpid));
                }


            }
        }


        /// <summary>
        /// Delete the specified thin client.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public static void Delete(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes at most one row, because (id, grpid) is the key. A missing row is not
                // treated as an error.
                var sql = $"DELETE FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = @grpid";
                DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@id", id), new MySqlParameter("@grpid", grpid));
            }
        }

        /// <summary>
        /// Delete the specified logical client.
        /// </summary>
        /// <param name="id">Identifier.</param>
        public static void Delete(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes the client from every group, root included. The row in the client table
                // is not touched.
                var sql = $"DELETE FROM {TABLE_NAME} WHERE `id` = @id";
                DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Determines if the specified id is dynamic.
        /// </summary>
        /// <returns><c>true</c> if is dynamic the specified id; otherwise, <c>false</c>.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="grpid">Grpid.</param>
        public static bool IsDynamic(string id, int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // Gives false both for a static row and for no row at all, so this call cannot
                // tell those two cases apart. Exists(id, grpid, true) checks whether a row is
                // present.
                var sql = $"SELECT `dynamic` FROM {TABLE_NAME} WHERE `id` = @id AND `grpid` = @grpid";
                var param1 = new MySqlParameter("@id", id);
                var param2 = new MySqlParameter("@grpid", grpid);

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, param1, param2))
                {
                    if (rdr != null && rdr.HasRows)
                    {
                        if (rdr.Read())
                        {
                            return ConfigBool.IsTrue(rdr.GetInt32(0));
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes all dynamic client entries from logical_group table for the specified grpid.
        /// </summary>
        public static void ClearDynamicEntries(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // grpid is an int written straight into the text. Static rows of the group are
                // kept.
                var sqlCommand = $"DELETE FROM {TABLE_NAME} WHERE `grpid` = {grpid} AND `dynamic` = 1";
                DBConnection.Instance.ExecuteCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Removes all client entries from logical_group table for the specified grpid.
        /// </summary>
        public static void ClearGroup(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes every row of the group whatever its dynamic flag. The client rows and
                // the memberships in other groups stay.
                var sqlCommand = $"DELETE FROM {TABLE_NAME} WHERE `grpid` = {grpid}";
                DBConnection.Instance.ExecuteCommand(sqlCommand);
            }
        }

        /// <summary>
        /// Decides whether a group listing should use the root-only rule. (0, true, null) and (12,
        /// true, 12) give true, (12, true, null) gives false, and any call with
        /// hideGroupedRootEntries false gives false. Group 0 counts as a root even when a different
        /// effective root is passed.
        /// </summary>
        private static bool IsEffectiveRootForHideRule(int grpid, bool hideGroupedRootEntries, int? effectiveRootGroupId = null)
        {
            if (!hideGroupedRootEntries)
                return false;

            if (grpid == 0)
                return true;

            return effectiveRootGroupId.HasValue && grpid == effectiveRootGroupId.Value;
        }

        /// <summary>
        /// Names the group whose single-membership clients make up the root listing: the effective
        /// root when one is given, otherwise 0.
        /// </summary>
        private static int GetRootGroupForHideRule(int? effectiveRootGroupId = null)
        {
            return effectiveRootGroupId ?? 0;
        }

        /// <summary>
        /// Counts the number of thin client entries for the specified group.
        /// </summary>
        /// <returns>The count.</returns>
        /// <param name="grpid">Group ID.</param>
        public static int Count(int grpid, bool hideGroupedRootEntries = false, int? effectiveRootGroupId = null)
        {
            object scalarObj = null;
            if (DBConnection.Instance.Connected)
            {
                // The root-only form counts ids whose one and only row sits in the root group.
                // With A in {0}, B in {0, 5} and C in {5}, the root count is 1, for A alone. Every
                // other case is a plain count of the rows in grpid, so B also counts in group 5.
                if (IsEffectiveRootForHideRule(grpid, hideGroupedRootEntries, effectiveRootGroupId))
                {
                    var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
                    var sqlRoot = $@"
SELECT COUNT(*)
FROM (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
) AS root_only
;";

                    scalarObj = DBConnection.Instance.ExecuteScalar(sqlRoot);
                }
                else
                {
                    var sql = $"SELECT COUNT(*) FROM {TABLE_NAME} WHERE `grpid` = {grpid}";
                    scalarObj = DBConnection.Instance.ExecuteScalar(sql);
                }
                // A DBNull scalar falls through to the default of 0. Any other scalar is converted
                // to int.
                if (!Convert.DBNull.Equals(scalarObj))
                {
                    return Convert.ToInt32(scalarObj);
                }
            }

            return default(int);
        }

        /// <summary>
        /// Populates the specified client with the appropriate groups
        /// </summary>
        /// <param name="id">Client Id</param>
        public static async Task EnqueuePopulateClientAsync(string id, bool removeStaticRoot = false)
        {
            // GetOrAdd together with a Lazy in ExecutionAndPublication mode makes sure only one
            // CallSpPopulateClientAsync starts per id, even when several callers race. A later
            // caller joins the run already going, and the removeStaticRoot value of whichever call
            // created the entry is the one used.
            var lazy = _inflight.GetOrAdd(
                id,
                key => new Lazy<Task>(
                            () => CallSpPopulateClientAsync(key, removeStaticRoot),
                            LazyThreadSafetyMode.ExecutionAndPublication));
            try
            {
                // Every caller awaits the same task. Because CallSpPopulateClientAsync logs its
                // own errors, this await normally ends without an exception.
                await lazy.Value.ConfigureAwait(false);
            }
            finally
            {
                // The first caller to get here removes the entry, whether it created the run or
                // joined it. A call made after that starts a new population run.
                _inflight.TryRemove(id, out _);
            }
        }
        /// <summary>
        /// Waits for a population run already in progress for the id and returns at once when there
        /// is none or the id is blank. It never starts a run and leaves the entry in _inflight for
        /// the enqueuing call to remove.
        /// </summary>
        public static async Task WaitForPopulateClientInFlightAsync(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }

            if (_inflight.TryGetValue(id, out var lazy))
            {
                ServerLog.LogDebug($"Waiting for in-flight group population for client {id}.");
                await lazy.Value.ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Runs sp_populate_client for one client while holding a permit of _spGlobal. The permit
        /// is released in finally, so a failed call still frees its slot for the next waiting
        /// client.
        /// </summary>
        private static async Task CallSpPopulateClientAsync(string id, bool removeStaticRoot = false)
        {
            await _spGlobal.WaitAsync().ConfigureAwait(false);
            try
            {
                // Task.Run hands the call to the thread pool. The outer await keeps the permit
                // held until the call and, on failure, the log lookup have both finished.
                await Task.Run(async () =>
                {
                    try
                    {
                        var result = await DBConnection.Instance.ExecuteCommandAsync(
                            "CALL sp_populate_client(@clientId, @removeStaticRoot);",
                            new MySqlParameter("@clientId", id),
                            new MySqlParameter("@removeStaticRoot", removeStaticRoot ? 1 : 0)
                        );
                    }
                    catch (Exception ex)
                    {
                        // After logging, the method reads the five newest sp_exception_log rows
                        // for this procedure to give the failure some context. Those rows are not
                        // tied to this call and can come from another client's run. A failure of
                        // the lookup itself is logged as a warning and dropped.
                        ServerLog.LogException(ex);

                        // Try to get stored procedure exceptions for context
                        try
                        {
                            var spExceptions = GetStoredProcedureExceptionLogs(5, "sp_populate_client");
                            if (spExceptions.Count > 0)
                            {
                                ServerLog.LogWarning("Recent sp_populate_client exceptions:");
                                foreach (var spEx in spExceptions)
                                {
                                    ServerLog.LogWarning($"  SP Error: Code={spEx.ErrorCode}, Message={spEx.ErrorMessage}, Params={spEx.Parameters}");
                                }
                            }
                        }
                        catch (Exception logEx)
                        {
                            ServerLog.LogWarning($"Failed to retrieve stored procedure logs: {logEx.Message}");
                        }
                    }
                }).ConfigureAwait(false);
            }
            finally
            {
                _spGlobal.Release();
            }
        }

        /// <summary>
        /// Repopulates the client entries of the specified group
        /// </summary>
        /// <param name="groupId">Group Id</param>
        public static async Task CallSpRepopulateGroupAsync(int groupId, bool removeStaticRoot = false)
        {
            // Group 0 and negative ids are ignored, so this call never works on the root group.
            // The flag is sent as 1 or 0. Unlike client population, this call is neither
            // de-duplicated nor limited by _spGlobal.
            if (DBConnection.Instance.Connected && groupId > 0)
            {
                try
                {
                    await DBConnection.Instance.ExecuteCommandAsync("CALL sp_repopulate_group(@groupId, @removeStaticRoot);", new MySqlParameter("@groupId", groupId), new MySqlParameter("@removeStaticRoot", removeStaticRoot ? 1 : 0));
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);

                    // Try to get stored procedure exceptions for context
                    try
                    {
                        var spExceptions = GetStoredProcedureExceptionLogs(5, "sp_repopulate_group");
                        if (spExceptions.Count > 0)
                        {
                            ServerLog.LogWarning("Recent sp_repopulate_group exceptions:");
                            foreach (var spEx in spExceptions)
                            {
                                ServerLog.LogWarning($"  SP Error: Code={spEx.ErrorCode}, Message={spEx.ErrorMessage}, Params={spEx.Parameters}");
                            }
                        }
                    }
                    catch (Exception logEx)
                    {
                        ServerLog.LogWarning($"Failed to retrieve stored procedure logs: {logEx.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Gets stored procedure exception logs from the database
        /// </summary>
        /// <param name="limit">Number of records to retrieve</param>
        /// <param name="procedureName">Filter by procedure name (optional)</param>
        /// <returns>List of exception log records</returns>
        public static List<StoredProcedureExceptionLog> GetStoredProcedureExceptionLogs(int limit = 100, string procedureName = null)
        {
            // Starts empty and is returned as it stands when the connection is down or the read
            // fails.
            var logs = new List<StoredProcedureExceptionLog>();

            if (DBConnection.Instance.Connected)
            {
                try
                {
                    // The WHERE is added only when a procedure name is given, and limit is written
                    // into the text as an int. Rows come back newest first, so a limit of 5
                    // returns the five latest entries.
                    string sql = $@"
                        SELECT 
                            id, procedure_name, error_code, error_message, error_state,
                            parameters, stack_trace, created_at, session_id, user_name
                        FROM sp_exception_log 
                        {(procedureName != null ? "WHERE procedure_name = @procedureName" : "")}
                        ORDER BY created_at DESC 
                        LIMIT {limit}";

                    // Optional columns are checked for DBNull before GetString. An error anywhere
                    // in the read is logged, and whatever rows were mapped up to that point are
                    // returned.
                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql,
                        procedureName != null ? new MySqlParameter("@procedureName", procedureName) : null))
                    {
                        while (rdr.Read())
                        {
                            logs.Add(new StoredProcedureExceptionLog
                            {
                                Id = rdr.GetInt64("id"),
                                ProcedureName = rdr.GetString("procedure_name"),
                                ErrorCode = rdr.GetInt32("error_code"),
                                ErrorMessage = rdr.GetString("error_message"),
                                ErrorState = rdr.GetString("error_state"),
                                Parameters = rdr["parameters"] == DBNull.Value ? null : rdr.GetString("parameters"),
                                StackTrace = rdr["stack_trace"] == DBNull.Value ? null : rdr.GetString("stack_trace"),
                                CreatedAt = rdr.GetDateTime("created_at"),
                                SessionId = rdr["session_id"] == DBNull.Value ? null : rdr.GetString("session_id"),
                                UserName = rdr["user_name"] == DBNull.Value ? null : rdr.GetString("user_name")
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                }
            }

            return logs;
        }

        /// <summary>
        /// Clears old stored procedure exception logs
        /// </summary>
        /// <param name="daysToKeep">Number of days to keep (default: 30)</param>
        public static void ClearOldStoredProcedureExceptionLogs(int daysToKeep = 30)
        {
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    // The cutoff is computed by the server with NOW(), so it follows the database
                    // clock. With the default of 30, rows created more than thirty days before the
                    // call are deleted.
                    string sql = @"DELETE FROM sp_exception_log WHERE created_at < DATE_SUB(NOW(), INTERVAL @days DAY)";

                    DBConnection.Instance.ExecuteCommand(sql, new MySqlParameter("@days", daysToKeep));
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Logs recent stored procedure exceptions to the server log
        /// </summary>
        /// <param name="limit">Number of records to retrieve</param>
        /// <param name="hoursBack">Hours to look back (default: 1 hour)</param>
        public static void LogRecentStoredProcedureExceptions(int limit = 10, int hoursBack = 1)
        {
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    // The time filter runs after the fetch, on the application side. Only the
                    // newest limit rows are read, and of those, the ones older than hoursBack
                    // hours by the local clock are dropped. With limit 10 and 25 errors in the
                    // last hour, only the 10 newest are logged.
                    var exceptions = GetStoredProcedureExceptionLogs(limit)
                        .Where(log => log.CreatedAt > DateTime.Now.AddHours(-hoursBack))
                        .ToList();

                    if (exceptions.Count > 0)
                    {
                        ServerLog.LogWarning($"=== Recent Stored Procedure Exceptions (Last {hoursBack} hour(s)) ===");
                        foreach (var ex in exceptions)
                        {
                            ServerLog.LogWarning($"SP: {ex.ProcedureName} | Code: {ex.ErrorCode} | Message: {ex.ErrorMessage} | Params: {ex.Parameters} | Time: {ex.CreatedAt}");
                        }
                        ServerLog.LogWarning("=== End Stored Procedure Exceptions ===");
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogWarning($"Failed to log recent stored procedure exceptions: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Populates a set of groups and their descendants
        /// </summary>
        /// <param name="groupIds">Group Ids</param>
        public static async Task CallSpRepopulateGroupsBatchAsync(bool removeStaticRoot = false, params int[] groupIds)
        {
            if (DBConnection.Instance.Connected && groupIds != null && groupIds.Length > 0)
            {
                try
                {
                    // Duplicates and non-positive ids are removed before joining, so {3, 0, 3, 7}
                    // becomes "3,7". The procedure receives all ids as one comma-separated string
                    // parameter. If every id is filtered out, an empty string is still sent.
                    var groupIdsStr = string.Join(",", groupIds.Distinct().Where(id => id > 0));
                    await DBConnection.Instance.ExecuteCommandAsync("CALL sp_repopulate_groups_batch(@groupIds, @removeStaticRoot);", new MySqlParameter("@groupIds", groupIdsStr), new MySqlParameter("@removeStaticRoot", removeStaticRoot ? 1 : 0));
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);

                    // Try to get stored procedure exceptions for context
                    try
                    {
                        var spExceptions = GetStoredProcedureExceptionLogs(5, "sp_repopulate_groups_batch");
                        if (spExceptions.Count > 0)
                        {
                            ServerLog.LogWarning("Recent sp_repopulate_groups_batch exceptions:");
                            foreach (var spEx in spExceptions)
                            {
                                ServerLog.LogWarning($"  SP Error: Code={spEx.ErrorCode}, Message={spEx.ErrorMessage}, Params={spEx.Parameters}");
                            }
                        }
                    }
                    catch (Exception logEx)
                    {
                        ServerLog.LogWarning($"Failed to retrieve stored procedure logs: {logEx.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Populate the group tree and its descendants for group
        /// </summary>
        /// <param name="groupId">Group Id</param>
        public static async Task CallSpRepopulateGroupTreeAsync(int groupId = 0, bool removeStaticRoot = false)
        {
            // groupId defaults to 0 and, unlike CallSpRepopulateGroupAsync, is passed on without a
            // range check. What 0 or a negative id means is left to the procedure.
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    await DBConnection.Instance.ExecuteCommandAsync("CALL sp_repopulate_group_tree(@groupId, @removeStaticRoot);", new MySqlParameter("@groupId", groupId), new MySqlParameter("@removeStaticRoot", removeStaticRoot ? 1 : 0));
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);

                    // Try to get stored procedure exceptions for context
                    try
                    {
                        var spExceptions = GetStoredProcedureExceptionLogs(5, "sp_repopulate_group_tree");
                        if (spExceptions.Count > 0)
                        {
                            ServerLog.LogWarning("Recent sp_repopulate_group_tree exceptions:");
                            foreach (var spEx in spExceptions)
                            {
                                ServerLog.LogWarning($"  SP Error: Code={spEx.ErrorCode}, Message={spEx.ErrorMessage}, Params={spEx.Parameters}");
                            }
                        }
                    }
                    catch (Exception logEx)
                    {
                        ServerLog.LogWarning($"Failed to retrieve stored procedure logs: {logEx.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Populates the small client lineage cache from effective assignments.
        /// </summary>
        /// <param name="groupId">Changed group Id, or 0 to rebuild all lineage cache rows.</param>
        public static async Task CallSpRepopulateGroupLineageAsync(int groupId = 0, bool removeStaticRoot = false)
        {
            // Follows the same call-and-log shape as the other repopulation methods, here for
            // sp_repopulate_group_lineage. Failures are logged together with recent exception rows
            // for that name instead of being thrown.
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    await DBConnection.Instance.ExecuteCommandAsync("CALL sp_repopulate_group_lineage(@groupId, @removeStaticRoot);", new MySqlParameter("@groupId", groupId), new MySqlParameter("@removeStaticRoot", removeStaticRoot ? 1 : 0));
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);

                    // Try to get stored procedure exceptions for context
                    try
                    {
                        var spExceptions = GetStoredProcedureExceptionLogs(5, "sp_repopulate_group_lineage");
                        if (spExceptions.Count > 0)
                        {
                            ServerLog.LogWarning("Recent sp_repopulate_group_lineage exceptions:");
                            foreach (var spEx in spExceptions)
                            {
                                ServerLog.LogWarning($"  SP Error: Code={spEx.ErrorCode}, Message={spEx.ErrorMessage}, Params={spEx.Parameters}");
                            }
                        }
                    }
                    catch (Exception logEx)
                    {
                        ServerLog.LogWarning($"Failed to retrieve stored procedure logs: {logEx.Message}");
                    }
                }
            }
        }

        public static List<int> GetClientGroupIdList(string tcid, bool dynamicOnly = false)
        {
            var grpIds = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                // Lists the groups the client has rows in, sorted by group name. A grpid with no
                // matching group row has a NULL name, and MySQL puts NULL first in ascending
                // order. With dynamicOnly, only dynamic memberships are listed.
                var sql = $@"
SELECT lc.`grpid`
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`id` = @tcid {(dynamicOnly ? "AND lc.`dynamic` = 1" : "")}
ORDER BY grp.`name`";

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid)))
                {
                    // HasRows is checked on each pass, but Read alone ends the loop once the rows
                    // are used up.
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        grpIds.Add(rdr.GetInt32(0));
                    }
                }
            }

            return grpIds;
        }

        public static List<ThinClientGroup> GetClientGroupList(
            string tcid,
            bool useFullHierarchy = false,
            bool dynamicOnly = false
        )
        {
            List<ThinClientGroup> grpList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                if (useFullHierarchy)
                {
                    // With useFullHierarchy, each group id is expanded through
                    // DAOThinClientGroup.GetHierarchalGroupList and the lists are flattened in
                    // order. Distinct then removes repeats using ThinClientGroup's own equality,
                    // so a parent shared by two of the client's groups can appear only once.
                    grpList = GetClientGroupIdList(tcid, dynamicOnly).SelectMany(grpId => DAOThinClientGroup.GetHierarchalGroupList(grpId))
                        .Distinct()
                        .ToList();
                }
                else
                {
                    var sql = new System.Text.StringBuilder(@"
SELECT grp.*, an.*");

                    // The deferral columns and their join are added in two separate steps that
                    // test the same flag, so either both go into the query or neither does. When
                    // the table is absent, the query selects only the group and auto-naming
                    // columns.
                    if (DAODeferralOptions.TableExists)
                    {
                        sql.Append($@",
    dfr.groupId AS deferralOptionsGroupId, dfr.canDefer, dfr.acceptTimeout, dfr.idlePeriod, dfr.onReboot");
                    }

                    sql.Append($@"
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
LEFT JOIN {DAOGroupAutoNaming.TABLE_NAME} AS an ON lc.`grpid` = an.`group_id`");

                    if (DAODeferralOptions.TableExists)
                    {
                        sql.Append($@"
LEFT JOIN {DAODeferralOptions.TABLE_NAME} AS dfr ON lc.`grpid` = dfr.`groupId`");
                    }

                    sql.Append($@"
WHERE lc.`id` = @tcid {(dynamicOnly ? " AND lc.`dynamic` = 1" : "")}
ORDER BY grp.`name`");

                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                    {
                        while (rdr != null && rdr.HasRows && rdr.Read())
                        {
                            // Column 0 is the first column of the group table. It is NULL when
                            // lc.grpid has no group row, and in that case the group returned by
                            // DAOThinClientGroup.Get(0) takes its place in the list.
                            if (rdr.IsDBNull(0))
                                grpList.Add(DAOThinClientGroup.Get(0));
                            else
                                grpList.Add(DAOThinClientGroup.ReadGroupData(rdr));
                        }
                    }
                }
            }

            return grpList;
        }

        public static List<ThinClientGroup> GetXmlClientGroupList(
            string tcid,
            bool useFullHierarchy = false,
            bool dynamicOnly = false
        )
        {
            List<ThinClientGroup> grpList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                if (useFullHierarchy)
                {
                    grpList = GetClientGroupIdList(tcid, dynamicOnly).SelectMany(grpId => DAOThinClientGroup.GetHierarchalGroupList(grpId))
                        .Distinct()
                        .ToList();
                }
                else
                {
                    // The ORDER BY places each child right after its parent. Groups 4 (no parent),
                    // 9 (parent 4) and 2 (no parent) get the keys (2, 0, 2), (4, 0, 4) and (4, 1,
                    // 9), so they come out as 2, 4, 9. This grouping only reaches one level of
                    // parenthood.
                    var sql = $@"
SELECT grp.*, gn.*
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
LEFT JOIN {DAOGroupAutoNaming.TABLE_NAME} AS gn ON lc.`grpid` = gn.`group_id`
WHERE lc.`id` = @tcid{(dynamicOnly ? " AND lc.`dynamic` = 1" : "")}
ORDER BY COALESCE(grp.`pid`, grp.`id`), grp.`pid` IS NOT NULL, grp.`id`";

                    using var rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid));

                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        if (rdr.IsDBNull(0))
                            grpList.Add(DAOThinClientGroup.Get(0));
                        else
                            grpList.Add(DAOThinClientGroup.ReadGroupData(rdr));
                    }
                }
            }

            return grpList;
        }

        public static List<ThinClientGroup> GetClientAutoConfigGroupList(string tcid)
        {
            var grpIds = new HashSet<int>();

            if (DBConnection.Instance.Connected)
            {
                // The filter on grp.type also drops memberships without a group row, so the LEFT
                // JOIN acts as an inner join here. Collecting into a HashSet removes repeated ids.
                var sql = $@"
SELECT lc.`grpid`
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`id` = @tcid AND grp.`type` = @type
ORDER BY lc.`grpid` DESC";

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid), new MySqlParameter("@type", (int)ThinClientGroupType.AutoConfig)))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        grpIds.Add(rdr.GetInt32(0));
                    }
                }

                // If there's more than one entry, discard if the entry's group is the parent of another client auto-config group
                if (grpIds.Count > 1)
                {
                    // With two or more auto-config groups, the list is built again without any
                    // group that is the parent of another group the client belongs to. If the
                    // client is in auto-config groups 3 and 8 and 8's parent is 3, only 8 remains.
                    // The inner list takes the parents of the client's groups of any type.
                    grpIds.Clear();

                    // The inner query excludes NULL parents because NOT IN against a list that
                    // holds a NULL matches no row. Without that test, a client in a top-level
                    // group would lose every result.
                    sql = $@"
SELECT lc.grpid
FROM {TABLE_NAME} AS lc
JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON grp.id = lc.grpid
WHERE lc.id = @tcid
  AND grp.type = @type
  AND lc.grpid NOT IN (
    SELECT grp.pid
    FROM {TABLE_NAME} AS lc
    JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON grp.id = lc.grpid
    WHERE lc.id = @tcid
    AND grp.pid IS NOT NULL)";

                    using var rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid), new MySqlParameter("@type", (int)ThinClientGroupType.AutoConfig));
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        grpIds.Add(rdr.GetInt32(0));
                    }
                }
            }

            // Each remaining id is loaded on its own through DAOThinClientGroup.Get. With no ids
            // left, an empty list is returned.
            if (grpIds.Count > 0)
            {
                return grpIds.Select(grpid => DAOThinClientGroup.Get(grpid)).ToList();
            }

            return new();
        }

        public static List<ThinClientGroup> GetXmlClientAutoConfigGroupList(string tcid)
        {
            List<ThinClientGroup> grpList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                // Like GetXmlClientGroupList, but limited to auto-config groups whose
                // xmlConfigObjectIds is neither NULL nor empty, in the same parent-before-child
                // order.
                var sql = $@"
SELECT grp.*, gn.*
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
LEFT JOIN {DAOGroupAutoNaming.TABLE_NAME} AS gn ON lc.`grpid` = gn.`group_id`
WHERE lc.`id` = @tcid
AND grp.`type` = @type
AND grp.`xmlConfigObjectIds` IS NOT NULL AND grp.`xmlConfigObjectIds` != ''
ORDER BY COALESCE(grp.`pid`, grp.`id`), grp.`pid` IS NOT NULL, grp.`id`";

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid), new MySqlParameter("@type", ThinClientGroupType.AutoConfig)))
                {
                    if (rdr != null && rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            if (rdr.IsDBNull(0))
                                grpList.Add(DAOThinClientGroup.Get(0));
                            else
                                grpList.Add(DAOThinClientGroup.ReadGroupData(rdr));
                        }

                        // Returns early with the filled list. The final new() is reached only when
                        // the connection is down or no row matched.
                        return grpList;
                    }
                }
            }

            return new();
        }

        public static List<List<ThinClientGroup>> GetClientAutoConfigGroupHierarchy(string tcid)
        {
            List<List<ThinClientGroup>> hierarchyGrpList = new();
            List<List<int>> hierarchyGrpIdList = new();
            if (DBConnection.Instance.Connected)
            {
                // configGroupIds <> '' also rejects NULL, since any comparison with NULL is not
                // true. Ids are read highest first.
                var sql = $@"
SELECT lc.`grpid`
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`id` = @tcid AND grp.`type` = @type AND grp.`configGroupIds` <> ''
ORDER BY lc.`grpid` DESC";

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql, new MySqlParameter("@tcid", tcid), new MySqlParameter("@type", (int)ThinClientGroupType.AutoConfig)))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        int grpId = rdr.GetInt32(0);
                        // A group already held in an earlier hierarchy is skipped, so it never
                        // starts a hierarchy of its own.
                        if (hierarchyGrpIdList.Any(set => set.Contains(grpId)))
                            continue;

                        // If group 9 yields [9] and group 7 later yields [7, 9], the RemoveAll
                        // below drops [9] because every element of it is in the new list, and only
                        // [7, 9] is kept.
                        var grpIds = DAOThinClientGroup.GetHierarchicalAutoConfigIdList(grpId, true);
						// Remove any hierarchy that only contains previously included elements
						hierarchyGrpIdList.RemoveAll(x => !x.Except(grpIds).Any());
						hierarchyGrpIdList.Add(grpIds);
					}
                }
            }

            foreach (var grpIdList in hierarchyGrpIdList)
            {
                // Ids are turned into groups one call at a time, and the list order follows the
                // order GetHierarchicalAutoConfigIdList returned.
                hierarchyGrpList.Add(grpIdList.Select(grpid => DAOThinClientGroup.Get(grpid)).ToList());
            }

            return hierarchyGrpList;
        }

        public static List<ThinClientGroup> GetClientAutoNamingGroupList(string tcid)
        {
            List<ThinClientGroup> grpList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new System.Text.StringBuilder(@"
SELECT grp.*, an.*");

                if (DAODeferralOptions.TableExists)
                {
                    sql.Append($@",
    dfr.groupId AS deferralOptionsGroupId, dfr.canDefer, dfr.acceptTimeout, dfr.idlePeriod, dfr.onReboot");
                }

                sql.Append($@"
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
LEFT JOIN {DAOGroupAutoNaming.TABLE_NAME} AS an ON lc.`grpid` = an.`group_id`");

                if (DAODeferralOptions.TableExists)
                {
                    sql.Append($@"
LEFT JOIN {DAODeferralOptions.TABLE_NAME} AS dfr ON lc.`grpid` = dfr.`groupId`");
                }

                // Only groups with autoNameClients set to 1 and a naming pattern that is neither
                // NULL nor empty qualify, so the join to the auto-naming table acts as an inner
                // join. The highest group id comes first.
                sql.Append($@"
WHERE lc.`id` = @tcid AND grp.`autoNameClients` = 1
AND an.`naming_pattern` IS NOT NULL AND an.`naming_pattern` != ''
ORDER BY lc.`grpid` DESC");

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        grpList.Add(DAOThinClientGroup.ReadGroupData(rdr));
                    }
                }
            }

            return grpList;
        }

        /// <summary>
        /// Gets the client's active auto firmware update groups in evaluation order.
        /// </summary>
        public static List<ThinClientGroup> GetAutoFwUpdateGroupList(string tcid)
        {
            List<ThinClientGroup> grpList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                var sql = new System.Text.StringBuilder(@"
SELECT grp.*");

                if (DAODeferralOptions.TableExists)
                {
                    sql.Append($@",
    dfr.groupId AS deferralOptionsGroupId, dfr.canDefer, dfr.acceptTimeout, dfr.idlePeriod, dfr.onReboot");
                }

                sql.Append($@"
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`");

                if (DAODeferralOptions.TableExists)
                {
                    sql.Append($@"
LEFT JOIN {DAODeferralOptions.TABLE_NAME} AS dfr ON lc.`grpid` = dfr.`groupId`");
                }

                // A group qualifies when autoFwUpdate is 1 and it names a firmware version,
                // add-ons or both. Lowest id first gives the evaluation order the summary
                // mentions.
                sql.Append($@"
WHERE lc.`id` = @tcid
AND grp.`autoFwUpdate` = 1
AND ((grp.`autoFwVersion` IS NOT NULL AND grp.`autoFwVersion` != '')
    OR (grp.`autoFwAddons` IS NOT NULL AND grp.`autoFwAddons` != ''))
ORDER BY grp.`id` ASC");

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sql.ToString(), new MySqlParameter("@tcid", tcid)))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        grpList.Add(DAOThinClientGroup.ReadGroupData(rdr));
                    }
                }
            }

            return grpList;
        }

        /// <summary>
        /// Gets all thin client entities for the specified platform.
        /// </summary>
        /// <returns>The thin client entity list.</returns>
        /// <param name="platformToFilter">The platform filter.</param>
        public static List<ThinClient> GetThinClientList(
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false)
        {
            List<ThinClient> clients = new List<ThinClient>();

            if (DBConnection.Instance.Connected)
            {
                // Starts from logical_client, so each membership gives one row: a client in groups
                // 0 and 5 appears twice, once with each grpId. Memberships without a client row
                // still produce a row with NULL client columns.
                var sqlFormatString = new System.Text.StringBuilder($@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lck.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
LEFT JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lck ON lc.`id` = lck.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE 1 = 1");

                // Hide root entries of clients that also belong to another group
                if (hideGroupedRootEntries)
                {
                    // Keeps every id that has a single row, and for ids with several rows keeps
                    // all but the grpid 0 one. A in {0} stays at 0, B in {0, 5} shows only at 5,
                    // and C in {5, 7} shows in both.
                    sqlFormatString.Append($@"
AND (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) = 1)
OR (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) > 1) AND lc.`grpid` != 0))");
                }

                // The platform and agent filters compare client-table columns. Memberships whose
                // id has no client row therefore drop out whenever either filter is set.
                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    sqlFormatString.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    sqlFormatString.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sqlFormatString.ToString()))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        // Rows that ReadClientData turns into null are skipped rather than added.
                        ThinClient tc = DAOThinClient.ReadClientData(rdr);

                        if (tc != null)
                        {
                            clients.Add(tc);
                        }
                    }
                }
            }

            return clients;
        }

        public static List<ThinClient> GetThinClientList(
            int grpid,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            int? effectiveRootGroupId = null)
        {
            List<ThinClient> clients = new List<ThinClient>();

            if (DBConnection.Instance.Connected)
            {
                var sqlFormatString = new System.Text.StringBuilder($@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lck.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`");

                // The root-only form replaces logical_client with a derived table holding only ids
                // whose single row is in the root group, so a client that also sits in another
                // group is left out. The WHERE below still compares that row's grpid with grpid.
                if (IsEffectiveRootForHideRule(grpid, hideGroupedRootEntries, effectiveRootGroupId))
                {
                    var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
                    sqlFormatString.Append($@"
FROM (
    SELECT `id`, MIN(`grpid`) AS `grpid`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
) AS lc");
                }
                else
                {
                    sqlFormatString.Append($@"
FROM {TABLE_NAME} AS lc");
                }

                // The joins are shared by both FROM forms, because the derived table exposes the
                // same id and grpid columns as lc.
                sqlFormatString.Append($@"
LEFT JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lck ON lc.`id` = lck.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = {grpid}");

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    sqlFormatString.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    sqlFormatString.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sqlFormatString.ToString()))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        ThinClient tc = DAOThinClient.ReadClientData(rdr);

                        if (tc != null)
                        {
                            clients.Add(tc);
                        }
                    }
                }
            }

            return clients;
        }

        /// <summary>
        /// Builds an ORDER BY clause for database-level sorting.
        /// Only supports sorting by direct database columns to leverage indexes.
        /// </summary>
        /// <param name="sortBy">The property name to sort by</param>
        /// <param name="sortDirection">The sort direction: asc or desc (default: asc)</param>
        /// <param name="includeGroupId">Whether to include grpId in the sort (default: false)</param>
        /// <returns>SQL ORDER BY clause</returns>
        private static string BuildOrderByClause(string sortBy, string sortDirection, bool includeGroupId = false, bool isMainGroup = false)
        {
            // Special handling for alive column: always sort physical connections first,
            // then sort other alive values, and finally non-alive values with timestamp
            if (!string.IsNullOrEmpty(sortBy))
            {
                // Anything other than 'desc' in any letter case, a null or empty value included,
                // sorts ascending.
                var orderDirection = string.IsNullOrEmpty(sortDirection) ||
                    sortDirection.ToUpper() != "DESC" ? "ASC" : "DESC";

                // NOTE: Special handling for name sorting to ensure empty names are last
                var isNameAscending = sortBy.Equals("name", StringComparison.OrdinalIgnoreCase) && 
                                     orderDirection.Equals("ASC", StringComparison.OrdinalIgnoreCase);

                // Alive clients always come first. The direction applies only to using_wsrelay,
                // and id breaks ties in ascending order. For 'status desc', an alive client using
                // the relay sorts before an alive client not using it.
                if (sortBy.Equals("alive", StringComparison.OrdinalIgnoreCase) ||
                    sortBy.Equals("status", StringComparison.OrdinalIgnoreCase))
                {
                    if (orderDirection.ToUpper() == "ASC")
                        return $"ORDER BY tc.`alive` DESC, tc.`using_wsrelay` ASC, tc.`id` ASC";
                    else
                        return $"ORDER BY tc.`alive` DESC, tc.`using_wsrelay` DESC, tc.`id` ASC";
                }
                else if (isNameAscending)
                {
                    // For name ascending sorting, ensure empty names go last
                    var timestamp = DateTime.Now.AddMinutes(-3).ToFileTime();
                    // Name ascending orders by the liveness bucket, then by name with empty names
                    // last, then by id. The bucket is 1 for alive clients, and also for
                    // clients not marked alive whose time_stamp falls within the last three
                    // minutes. The cutoff comes from DateTime.ToFileTime, which counts
                    // 100-nanosecond ticks, so time_stamp has to hold values in that unit. Three
                    // minutes is 1,800,000,000 ticks.
                    return $"ORDER BY CASE WHEN tc.`alive` = 1 OR (tc.`alive` = 0 AND tc.`time_stamp` > {timestamp}) THEN 1 ELSE 0 END DESC, CASE WHEN tc.`name` IS NULL OR tc.`name` = '' THEN 1 ELSE 0 END, tc.`name` ASC, tc.`id` ASC";
                }
                else
                {
                    // For any other column sorting, always sort alive first
                    // Build compound ORDER BY: alive DESC, then requested sort field
                    var sortField = GetSortFieldForIndexUsage(sortBy, orderDirection, isMainGroup);

                    // The alive key always stays descending. The requested field and its direction
                    // come after it, so sorting by platform only reorders clients within the same
                    // alive value.
                    return $"ORDER BY tc.`alive` DESC, {sortField}";
                }
            }
            else
            {
                // Default behavior: sort by timestamp (most recent first)
                if (includeGroupId)
                {
                    // With no sort field, the liveness bucket comes first, then grpId when asked
                    // for, then id. The cutoff is taken when the clause is built, so a cached
                    // clause would keep an old three-minute window.
                    var timestamp = DateTime.Now.AddMinutes(-3).ToFileTime();
                    return $"ORDER BY CASE WHEN tc.`alive` = 1 OR (tc.`alive` = 0 AND tc.`time_stamp` > {timestamp}) THEN 1 ELSE 0 END DESC, `grpId`, tc.`id` ASC";
                }
                else
                {
                    var timestamp = DateTime.Now.AddMinutes(-3).ToFileTime();
                    return $"ORDER BY CASE WHEN tc.`alive` = 1 OR (tc.`alive` = 0 AND tc.`time_stamp` > {timestamp}) THEN 1 ELSE 0 END DESC, tc.`id` ASC";
                }
            }
        }

        /// <summary>
        /// Gets the SQL field name for the given sort field, optimized for index usage.
        /// Avoids COALESCE on string fields to allow index usage.
        /// </summary>
        /// <param name="sortBy">The sort field name</param>
        /// <param name="orderDirection">ASC or DESC</param>
        /// <param name="isMainGroup">Whether this is the main group (grpid=0) for group-relative sorting</param>
        /// <returns>SQL field expression optimized for index usage</returns>
        private static string GetSortFieldForIndexUsage(string sortBy, string orderDirection, bool isMainGroup = false)
        {
            string sortField;
            // The lookup works on the lower-cased name, so 'LastIP' reaches the lastip case. Some
            // cases return a finished fragment with its direction at once; the rest fall through
            // to the NULL handling below.
            switch (sortBy.ToLower())
            {
                case "id":
                    sortField = "tc.`id`";
                    break;
                case "name":
                case "Name":
                    // The leading CASE gives 0 to named clients and 1 to empty or NULL names. The
                    // direction word added later attaches only to tc.`name`, so the CASE part
                    // stays ascending and empty names sort last in both directions.
                    sortField = "CASE WHEN tc.`name` IS NULL OR tc.`name` = '' THEN 1 ELSE 0 END, tc.`name`";
                    break;
                case "groupname":
                    if (isMainGroup)
                    {
                        // On the main group every row gets the same constant, so sorting by group
                        // name adds nothing after the alive key from BuildOrderByClause.
                        sortField = "'Thin Clients'";
                    }
                    else
                    {
                        // A missing group name is replaced by a run of 'z' letters, so it sorts
                        // late in ascending order.
                        sortField = "COALESCE(grp.`name`, 'zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz')";
                    }
                    break;
                case "groupid":
                    sortField = "lc.`grpid`";
                    break;
                case "platform":
                    sortField = "tc.`platform`";
                    break;
                case "platformname":
                case "platformfullname":
                    // Can't sort by computed property, fall back to id
                    return $"tc.id {orderDirection}";
                case "type":
                case "model":
                case "Model":
                    sortField = "CASE WHEN tc.`type` IS NULL OR tc.`type` = '' THEN 1 ELSE 0 END, tc.`type`";
                    break;
                case "agenttype":
                case "agent":
                    sortField = "tc.`agent`";
                    break;
                case "version":
                case "imageversion":
                case "windowsimage":
                case "versionstring":
                    // Can't sort by computed property
                    return $"tc.`id` {orderDirection}";
                case "wsagentversionstring":
                    sortField = "CASE WHEN ws.`version` IS NULL OR ws.`version` = '' THEN 1 ELSE 0 END, ws.`version`";
                    break;
                case "htmlguiversion":
                    // Can't sort by computed property
                    return $"tc.`id` {orderDirection}";
                case "xmlconfigversion":
                    // Can't sort by computed property
                    return $"tc.`id` {orderDirection}";
                case "ip":
                    // For IP address sorting, we need to handle potential NULL lastip values
                    // First check if ipaddress exists and is not empty, otherwise fall back to lastip
                    // Then extract IP address part before any port number
                    // NOTE: Use standard mathematical IP sorting similar to Problems page (INET_ATON)
                    sortField = "CASE WHEN COALESCE(NULLIF(tc.`ipaddress`, ''), NULLIF(tc.`lastip`, ''), 'Unknown') IN ('', 'Unknown') THEN 1 ELSE 0 END, INET_ATON(SUBSTRING_INDEX(COALESCE(NULLIF(tc.`ipaddress`, ''), tc.`lastip`), ':', 1))";
                    break;
                case "lastip":
                    // Same port-stripping numeric key as ip, but read only from lastip, with NULL,
                    // empty and 'Unknown' last.
                    sortField = "CASE WHEN tc.`lastip` IS NULL OR tc.`lastip` = '' OR tc.`lastip` = 'Unknown' THEN 1 ELSE 0 END, INET_ATON(SUBSTRING_INDEX(tc.`lastip`, ':', 1))";
                    break;
                case "privateip":
                    sortField = "CASE WHEN ws.`private_ip` IS NULL OR ws.`private_ip` = '' OR ws.`private_ip` = 'Unknown' THEN 1 ELSE 0 END, INET_ATON(SUBSTRING_INDEX(ws.`private_ip`, ':', 1))";
                    break;
                case "mac":
                case "MAC":
                case "wirelessmac":
                    sortField = "CASE WHEN tc.`mac` IS NULL OR tc.`mac` = '' THEN 1 ELSE 0 END, tc.`mac`";
                    break;
                case "wirelessip":
                    sortField = "CASE WHEN tc.`lastip` IS NULL OR tc.`lastip` = '' THEN 1 ELSE 0 END, tc.`lastip`";
                    break;
                case "ipendpointstring":
                    sortField = "CASE WHEN tc.`lastip` IS NULL OR tc.`lastip` = '' THEN 1 ELSE 0 END, tc.`lastip`";
                    break;
                case "wsrelayip":
                    sortField = "CASE WHEN ws.`wsrelay_ip` IS NULL OR ws.`wsrelay_ip` = '' OR ws.`wsrelay_ip` = 'Unknown' THEN 1 ELSE 0 END, INET_ATON(SUBSTRING_INDEX(ws.`wsrelay_ip`, ':', 1))";
                    break;
                case "publicip":
                    sortField = "CASE WHEN ws.`public_ip` IS NULL OR ws.`public_ip` = '' OR ws.`public_ip` = 'Unknown' THEN 1 ELSE 0 END, INET_ATON(SUBSTRING_INDEX(ws.`public_ip`, ':', 1))";
                    break;
                case "alive":
                case "status":
                case "Status":
                    sortField = "tc.`alive`";
                    break;
                case "authorized":
                    sortField = "tc.`authorized`";
                    break;
                case "locked":
                case "lockid":
                    sortField = "CASE WHEN lk.`name` IS NULL OR lk.`name` = '' THEN 1 ELSE 0 END, lk.`name`";
                    break;
                case "usingwsrelay":
                    sortField = "tc.`using_wsrelay`";
                    break;
                case "wlan":
                case "wirelessconnected":
                    sortField = "tc.`wlan`";
                    break;
                case "username":
                    sortField = "tc.`name`";
                    break;
                case "domainname":
                    sortField = "CASE WHEN tc.`domain_name` IS NULL OR tc.`domain_name` = '' THEN 1 ELSE 0 END, tc.`domain_name`";
                    break;
                case "domainmembership":
                    sortField = "tc.`domain_membership`";
                    break;
                case "userbusy":
                case "isuserbusy":
                case "IsUserBusy":
                    // Sort by IdleTime
                    var idlePeriod = MgrSettings.Instance.UserIdlePeriod;
                    // Gives 1 to alive clients whose idle_time lies in [0, UserIdlePeriod). With a
                    // period of 600, an alive client idle for 120 gets 1, while one idle for 900
                    // or one not alive gets 0. The setting is read each time the clause is built.
                    sortField = $"CASE WHEN tc.`alive` = 1 AND tc.`idle_time` >= 0 AND tc.`idle_time` < {idlePeriod} THEN 1 ELSE 0 END";
                    break;
                case "lastuser":
                case "lastvdiuserlogin":
                case "LastVdiUserLogin":
                    sortField = "CASE WHEN tc.`last_vdi_login` IS NULL OR tc.`last_vdi_login` = 0 THEN 1 ELSE 0 END, tc.`last_vdi_login`";
                    break;
                case "hddcapstring":
                case "HDDCap":
                case "systemdrive":
                    sortField = "CASE WHEN tc.`hdd_cap` IS NULL THEN 1 ELSE 0 END, tc.`hdd_cap`";
                    break;
                case "HDDFree":
                case "hddfreestring":
                case "drivespacefree":
                    sortField = "CASE WHEN tc.`hdd_free` IS NULL THEN 1 ELSE 0 END, tc.`hdd_free`";
                    break;
                case "ramcapstring":
                case "RAMCapString":
                case "RAMCap":
                case "ram":
                    sortField = "CASE WHEN tc.`ram_cap` IS NULL THEN 1 ELSE 0 END, tc.`ram_cap`";
                    break;
                case "ramfreestring":
                    sortField = "CASE WHEN tc.`ram_free` IS NULL THEN 1 ELSE 0 END, tc.`ram_free`";
                    break;
                case "serialnumber":
                    return $"tc.`id` {orderDirection}"; // Sort by id as fallback since we can't sort by computed property
                case "biosmodel":
                    sortField = "CASE WHEN tc.`bios_model` IS NULL OR tc.`bios_model` = '' THEN 1 ELSE 0 END, tc.`bios_model`";
                    break;
                case "biosversion":
                    return $"tc.`id` {orderDirection}"; // Sort by id as fallback since we can't sort by computed property
                // Picks the value after 'FirmwareAddons=' out of info. The +15 skips the 15
                // characters of that key. When no separator follows, the length LENGTH - position
                // - 14 takes the rest of the text. Rows without the key get an empty value and are
                // put last by the first CASE.
                case "firmwareaddons":
                case "FirmwareAddons":
                case "addons":
                case "Addons":
                    // Extract FirmwareAddons from Info field for database sorting
                    sortField = @"CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%FirmwareAddons=%' THEN 1 
                        ELSE 0 
                    END, 
                    CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%FirmwareAddons=%' THEN ''
                        ELSE TRIM(SUBSTRING(tc.`info`, LOCATE('FirmwareAddons=', tc.`info`) + 15, 
                            CASE 
                                WHEN LOCATE('\\n', tc.`info`, LOCATE('FirmwareAddons=', tc.`info`)) > 0 
                                THEN LOCATE('\\n', tc.`info`, LOCATE('FirmwareAddons=', tc.`info`)) - LOCATE('FirmwareAddons=', tc.`info`) - 15
                                ELSE LENGTH(tc.`info`) - LOCATE('FirmwareAddons=', tc.`info`) - 14
                            END))
                    END";
                    break;
                case "template":
                case "templatename":
                case "TemplateName":
                case "templatenamestring":
                    sortField = "CASE WHEN tc.`template_name` IS NULL OR tc.`template_name` = '' THEN 1 ELSE 0 END, tc.`template_name`";
                    break;
                // template_date is text, so each row is tried against four month/day/year patterns
                // in turn and the first one that parses is used. Empty, NULL or '0' values, and
                // text no pattern can read, fall back to a fixed early date.
                case "templateapplieddatestring":
                case "TemplateAppliedDateString":
                case "templateapplied":
                case "TemplateApplied":
                case "TemplateAppliedDate":
                    // Sort template_date which is VARCHAR(32) - convert to proper date format for sorting
                    // Handle MM/dd/yyyy format and other date formats with proper parsing
                    sortField = @"CASE 
                        WHEN tc.`template_date` IS NULL OR tc.`template_date` = '' OR tc.`template_date` = '0' THEN 1
                        ELSE 0
                    END, CASE 
                        WHEN tc.`template_date` IS NULL OR tc.`template_date` = '' OR tc.`template_date` = '0' THEN '1900-01-01 00:00:00'
                        WHEN STR_TO_DATE(tc.`template_date`, '%c/%e/%Y %h:%i:%s %p') IS NOT NULL THEN STR_TO_DATE(tc.`template_date`, '%c/%e/%Y %h:%i:%s %p')
                        WHEN STR_TO_DATE(tc.`template_date`, '%m/%d/%Y %h:%i:%s %p') IS NOT NULL THEN STR_TO_DATE(tc.`template_date`, '%m/%d/%Y %h:%i:%s %p')
                        WHEN STR_TO_DATE(tc.`template_date`, '%c/%e/%Y') IS NOT NULL THEN STR_TO_DATE(tc.`template_date`, '%c/%e/%Y')
                        WHEN STR_TO_DATE(tc.`template_date`, '%m/%d/%Y') IS NOT NULL THEN STR_TO_DATE(tc.`template_date`, '%m/%d/%Y')
                        ELSE '1900-01-01 00:00:00'
                    END";
                    break;
                case "supportsxmlconfig":
                    sortField = "CASE WHEN tc.`xmlconfig_version` IS NULL OR tc.`xmlconfig_version` = '' THEN 1 ELSE 0 END, tc.`xmlconfig_version`";
                    break;
                case "timestamp":
                case "lastseen":
                case "lastresponded":
                case "timestampstring":
                    sortField = "tc.`time_stamp`";
                    break;
                case "ewfstatestring":
                case "EWFStateString":
                case "writefilter":
                    sortField = "CASE WHEN tc.`ewf_state_string` IS NULL OR tc.`ewf_state_string` = '' THEN 1 ELSE 0 END, tc.`ewf_state_string`";
                    break;
                case "info":
                case "Info":
                case "comment":
                case "Comment":
                    // Reads the value after 'Comment=' out of info. For info 'Comment=abc' the key
                    // starts at 1, the value starts at 1 + 8 = 9, and with no separator its length
                    // is 11 - 1 - 7 = 3, giving 'abc'. Missing comments sort last.
                    sortField = @"CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%Comment=%' THEN 1 
                        ELSE 0 
                    END, 
                    CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%Comment=%' THEN ''
                        ELSE TRIM(SUBSTRING(tc.`info`, LOCATE('Comment=', tc.`info`) + 8, 
                            CASE 
                                WHEN LOCATE('\\n', tc.`info`, LOCATE('Comment=', tc.`info`)) > 0 
                                THEN LOCATE('\\n', tc.`info`, LOCATE('Comment=', tc.`info`)) - LOCATE('Comment=', tc.`info`) - 8
                                ELSE LENGTH(tc.`info`) - LOCATE('Comment=', tc.`info`) - 7
                            END))
                    END";
                    break;
                case "regcode":
                case "registrationcode":
                    sortField = "CASE WHEN ws.`reg_code` IS NULL OR ws.`reg_code` = '' THEN 1 ELSE 0 END, ws.`reg_code`";
                    break;
                // Same extraction as the comment case, for 'Tag=': +4 skips the key and LENGTH -
                // position - 3 takes the rest of the text.
                case "tag":
                case "Tag":
                    // Extract Tag from Info field for database sorting
                    sortField = @"CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%Tag=%' THEN 1 
                        ELSE 0 
                    END, 
                    CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%Tag=%' THEN ''
                        ELSE TRIM(SUBSTRING(tc.`info`, LOCATE('Tag=', tc.`info`) + 4, 
                            CASE 
                                WHEN LOCATE('\\n', tc.`info`, LOCATE('Tag=', tc.`info`)) > 0 
                                THEN LOCATE('\\n', tc.`info`, LOCATE('Tag=', tc.`info`)) - LOCATE('Tag=', tc.`info`) - 4
                                ELSE LENGTH(tc.`info`) - LOCATE('Tag=', tc.`info`) - 3
                            END))
                    END";
                    break;
                case "idletime":
                case "idletimestring":
                case "idleminutes":
                    sortField = "tc.`idle_time`";
                    break;
                case "wsrelayport":
                    sortField = "CASE WHEN ws.`wsrelay_port` IS NULL THEN 1 ELSE 0 END, ws.`wsrelay_port`";
                    break;
                case "vncrelayport":
                    sortField = "CASE WHEN ws.`vncrelay_port` IS NULL THEN 1 ELSE 0 END, ws.`vncrelay_port`";
                    break;
                case "isupgradeserver":
                    sortField = "tc.`upgrade_server`";
                    break;
                case "fwhostpath":
                case "FwHostPath":
                    // Extract FwHostPath from Info field for database sorting
                    sortField = @"CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%FwHostPath=%' THEN 1 
                        ELSE 0 
                    END, 
                    CASE 
                        WHEN tc.`info` IS NULL OR tc.`info` = '' OR tc.`info` NOT LIKE '%FwHostPath=%' THEN ''
                        ELSE TRIM(SUBSTRING(tc.`info`, LOCATE('FwHostPath=', tc.`info`) + 10, 
                            CASE 
                                WHEN LOCATE('\\n', tc.`info`, LOCATE('FwHostPath=', tc.`info`)) > 0 
                                THEN LOCATE('\\n', tc.`info`, LOCATE('FwHostPath=', tc.`info`)) - LOCATE('FwHostPath=', tc.`info`) - 10
                                ELSE LENGTH(tc.`info`) - LOCATE('FwHostPath=', tc.`info`) - 9
                            END))
                    END";
                    break;
                case "fwhostenabled":
                    sortField = "tc.`fwhost_enabled`";
                    break;
                case "supportsdeferral":
                    sortField = "tc.`supports_deferral`";
                    break;
                case "licensetype":
                    sortField = "CASE WHEN tc.`license_type` IS NULL OR tc.`license_type` = '' THEN 1 ELSE 0 END, tc.`license_type`";
                    break;
                case "grpid":
                    sortField = "lc.`grpid`";
                    break;
                case "grpname":
                case "group":
                    sortField = "CASE WHEN grp.`name` IS NULL OR grp.`name` = '' THEN 1 ELSE 0 END, grp.`name`";
                    break;
                // Any other name is used as a client-table column only when it holds nothing but
                // letters, digits and underscores, in the case the caller gave. 'hdd_cap' becomes
                // tc.`hdd_cap`, while 'a b' falls back to tc.`id`.
                default:
                    // For unknown fields, treat as potential direct column name (only plain identifiers are accepted)
                    sortField = System.Text.RegularExpressions.Regex.IsMatch(sortBy, "^[A-Za-z0-9_]+$")
                        ? $"tc.`{sortBy}`"
                        : "tc.`id`";
                    break;
            }

            // Only use COALESCE for string fields where we need to handle NULL
            // CASE statements are for special sorting logic, not NULL handling
            bool isCaseStatement = sortField.Contains("CASE WHEN") || sortField.Contains("CASE\n") || sortField.Contains("CASE\r\n");
            // The branches below are checked in order. Simple text columns get COALESCE and
            // computed info fields keep their CASE as it is. Numeric columns get a sentinel:
            // 'platform' ASC becomes COALESCE(tc.`platform`, 999999999) ASC and DESC uses
            // -999999999, which keeps NULL last either way. Other CASE and INET_ATON fields get
            // the direction added as they are.
            bool isComputedField = sortBy.ToLower() == "comment" || sortBy.ToLower() == "info" || 
                                  sortBy.ToLower() == "firmwareaddons" || sortBy.ToLower() == "addons" ||
                                  sortBy.ToLower() == "tag" || sortBy.ToLower() == "fwhostpath";
            
            // Only use COALESCE for simple string fields that aren't CASE statements or computed fields
            if (!isCaseStatement && !isComputedField)
            {
                // Matching works by substring on the backticked column name. 'username' maps to
                // tc.`name` with no CASE, so it lands here.
                if (sortField.Contains("`name`") || sortField.Contains("`type`") || sortField.Contains("`lastip`") || 
                    sortField.Contains("`mac`") || sortField.Contains("`info`") || sortField.Contains("`template_name`") ||
                    sortField.Contains("`htmlgui_version`") || sortField.Contains("`xmlconfig_version`") ||
                    sortField.Contains("`vers`") || sortField.Contains("`wsa_version`") || sortField.Contains("`domain_name`") ||
                    sortField.Contains("`reg_code`") || sortField.Contains("`private_ip`") || sortField.Contains("`public_ip`") ||
                    sortField.Contains("`wsrelay_ip`") || sortField.Contains("`serial_number`") || sortField.Contains("`bios_model`") ||
                    sortField.Contains("`bios_version`") || sortField.Contains("`firmware_addons`") || 
                    sortField.Contains("`ewf_state_string`") || sortField.Contains("`license_type`"))
                {
                    // In ascending order a NULL becomes a run of 'z' letters and sorts late; in
                    // descending order it becomes '' and sorts at the end. 'username' ASC gives
                    // COALESCE(tc.`name`, 'zzz…') ASC.
                    return orderDirection.ToUpper() == "ASC" 
                        ? $"COALESCE({sortField}, 'zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz') {orderDirection}"  // ASC: NULL last
                        : $"COALESCE({sortField}, '') {orderDirection}";  // DESC: NULL last
                }
            }

            // Handle all computed fields with CASE statements - they should not use COALESCE for primary ordering
            if (isComputedField)
            {
                // For computed fields, the CASE statement handles NULL/empty ordering, so just return as is
                return $"{sortField} {orderDirection}";
            }

            // For numeric/boolean fields, replace NULL with values that sort last in either direction
            if (sortField.Contains("`platform`") || sortField.Contains("`agent`") || 
                sortField.Contains("`authorized`") || sortField.Contains("`time_stamp`") || 
                sortField.Contains("`grpid`") || sortField.Contains("`alive`") ||
                sortField.Contains("`wlan`") || sortField.Contains("`using_wsrelay`") ||
                sortField.Contains("`domain_membership`") || sortField.Contains("`ewf`") ||
                sortField.Contains("`idle_time`") || sortField.Contains("`wsrelay_port`") ||
                sortField.Contains("`vncrelay_port`") || sortField.Contains("`upgrade_server`") ||
                sortField.Contains("`fwhost_enabled`") || sortField.Contains("`supports_deferral`") ||
                sortField.Contains("`hdd_cap`") || sortField.Contains("`hdd_free`") ||
                sortField.Contains("`ram_cap`") || sortField.Contains("`ram_free`"))
            {
                // For ASC: NULL should go last, so use a value that sorts high
                // For DESC: NULL should go last, so use a value that sorts low
                return orderDirection.ToUpper() == "ASC"
                    ? $"COALESCE({sortField}, 999999999) {orderDirection}"  // ASC: NULL goes last
                    : $"COALESCE({sortField}, -999999999) {orderDirection}";  // DESC: NULL stays last
            }

            // If already has CASE statement, handle NULL first, then apply ORDER BY
            if (sortField.Contains("CASE WHEN"))
            {
                // The direction is added after the whole list, so it applies only to the final
                // expression. The leading CASE keys stay ascending, which keeps empty or unknown
                // values last whatever the direction.
                return $"{sortField} {orderDirection}";
            }

            // For INET_ATON functions, use direct sorting without COALESCE
            // INET_ATON returns 0 for invalid IPs, and falls back to lastip if ipaddress is null/empty
            // No COALESCE needed since INET_ATON handles all cases
            if (sortField.Contains("INET_ATON"))
            {
                return $"{sortField} {orderDirection}";
            }

            // For any other fields that reach here, apply ORDER BY without COALESCE
            // MySQL will handle possible NULLs naturally
            return $"{sortField} {orderDirection}";
        }

        /// <summary>
        /// Gets all thin client entities for the specified platform with cursor-based pagination (streaming).
        /// </summary>
        /// <returns>The thin client entity list and total count.</returns>
        /// <param name="pageSize">Page size.</param>
        /// <param name="nextPageLink">Next page link (contains cursor information for pagination).</param>
        /// <param name="platformToFilter">The platform filter.</param>
        /// <param name="agentType">Agent type filter.</param>
        /// <param name="hideGroupedRootEntries">Hide root entries of clients that also belong to another group.</param>
        /// <param name="sortBy">The property name to sort by (optional)</param>
        /// <param name="sortDirection">The sort direction: asc or desc (default: asc)</param>
        public static (List<ThinClient> clients, int total) GetThinClientListCursorPaginated(
            int pageSize,
            string nextPageLink,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            string sortBy = null,
            string sortDirection = null,
            int? effectiveRootGroupId = null)
        {
            List<ThinClient> clients = new List<ThinClient>();
            int total = 0;
            // Both values come from effectiveRootGroupId, so hideRootEntries simply mirrors
            // hideGroupedRootEntries. With a root of 12 and the flag set, only clients whose
            // single row is in group 12 are listed.
            var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
            var hideRootEntries = IsEffectiveRootForHideRule(rootGroupId, hideGroupedRootEntries, effectiveRootGroupId);

            if (DBConnection.Instance.Connected)
            {
                // First query to get total count
                var countSql = new System.Text.StringBuilder($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = {rootGroupId}");

                if (hideRootEntries)
                {
                    countSql.Append($@"
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    countSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    countSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                // The count uses the same joins and filters as the row query but ignores the
                // cursor, so total is the size of the whole listing, not of the rest after the
                // cursor.
                using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(countSql.ToString()))
                {
                    if (countRdr != null && countRdr.Read())
                    {
                        total = countRdr.GetInt32("total");
                    }
                }

                // Build main query with database-level sorting
                var orderByClause = BuildOrderByClause(sortBy, sortDirection, false, false);
                
                // The inner join to client drops memberships that have no client row. The LEFT
                // JOINs add relay, lock and group columns where they exist.
                var rowSql = new System.Text.StringBuilder($@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = {rootGroupId}");

                if (hideRootEntries)
                {
                    rowSql.Append($@"
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    rowSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    rowSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                // Add cursor pagination condition for keyset pagination
                if (!string.IsNullOrEmpty(nextPageLink))
                {
                    // A cursor that cannot be parsed, or that has no LastId, is ignored and the
                    // first page is returned. BuildCursorPaginationCondition gets false for its
                    // group-exclusive argument here.
                    try
                    {
                        // Parse the cursor from nextPageLink
                        var navTokens = CursorPaginationHelper.ParseCursorBasedNextPageLink(nextPageLink);
                        if (navTokens != null && navTokens.ContainsKey("LastId"))
                        {
                            var lastTcid = navTokens["LastId"]?.ToString();
                            if (!string.IsNullOrEmpty(lastTcid))
                            {
                                // Use the reusable helper method to build the pagination condition
                                var paginationCondition = CursorPaginationHelper.BuildCursorPaginationCondition(lastTcid, false, "tc");
                                rowSql.Append(paginationCondition);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If cursor parsing fails, continue without cursor condition
                    }
                }

                rowSql.Append($@"
{orderByClause}");

                // There is no OFFSET; each next page depends on the cursor condition alone.
                rowSql.Append($@"
LIMIT {pageSize}");

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(rowSql.ToString()))
                {
                    while (rdr != null && rdr.Read())
                    {
                        ThinClient tc = DAOThinClient.ReadClientData(rdr);

                        if (tc != null)
                        {
                            clients.Add(tc);
                        }
                    }
                }
            }

            return (clients, total);
        }

        /// <summary>
        /// Gets all thin client entities for the specified group with cursor-based pagination (streaming).
        /// </summary>
        /// <returns>The thin client entity list and total count.</returns>
        /// <param name="groupId">Group Id.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="nextPageLink">Next page link (contains cursor information for pagination).</param>
        /// <param name="platformToFilter">The platform filter.</param>
        /// <param name="agentType">Agent type filter.</param>
        /// <param name="hideGroupedRootEntries">Hide root entries of clients that also belong to another group.</param>
        /// <param name="sortBy">The property name to sort by (optional)</param>
        /// <param name="sortDirection">The sort direction: asc or desc (default: asc)</param>
        public static (List<ThinClient> clients, int total) GetThinClientListCursorPaginated(
            int groupId,
            int pageSize,
            string nextPageLink,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            string sortBy = null,
            string sortDirection = null,
            int? effectiveRootGroupId = null)
        {
            List<ThinClient> clients = new List<ThinClient>();
            int total = 0;

            // The hide rule applies when groupId is 0 or equals the effective root. groupId 5 with
            // the flag set and no effective root lists every row of group 5. groupId 0 with the
            // flag set lists only clients whose single row is in the root.
            var hideRootEntries = IsEffectiveRootForHideRule(groupId, hideGroupedRootEntries, effectiveRootGroupId);
            var rootGroupId = hideRootEntries ? GetRootGroupForHideRule(effectiveRootGroupId) : groupId;

            if (DBConnection.Instance.Connected)
            {
                // First query to get total count
                var countSql = new System.Text.StringBuilder($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`");

                // rootGroupId holds groupId unless the hide rule applies, in which case it holds
                // the root the rule names.
                countSql.Append($@"
WHERE lc.`grpid` = {rootGroupId}");

                if (hideRootEntries)
                {
                    countSql.Append($@"
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    countSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    countSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(countSql.ToString()))
                {
                    if (countRdr != null && countRdr.Read())
                    {
                        total = countRdr.GetInt32("total");
                    }
                }

                // Build main query with database-level sorting
                // Compact the main query to reduce prepare overhead
                var rowSql = new System.Text.StringBuilder(@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpId`, grp.`name` AS `grpName`
FROM "+ TABLE_NAME + " AS lc\r\n" +
"INNER JOIN "+ DAOThinClient.TABLE_NAME + " AS tc "+
"ON lc.`id` = tc.`id`\r\n" +
"LEFT JOIN " + DAOWsClient.TABLE_NAME + " AS ws ON lc.`id` = ws.`id`\r\n" +
"LEFT JOIN " + DAOLocks.TABLE_NAME + " AS lk ON lc.`id` = lk.`name`\r\n" +
"LEFT JOIN " + DAOThinClientGroup.TABLE_NAME + " AS grp ON lc.`grpid` = grp.`id`"
                + $@"
WHERE lc.`grpid` = {rootGroupId}");

                // The query already ends in a WHERE, so each filter that follows is added with
                // AND.
                var hasWhere = true;
                if (hideRootEntries)
                {
                    rowSql.Append(hasWhere
                        ? $@"
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)"
                        : $@"
WHERE lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");
                    hasWhere = true;
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    rowSql.Append(hasWhere
                        ? $@"
AND tc.`platform` = {(int)platformToFilter}"
                        : $@"
WHERE tc.`platform` = {(int)platformToFilter}");
                    hasWhere = true;
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    rowSql.Append(hasWhere
                        ? $@"
AND tc.`agent` = {(int)agentType}"
                        : $@"
WHERE tc.`agent` = {(int)agentType}");
                    hasWhere = true;
                }

                // Add cursor pagination condition for keyset pagination
                if (!string.IsNullOrEmpty(nextPageLink))
                {
                    try
                    {
                        // Parse the cursor from nextPageLink
                        var navTokens = CursorPaginationHelper.ParseCursorBasedNextPageLink(nextPageLink);
                        if (navTokens != null && navTokens.ContainsKey("LastId"))
                        {
                            var lastTcid = navTokens["LastId"]?.ToString();
                            if (!string.IsNullOrEmpty(lastTcid))
                            {
                                // Use the reusable helper method to build the pagination condition
                                // When grpid=0 (Thin Clients group), use groupExclusive=true to filter out clients in other groups
                                var paginationCondition = CursorPaginationHelper.BuildCursorPaginationCondition(lastTcid, groupId == 0, "tc");
                                rowSql.Append(paginationCondition);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If cursor parsing fails, continue without cursor condition
                    }
                }

                // The sort comes from BuildOrderByClause and is placed after the cursor condition
                // and before the LIMIT.
                rowSql.Append($@"
{BuildOrderByClause(sortBy, sortDirection, false, false)}");

                rowSql.Append($@"
LIMIT {pageSize}");

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(rowSql.ToString()))
                {
                    while (rdr != null && rdr.Read())
                    {
                        ThinClient tc = DAOThinClient.ReadClientData(rdr);

                        if (tc != null)
                        {
                            clients.Add(tc);
                        }
                    }
                }
            }

            return (clients, total);
        }


        /// <summary>
        /// Determines if the given sort field requires application-side sorting due to complex expressions
        /// </summary>
        /// <param name="sortBy">The property name to sort by</param>
        /// <returns>True if application-side sorting is required</returns>
        private static bool NeedsApplicationSideSorting(string sortBy)
        {
            // Lists the sort keys that GetThinClientListPaginated sorts in memory by default.
            // 'name' is among them, so name sorting goes to the application side unless the caller
            // passes useApplicationSideSorting.
            if (string.IsNullOrEmpty(sortBy))
                return false;

            // List of sort fields that have complex SQL expressions and need application-side sorting
            var complexSortFields = new[]
            {
                "name",
                "versionstring",
                "version",
                "imageversion", 
                "windowsimage",
                "wsagentversionstring",
                "htmlguiversion",
                "xmlconfigversion",
                "serialnumber",
                "biosversion",
                "platformname",
                "platformfullname",
                "lastappliedtemplate"
            };

            // The comparison is on the lower-cased name, so 'VersionString' matches as well.
            return complexSortFields.Contains(sortBy.ToLower());
        }

        /// <summary>
        /// Gets thin client entities for the specified group with page-based paging, platform filter, agent type filter, hideGroupedRootEntries, and sorting.
        /// </summary>
        /// <param name="groupId">The group ID to filter by.</param>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="platformToFilter">The platform filter.</param>
        /// <param name="agentType">The agent type filter.</param>
        /// <param name="hideGroupedRootEntries">Hide root entries of clients that also belong to another group.</param>
        /// <param name="sortBy">The property name to sort by (optional)</param>
        /// <param name="sortDirection">The sort direction: asc or desc (default: asc)</param>
        /// <returns>The thin client entity list and total count.</returns>
        public static (List<ThinClient> clients, int total) GetThinClientListPaginated(
            int groupId,
            int page,
            int pageSize,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            string sortBy = null,
            string sortDirection = null,
            bool? useApplicationSideSorting = null,
            int? effectiveRootGroupId = null)
        {
            var clients = new List<ThinClient>();
            int total = 0;
            // rootGroupId is taken from effectiveRootGroupId alone and not from groupId. It is
            // used only in the hide branch below.
            var hideRootEntries = IsEffectiveRootForHideRule(groupId, hideGroupedRootEntries, effectiveRootGroupId);
            var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);

            if (DBConnection.Instance.Connected)
            {
                // The root-only branch counts and pages in the database, then returns, skipping
                // the application-side sort below. Page 3 with a page size of 50 reads 50 rows
                // after skipping 100.
                if (hideRootEntries)
                {
                    var hiddenCountSql = new StringBuilder($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
WHERE lc.`grpid` = {rootGroupId}
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");

                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        hiddenCountSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                    }

                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        hiddenCountSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                    }

                    using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(hiddenCountSql.ToString()))
                    {
                        if (countRdr != null && countRdr.Read())
                        {
                            total = countRdr.GetInt32("total");
                        }
                    }

                    var hiddenPageSql = new StringBuilder($@"
SELECT DISTINCT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = {rootGroupId}
AND lc.`id` IN (
    SELECT `id`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
)");

                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        hiddenPageSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                    }

                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        hiddenPageSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                    }

                    hiddenPageSql.Append($@"
{BuildOrderByClause(sortBy, sortDirection, false, true)}
LIMIT {pageSize} OFFSET {(page - 1) * pageSize}");

                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(hiddenPageSql.ToString()))
                    {
                        while (rdr != null && rdr.Read())
                        {
                            ThinClient tc = DAOThinClient.ReadClientData(rdr);
                            if (tc != null)
                            {
                                clients.Add(tc);
                            }
                        }
                    }

                    // Returns here, so nothing below runs for a group that shows the root-only
                    // listing.
                    return (clients, total);
                }

                // First get the total count for the group
                var countSql = new StringBuilder($@"
SELECT COUNT(DISTINCT tc.`id`) AS total
FROM {DAOThinClient.TABLE_NAME} AS tc
LEFT JOIN logical_client AS lc ON lc.`id` = tc.`id` AND lc.`grpid` = {groupId}
");

                bool hasWhereClause = false;

                // For group 0 the join picks only root rows and this WHERE lets every client
                // through, so the count covers every row of the client table. That matches the
                // group 0 row query below, which reads client directly. For group 5 only clients
                // with a row in group 5 count.
                countSql.Append($@"
WHERE ({groupId} = 0 OR lc.`grpid` = {groupId})");
                hasWhereClause = true;
                
                // Exclude root entries (grpid = 0) when requested
                if (hideGroupedRootEntries)
                {
                    countSql.Append(hasWhereClause ? "\r\nAND lc.`grpid` != 0" : "\r\nWHERE lc.`grpid` != 0");
                    hasWhereClause = true;
                }
                
                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    countSql.Append(hasWhereClause ? $@"
AND tc.`platform` = {(int)platformToFilter}" : $@"
WHERE tc.`platform` = {(int)platformToFilter}");
                    hasWhereClause = true;
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    countSql.Append(hasWhereClause ? $@"
AND tc.`agent` = {(int)agentType}" : $@"
WHERE tc.`agent` = {(int)agentType}");
                    hasWhereClause = true;
                }



                using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(countSql.ToString()))
                {
                    if (countRdr != null && countRdr.Read())
                    {
                        total = countRdr.GetInt32("total");
                    }
                }

                // STREAMING OFFSET/LIMIT: Build SQL query with conditional filtering to handle both cases
                var rowSql = new StringBuilder();
                // The group 0 query reads every row of the client table, with grpId fixed to 0
                // and grpName to 'Thin Clients'. Clients missing from logical_client still show.
                // That query starts without a WHERE, while the subgroup query already has one.
                hasWhereClause = false;
                
                // Always include timestamp columns needed for alive calculations, populate lockId, grpId and grpName columns
                if (groupId == 0)
                {
                    // When fetching from master group (Thin Clients), fetch directly from client table
                    // to ensure all clients are included, even those without entries in logical_client table
                    rowSql = new StringBuilder(@"
SELECT DISTINCT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, 0 AS `grpId`, 'Thin Clients' AS `grpName`
FROM client AS tc
LEFT JOIN " + DAOWsClient.TABLE_NAME + @" AS ws ON tc.`id` = ws.`id`
LEFT JOIN " + DAOLocks.TABLE_NAME + " AS lk ON tc.`id` = lk.`name`");
                }
                else
                {
                    // When fetching from specific subgroups, use logical_client join
                    rowSql = new StringBuilder($@"
SELECT DISTINCT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN {DAOLocks.TABLE_NAME} AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = {groupId}");
                    // Reached for a subgroup. For group 0 this point is reached only when
                    // hideGroupedRootEntries is false, because group 0 with the flag set already
                    // returned from the root-only branch.
                    hasWhereClause = true;
                }

                // Apply WHERE conditions based on groupId
                if (groupId == 0)
                {
                    // When fetching from master group, add WHERE clauses directly
                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                        // The group 0 query has no WHERE yet, so the platform filter opens one,
                        // and the agent filter then adds AND or WHERE depending on whether it ran.
                        rowSql.Append($@"
WHERE tc.`platform` = {(int)platformToFilter}");
                        hasWhereClause = true;
                    }
                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        rowSql.Append(hasWhereClause ? $@"
AND tc.`agent` = {(int)agentType}" : $@"
WHERE tc.`agent` = {(int)agentType}");
                        hasWhereClause = true;
                    }
                }
                else
                {
                    // When fetching from subgroups, add filters
                    if (hideGroupedRootEntries)
                    {
                        rowSql.Append($@"
AND lc.`grpid` != 0");
                    }
                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        rowSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                    }
                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        rowSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                    }
                }

                // Check if this sort field requires application-side sorting
                bool requiresApplicationSideSorting = useApplicationSideSorting ?? NeedsApplicationSideSorting(sortBy);
                
                // An explicit useApplicationSideSorting wins. Otherwise
                // NeedsApplicationSideSorting decides from the field name.
                if (requiresApplicationSideSorting)
                {
                    // For complex computed fields, use a two-step approach:
                    // Step 1: Get total count
                    var totalCountSql = new StringBuilder();
                    // Counts again with the same filters and overwrites total, so this path
                    // reports its own count and not the one computed above.
                    if (groupId == 0)
                    {
                        // When fetching from master group, count from client table
                        totalCountSql.Append("\r\nSELECT COUNT(DISTINCT tc.`id`) AS total\r\nFROM client AS tc\r\nWHERE 1 = 1");
                    }
                    else
                    {
                        // When fetching from subgroups, count from logical_client join
                        totalCountSql.Append($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
WHERE lc.`grpid` = {groupId}");
                    }
                    
                    if (hideGroupedRootEntries)
                    {
                        if (groupId == 0)
                        {
                            // For Thin Clients group, exclude clients that belong to any other group
                            totalCountSql.Append($@"
AND tc.`id` NOT IN (SELECT DISTINCT lc2.`id` FROM logical_client AS lc2 WHERE lc2.`grpid` != 0)");
                        }
                        else
                        {
                            // For specific groups, exclude root entries (grpid = 0)
                            totalCountSql.Append($@"
AND lc.`grpid` != 0");
                        }
                    }
                    
                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        totalCountSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                    }

                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        totalCountSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                    }

                    using (MySqlDataReader totalCountRdr = DBConnection.Instance.ExecuteReader(totalCountSql.ToString()))
                    {
                        if (totalCountRdr != null && totalCountRdr.Read())
                        {
                            total = totalCountRdr.GetInt32("total");
                        }
                    }

                    // Step 2: Get all matching records for application-side sorting
                    var allRecordsSql = new StringBuilder(rowSql.ToString());
                    // Alive clients are ordered first; the requested sort is applied afterwards on the application side
                    if (string.IsNullOrEmpty(sortBy) || 
                        (sortBy.Equals("name", StringComparison.OrdinalIgnoreCase) && "asc".Equals(sortDirection, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Use CASE statement for name ascending sorting to ensure empty names go last
                        var timestamp = DateTime.Now.AddMinutes(-3).ToFileTime();
                        // The database supplies only the liveness bucket and id order. The
                        // requested sort is applied afterwards, on the full list in memory.
                        var orderByClause = $"ORDER BY CASE WHEN tc.`alive` = 1 OR (tc.`alive` = 0 AND tc.`time_stamp` > {timestamp}) THEN 1 ELSE 0 END DESC, tc.`id` ASC";
                        allRecordsSql.Append($@"
{orderByClause}");
                    }
                    else
                    {
                        // For all other cases, just use alive column ordering
                        allRecordsSql.Append($@"
ORDER BY tc.`alive` DESC, tc.`id` ASC");
                    }

                    // Loads every matching row with no LIMIT, so memory and time grow with the
                    // size of the group.
                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(allRecordsSql.ToString()))
                    {
                        int recordCount = 0;
                        while (rdr != null && rdr.Read())
                        {
                            ThinClient tc = DAOThinClient.ReadClientData(rdr);
                            if (tc != null)
                            {
                                clients.Add(tc);
                                recordCount++;
                            }
                        }
                    }
                    
                    // Apply primary timestamp-based alive sorting first, then custom sorting if specified
                    if (!string.IsNullOrEmpty(sortBy) && !string.IsNullOrEmpty(sortDirection))
                    {
                        // Runs only when both sortBy and sortDirection are given. Otherwise the
                        // database order from above is kept.
                        clients = TC.ThinClientSortingService.SortThinClientsEnhanced(clients, sortBy, sortDirection);
                    }

                    // Apply paging after sorting on the application side
                    var skip = (page - 1) * pageSize;
                    // Pages after sorting, so page 2 with a size of 25 returns items 26 to 50 of
                    // the sorted list, or fewer near the end.
                    clients = clients.Skip(skip).Take(pageSize).ToList();
                }
                else
                {
                    // DATABASE SORTING: For simple database fields, use database-level sorting
                    var orderByClause = BuildOrderByClause(sortBy, sortDirection, false, true);
                    // The isMainGroup argument is true here, so a 'groupname' sort becomes a
                    // constant key and adds nothing after alive.
                    rowSql.Append($@"
{orderByClause}");
                    
                    // Debug output to track sorting behavior
                    Logging.ServerLog.LogDebug($"ALIVE_DEBUG: Database-level sorting - SortBy: {sortBy ?? "null"}, OrderByClause: {orderByClause}");
                    
                    // Page numbers start at 1: page 1 gives OFFSET 0 and page 4 with a size of 20
                    // gives OFFSET 60.
                    var offset = (page - 1) * pageSize;
                    rowSql.Append($@"
LIMIT {pageSize} OFFSET {offset}");

                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(rowSql.ToString()))
                    {
                        int recordCount = 0;
                        while (rdr != null && rdr.Read())
                        {
                            ThinClient tc = DAOThinClient.ReadClientData(rdr);

                            if (tc != null)
                            {
                                clients.Add(tc);
                                recordCount++;
                            }
                        }
                    }
                }
            }

            return (clients, total);
        }

        /// <summary>
        /// Gets thin client entities with page-based paging and search string.
        /// </summary>
        /// <param name="groupId">The group ID to search in; 0 searches every group.</param>
        /// <param name="searchString">The search string to filter by name.</param>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="platformToFilter">The platform filter.</param>
        /// <param name="agentType">The agent type filter.</param>
        /// <param name="hideGroupedRootEntries">Hide root entries of clients that also belong to another group.</param>
        /// <returns>The thin client entity list and total count.</returns>
        public static (List<ThinClient> clients, int total) GetThinClientListPaginatedWithSearch(
            int groupId,
            string searchString,
            int page,
            int pageSize,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            string sortBy = null,
            string sortDirection = null)
        {
            List<ThinClient> clients = new List<ThinClient>();
            int total = 0;

            if (DBConnection.Instance.Connected)
            {
                var whereClause = BuildSearchWhereClause(searchString);

                // The opening WHERE keeps single-membership ids as they are and drops the root row
                // of ids with several rows, whatever hideGroupedRootEntries says. @grpid 0 then
                // allows every group, and any other value narrows the list to that group. The
                // group join is needed because the search clause tests grp.`name`.
                var countSql = new System.Text.StringBuilder($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) = 1)
    OR (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) > 1) AND lc.`grpid` != 0))
AND (@grpid = 0 OR lc.`grpid` = @grpid)
");

                if (!string.IsNullOrEmpty(whereClause))
                {
                    countSql.Append($" AND {whereClause}");
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    countSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    countSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(countSql.ToString(), new MySqlParameter("@grpid", groupId)))
                {
                    if (countRdr != null && countRdr.Read())
                    {
                        total = countRdr.GetInt32("total");
                    }
                }

                // The row query runs only when the count found a match, so an empty search costs
                // one query.
                if (total > 0)
                {
                    // SELECT DISTINCT keeps one row per membership. A client that matches in two
                    // groups appears twice, with different grpId and grpName.
                    var rowSql = new System.Text.StringBuilder($@"
SELECT DISTINCT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
WHERE (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) = 1)
    OR (lc.`id` IN (SELECT `id` FROM {TABLE_NAME} GROUP BY `id` HAVING COUNT(`id`) > 1) AND lc.`grpid` != 0))
AND (@grpid = 0 OR lc.`grpid` = @grpid)
");

                    if (!string.IsNullOrEmpty(whereClause))
                    {
                        rowSql.Append($" AND {whereClause}");
                    }

                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        rowSql.Append($@"
AND tc.`platform` = {(int)platformToFilter}");
                    }

                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        rowSql.Append($@"
AND tc.`agent` = {(int)agentType}");
                    }

                    // Apply database-level sorting
                    var orderByClause = BuildOrderByClause(sortBy, sortDirection);
                    rowSql.Append($@"
{orderByClause}");

                    // Pages by LIMIT and OFFSET, with page numbers starting at 1.
                    var offset = (page - 1) * pageSize;
                    rowSql.Append($@"
LIMIT {pageSize} OFFSET {offset}");

                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(rowSql.ToString(), new MySqlParameter("@grpid", groupId)))
                    {
                        while (rdr != null && rdr.Read())
                        {
                            ThinClient tc = DAOThinClient.ReadClientData(rdr);

                            if (tc != null)
                            {
                                clients.Add(tc);
                            }
                        }
                    }
                }
            }

            return (clients, total);
        }


        /// <summary>
        /// Gets thin client entities with cursor-based pagination (streaming) and search string.
        /// </summary>
        /// <param name="searchString">The search string to filter by name.</param>
        /// <param name="pageSize">Page size.</param>
        /// <param name="nextPageLink">Next page link (contains cursor information for pagination).</param>
        /// <param name="platformToFilter">The platform filter.</param>
        /// <param name="agentType">The agent type filter.</param>
        /// <param name="hideGroupedRootEntries">Hide root entries of clients that also belong to another group.</param>
        /// <param name="sortBy">The property name to sort by (optional)</param>
        /// <param name="sortDirection">The sort direction: asc or desc (default: asc)</param>
        /// <returns>The thin client entity list and total count.</returns>
        public static (List<ThinClient> clients, int total) GetThinClientListCursorPaginatedWithSearch(
            string searchString,
            int pageSize,
            string nextPageLink,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            string sortBy = null,
            string sortDirection = null)
        {
            List<ThinClient> clients = new List<ThinClient>();
            int total = 0;

            if (DBConnection.Instance.Connected)
            {
                var whereClause = BuildSearchWhereClause(searchString);

                // This count has no group filter and no root rule. It covers every membership row
                // that matches the search, platform and agent filters, and a client is counted
                // once however many groups it is in.
                var countSql = new System.Text.StringBuilder($@"
SELECT COUNT(DISTINCT lc.`id`) AS total
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
");
                var hasWhereClause = false;

                if (!string.IsNullOrEmpty(whereClause))
                {
                    countSql.Append($@"
WHERE {whereClause}");
                    hasWhereClause = true;
                }

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    countSql.Append(hasWhereClause ? $@"
AND tc.`platform` = {(int)platformToFilter}" : $@"
WHERE tc.`platform` = {(int)platformToFilter}");
                    hasWhereClause = true;
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    countSql.Append(hasWhereClause ? $@"
AND tc.`agent` = {(int)agentType}" : $@"
WHERE tc.`agent` = {(int)agentType}");
                    hasWhereClause = true;
                }

                using (MySqlDataReader countRdr = DBConnection.Instance.ExecuteReader(countSql.ToString()))
                {
                    if (countRdr != null && countRdr.Read())
                    {
                        total = countRdr.GetInt32("total");
                    }
                }

                // When nothing matches, the cursor is not parsed and no row query runs.
                if (total > 0)
                {
                    // Parse the cursor from nextPageLink
                    var navTokens = CursorPaginationHelper.ParseCursorBasedNextPageLink(nextPageLink);
                    // A null navTokens or a missing LastId leaves lastTcid null, and the first
                    // page is returned.
                    var lastTcid = navTokens?.ContainsKey("LastId") == true ? navTokens["LastId"]?.ToString() : null;

                    var rowSql = new System.Text.StringBuilder($@"
SELECT DISTINCT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`,
    lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM {TABLE_NAME} AS lc
INNER JOIN {DAOThinClient.TABLE_NAME} AS tc ON lc.`id` = tc.`id`
LEFT JOIN {DAOWsClient.TABLE_NAME} AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN {DAOThinClientGroup.TABLE_NAME} AS grp ON lc.`grpid` = grp.`id`
");
                    hasWhereClause = false;

                    if (!string.IsNullOrEmpty(whereClause))
                    {
                        rowSql.Append($@"
WHERE {whereClause}");
                        hasWhereClause = true;
                    }

                    if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                    {
                        rowSql.Append(hasWhereClause ? $@"
AND tc.`platform` = {(int)platformToFilter}" : $@"
WHERE tc.`platform` = {(int)platformToFilter}");
                        hasWhereClause = true;
                    }

                    if (agentType.HasValue && agentType != AgentType.Unknown)
                    {
                        rowSql.Append(hasWhereClause ? $@"
AND tc.`agent` = {(int)agentType}" : $@"
WHERE tc.`agent` = {(int)agentType}");
                        hasWhereClause = true;
                    }

                    // Add cursor pagination condition for keyset pagination
                    // Continue after the last client: lower alive value, or same alive value and greater id
                    if (!string.IsNullOrEmpty(lastTcid))
                    {
                        // The condition reads the cursor client's alive value through a subquery.
                        // It matches the default order of alive descending and then id ascending,
                        // but not the other orders BuildOrderByClause can produce.
                        rowSql.Append(hasWhereClause
                            ? $@"
AND (tc.`alive` < (SELECT tc2.`alive` FROM client AS tc2 WHERE tc2.`id` = @lastTcid) 
     OR (tc.`alive` = (SELECT tc2.`alive` FROM client AS tc2 WHERE tc2.`id` = @lastTcid) 
         AND tc.`id` > @lastTcid))"
                            : $@"
WHERE (tc.`alive` < (SELECT tc2.`alive` FROM client AS tc2 WHERE tc2.`id` = @lastTcid) 
       OR (tc.`alive` = (SELECT tc2.`alive` FROM client AS tc2 WHERE tc2.`id` = @lastTcid) 
           AND tc.`id` > @lastTcid))");
                    }

                    // Apply database-level sorting (cursor pagination always uses non-application-side sorting)
                    var orderByClause = BuildOrderByClause(sortBy, sortDirection);
                    rowSql.Append($@"
{orderByClause}");

                    // Auto-limit based on page size
                    rowSql.Append($@"
LIMIT {pageSize}");

                    // The parameter is passed only when the SQL refers to it.
                    var rowParams = string.IsNullOrEmpty(lastTcid)
                        ? new MySqlParameter[0]
                        : new[] { new MySqlParameter("@lastTcid", lastTcid) };

                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(rowSql.ToString(), rowParams))
                    {
                        while (rdr != null && rdr.Read())
                        {
                            ThinClient tc = DAOThinClient.ReadClientData(rdr);

                            if (tc != null)
                            {
                                clients.Add(tc);
                            }
                        }
                    }
                }
            }

            return (clients, total);
        }


        /// <summary>
        /// Builds the WHERE clause for search filtering that applies to all grouped rows.
        /// </summary>
        /// <param name="searchString">The search string to filter by.</param>
        /// <returns>The WHERE clause string for all grouped rows.</returns>
        private static string BuildSearchWhereClause(string searchString)
        {
            // An empty or null search adds no condition, and callers then skip the AND.
            if (string.IsNullOrEmpty(searchString))
                return string.Empty;

            // Escape backslashes and single quotes to prevent SQL injection
            var escapedSearchString = searchString.Replace("\\", "\\\\").Replace("'", "''");

            // Each term is a contains-match against name, vers, domain_name, group name, id and
            // info, and any one hit includes the row. Percent and underscore in the input are left
            // as typed, so LIKE treats them as wildcards.
            return $@"(
    tc.`name` LIKE '%{escapedSearchString}%' OR
    tc.`vers` LIKE '%{escapedSearchString}%' OR
    tc.`domain_name` LIKE '%{escapedSearchString}%' OR
    grp.`name` LIKE '%{escapedSearchString}%' OR
    tc.`id` LIKE '%{escapedSearchString}%' OR
    tc.`info` LIKE '%{escapedSearchString}%'
)";
        }


        /// <summary>
        /// Gets all thin client entity id's for the specified group id and platform.
        /// </summary>
        /// <returns>The thin client entity id's list.</returns>
        /// <param name="grpid">The group id.</param>
        /// <param name="platformToFilter">The platform filter.</param>
        public static List<string> GetClientIdList(
            int grpid,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            int? effectiveRootGroupId = null
        )
        {
            List<string> client_ids = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                var sqlFormatString = new System.Text.StringBuilder($@"
SELECT t1.`id`");

                // The root-only form swaps logical_client for a derived table of ids whose single
                // row is in the root group, as in GetThinClientList.
                if (IsEffectiveRootForHideRule(grpid, hideGroupedRootEntries, effectiveRootGroupId))
                {
                    var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
                    sqlFormatString.Append($@"
FROM (
    SELECT `id`, MIN(`grpid`) AS `grpid`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
) AS t1");
                }
                else
                {
                    sqlFormatString.Append($@"
FROM {TABLE_NAME} AS t1");
                }

                // The test t2.`id` != 'unknown' also drops memberships with no client row, because
                // comparing NULL is not true. So only ids present in the client table are listed.
                sqlFormatString.Append($@"
LEFT JOIN {DAOThinClient.TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t1.`grpid` = {grpid} AND t2.`id` != 'unknown'");

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    sqlFormatString.Append($@"
AND t2.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    sqlFormatString.Append($@"
AND t2.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sqlFormatString.ToString()))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        // Ids come back in the order the server returns them, with no ORDER BY.
                        client_ids.Add(rdr.GetString(0));
                    }
                }
            }

            return client_ids;
        }

        /// <summary>
        /// Gets all logical clients for the specified group id and platform.
        /// </summary>
        /// <returns>The logical client list.</returns>
        /// <param name="grpid">The group id.</param>
        /// <param name="platformToFilter">The platform filter.</param>
        public static List<LogicalClient> GetLogicalClientList(
            int grpid,
            ClientPlatform? platformToFilter = null,
            AgentType? agentType = null,
            bool hideGroupedRootEntries = false,
            int? effectiveRootGroupId = null
        )
        {
            List<LogicalClient> client_list = new List<LogicalClient>();

            if (DBConnection.Instance.Connected)
            {
                var sqlFormatString = new System.Text.StringBuilder($@"
SELECT t1.*");

                // Uses the same root-only choice as GetClientIdList, but returns whole membership
                // rows.
                if (IsEffectiveRootForHideRule(grpid, hideGroupedRootEntries, effectiveRootGroupId))
                {
                    var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
                    // MIN over a single row returns that row's own values, so the derived table
                    // carries the real grpid and dynamic flag of each root-only client.
                    sqlFormatString.Append($@"
FROM (
    SELECT `id`, MIN(`grpid`) AS `grpid`, MIN(`dynamic`) AS `dynamic`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
) AS t1");
                }
                else
                {
                    sqlFormatString.Append($@"
FROM {TABLE_NAME} AS t1");
                }

                sqlFormatString.Append($@"
LEFT JOIN {DAOThinClient.TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t1.`grpid` = {grpid} AND t2.`id` != 'unknown'");

                if (platformToFilter.HasValue && platformToFilter != ClientPlatform.Unknown)
                {
                    sqlFormatString.Append($@"
AND t2.`platform` = {(int)platformToFilter}");
                }

                if (agentType.HasValue && agentType != AgentType.Unknown)
                {
                    sqlFormatString.Append($@"
AND t2.`agent` = {(int)agentType}");
                }

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sqlFormatString.ToString()))
                {
                    while (rdr != null && rdr.HasRows && rdr.Read())
                    {
                        // Columns are read by position as id, grpid and dynamic, which relies on
                        // logical_client's column order, since t1.* is selected.
                        client_list.Add(new LogicalClient(rdr.GetString(0), rdr.GetInt32(1), rdr.GetBoolean(2)));
                    }
                }
            }

            return client_list;
        }

        /// <summary>
        /// Gets the distinct last IP addresses of the clients in the specified grpid.
        /// </summary>
        /// <returns>The IP address list.</returns>
        /// <param name="grpid">The group id.</param>
        public static List<string> GetIpAddressList(
            int grpid,
            bool hideGroupedRootEntries = false,
            int? effectiveRootGroupId = null
        )
        {
            List<string> ip_list = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                var sqlFormatString = new System.Text.StringBuilder($@"
SELECT DISTINCT(t2.`lastip`)");

                if (IsEffectiveRootForHideRule(grpid, hideGroupedRootEntries, effectiveRootGroupId))
                {
                    var rootGroupId = GetRootGroupForHideRule(effectiveRootGroupId);
                    sqlFormatString.Append($@"
FROM (
    SELECT `id`, MIN(`grpid`) AS `grpid`
    FROM {TABLE_NAME}
    GROUP BY `id`
    HAVING COUNT(*) = 1 AND MIN(`grpid`) = {rootGroupId}
) AS t1");
                }
                else
                {
                    sqlFormatString.Append($@"
FROM {TABLE_NAME} AS t1");
                }

                // grpid is written into the text as an int, and the LEFT JOIN keeps memberships
                // whose client row is missing, which then read as NULL.
                sqlFormatString.Append($@"
LEFT JOIN {DAOThinClient.TABLE_NAME} AS t2 ON t1.`id` = t2.`id`
WHERE t1.`grpid` = {grpid}
ORDER BY t2.`lastip`
");

                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(sqlFormatString.ToString()))
                {
                    if (rdr != null && rdr.HasRows)
                    {
                        // A client with no lastip (or no client row) sorts first as NULL and is
                        // skipped.
                        while (rdr.Read())
                        {
                            if (!rdr.IsDBNull(0))
                                ip_list.Add(rdr.GetString(0));
                        }
                    }
                }
            }

            return ip_list;
        }
    }
}
