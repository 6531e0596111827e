using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using MySqlConnector;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Static data access for thinclient_group. Groups form a tree through pid, with the root row
    /// at ID 0 and pid -1. List-valued columns hold ';'-joined values. All methods use
    /// DBConnection.Instance, and most return an empty result, null or -1 when it is not connected.
    /// </summary>
    public class DAOThinClientGroup
    {
        public const string TABLE_NAME = "thinclient_group";
        public const string GROUP_FILTER_TABLE_NAME = "group_filters";
        /// <summary>
        /// Must match the function name in the CREATE FUNCTION text and in the descendant queries.
        /// </summary>
        public const string DESCENDANT_SUBQUERY_FUNCTION_NAME = "tcgroup_descendant_subquery";

        //Definitions for creating the default/root thin client group
        protected const int DEFAULT_ROOT_GROUP_ID = 0;
        /// <summary>
        /// The root's pid. No group has ID -1, so walks up the hierarchy end at the root.
        /// </summary>
        protected const int DEFAULT_ROOT_GROUP_PID = -1;
        protected const string DUMMY_NAME = "dummy";
        protected const string TCGROUP_UUID_TRIGGER_NAME = "init_tcgroup_uuid";

        //Store these columns booleans here for faster calling of functions to update/insert data in the table
        static bool Ip1FieldExists;
        /// <summary>
        /// Both flags are set on each Init and shared by all callers. ReadGroupData reads ip1 and
        /// ip2 only while they are true.
        /// </summary>
        static bool Ip2FieldExists;

        #region DB Table Functions


        /// <summary>
        /// Creates the thinclient group database table.
        /// </summary>
        public static void CreateDatabaseTable()
        {
            try
            {
                // The VerifyColumnAndDefaultValue chain in Init mirrors the column order here. pid
                // defaults to 0, so a row inserted without a pid sits directly under the root.
                DBConnection.Instance.ExecSQL(
                    @"
CREATE TABLE IF NOT EXISTS `thinclient_group` (
	`id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	`pid` INT NOT NULL DEFAULT 0,
	`type` TINYINT NOT NULL DEFAULT 1,
	`name` VARCHAR(64) NOT NULL,
	`desc` VARCHAR(128) NOT NULL DEFAULT '',
	`usePlatformFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`platform` TINYINT NOT NULL DEFAULT 0,
	`agentType` TINYINT NOT NULL DEFAULT 0,
	`useModelFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useVersionFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useMacFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useNameFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useIpFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useRegCodeFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`autoNameClients` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwUpdate` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwVersion` VARCHAR(128) NOT NULL DEFAULT '',
	`autoFwDoFactory` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwUsePeer` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwAddons` TEXT NULL DEFAULT NULL,
	`configGroupIds` TEXT NULL DEFAULT NULL,
	`xmlConfigObjectIds` TEXT NULL DEFAULT NULL,
	`factoryBeforeAutoConfig` TINYINT(1) NOT NULL DEFAULT 0,
	`modelFilter` TEXT NULL DEFAULT NULL,
	`versionFilter` TEXT NULL DEFAULT NULL,
	`macFilter` TEXT NULL DEFAULT NULL,
	`nameFilter` TEXT NULL DEFAULT NULL,
	`ipAddressFilter` TEXT NULL DEFAULT NULL,
	`regCodeFilter` TEXT NULL DEFAULT NULL,
	`dfwOptions` TEXT NULL DEFAULT NULL,
	`configuredIds` TEXT NULL DEFAULT NULL,
    INDEX `idx_pid` (`pid`),
	INDEX `idx_thinclient_group_pid_type` (`pid`, `type`),
	INDEX `idx_thinclient_group_name` (`name`),
	INDEX `idx_thinclient_group_type_pid` (`type`, `pid`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }
            catch (Exception ex)
            {
                // Errors are only logged, so Init carries on.
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the group filter database table
        /// </summary>
        [Obsolete("The filters have been migrated to the main thinclient_group table, and the group_filters table will no longer be used.")]
        public static void CreateGroupFilterDatabaseTable()
        {
            try
            {
                DBConnection.Instance.ExecSQL(
                    @"
CREATE TABLE IF NOT EXISTS `group_filters` (
    `groupId` INT NOT NULL PRIMARY KEY,
    `useRegCodeFilter` TINYINT(1) NOT NULL,
    `regCodeFilter` TEXT NOT NULL,
    `ipAddressFilter` TEXT NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Checks to see if a group has a filter entry in the old group_filters table.
        /// </summary>
        /// <param name="groupId">The group ID to look for.</param>
        /// <returns>True if the group has a filter entry in the old group_filters table.</returns>
        [Obsolete("The filters have been migrated to the main thinclient_group table, and the group_filters table will no longer be used.")]
        public static bool FilterExists(int groupId)
        {
            // Valid only while group_filters exists, which is why MigrateFilters calls it inside a
            // TableExists check. Returns false when disconnected.
            return DBConnection.Instance.Connected &&
                   Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($@"SELECT EXISTS (SELECT 1 FROM {GROUP_FILTER_TABLE_NAME} WHERE groupId = {groupId} LIMIT 1)"));
        }

        /// <summary>
        /// Creates the DB subquery function for retrieving descendants
        /// of a group. Used in the GetAllDescendantsIdList function.
        /// </summary>
        public static void CreateDescendantSubQueryFunction()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME))
                {
                    // The function returns one descendant per call and walks the tree depth-first.
                    // It keeps its place in session variables that the calling query sets first:
                    // @start_with is the group whose subtree is walked, @id is the last group
                    // returned, and @lvl is the depth of the returned group, where 1 means a
                    // direct child. Each call looks for the lowest-ID child of @id. If there is
                    // none, it climbs to the parent and looks for the next sibling above the ID it
                    // came from. It ends with NULL once it climbs back to @start_with with nothing
                    // left. Example: with 2 and 3 under 1 and 4 under 2, starting at 1 the calls
                    // return 2 (level 1), 4 (level 2), 3 (level 1) and then NULL. When a SELECT
                    // INTO finds no row, the handler sets @id to NULL. The DROP runs only inside
                    // the existence check, so a changed body here reaches only databases that do
                    // not have the function yet.
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS tcgroup_descendant_subquery;

CREATE FUNCTION tcgroup_descendant_subquery(value INT) RETURNS INT
NOT DETERMINISTIC
READS SQL DATA
BEGIN
    DECLARE _id INT;
    DECLARE _pid INT;
    DECLARE _next INT;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET @id = NULL;

	SET _pid = @id;
	SET _id = -1;

	IF @id IS NULL THEN
		RETURN NULL;
	END IF;

	LOOP
		SELECT MIN(`id`)
		INTO @id
		FROM thinclient_group
		WHERE `pid` = _pid
		AND `id` > _id;

        IF @id IS NOT NULL OR _pid = @start_with THEN
            SET @lvl = @lvl + 1;
            RETURN @id;
        END IF;

        SET @lvl := @lvl - 1;

        SELECT `id`, `pid`
		INTO _id, _pid
		FROM thinclient_group
		WHERE `id` = _pid;
	END LOOP;
END
");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Initializes the database table for thin client groups.
        /// Creates the table if it doesn't exist, or ensures the table is using the InnoDB engine if it does exist.
        /// </summary>
        /// <returns>True if the table was successfully created and/or initialized.</returns>
        public static bool Init()
        {
            try
            {
                // A fresh table gets the full current layout, so the column, index and import
                // steps below apply only to an existing table.
                if (!DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    CreateDatabaseTable();
                }
                else
                {
                    // Make sure the table is using the more efficient InnoDB storage engine
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME);

                    // Add any missing columns with default values (older installs will be missing some columns that are required to function properly)
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "pid", "int", true, "0", "id");
                    // As with pid above, the last argument is the column that precedes this one in
                    // CREATE TABLE. Keep the two layouts in step when adding a column.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "type", "TINYINT", true, "1", "pid");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "desc", "VARCHAR(128)", true, "''", "name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "usePlatformFilter", "TINYINT(1)", true, "0", "desc");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "platform", "TINYINT", true, "0", "usePlatformFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "agentType", "TINYINT", true, "0", "platform");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useModelFilter", "TINYINT(1)", true, "0", "agentType");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useVersionFilter", "TINYINT(1)", true, "0", "useModelFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useMacFilter", "TINYINT(1)", true, "0", "useVersionFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useNameFilter", "TINYINT(1)", true, "0", "useMacFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useIpFilter", "TINYINT(1)", true, "0", "useNameFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "useRegCodeFilter", "TINYINT(1)", true, "0", "useIpFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoNameClients", "TINYINT(1)", true, "0", "useRegCodeFilter");
                    // Naming patterns are read from group_autonaming (naming_pattern) by the group
                    // queries, so this column is dropped.
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "namingPattern"))
                    {
                        DBConnection.Instance.DropColumn(TABLE_NAME, "namingPattern");
                    }
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoFwUpdate", "TINYINT(1)", true, "0", "autoNameClients");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoFwVersion", "VARCHAR(128)", true, "''", "autoFwUpdate");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoFwDoFactory", "TINYINT(1)", true, "0", "autoFwVersion");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoFwUsePeer", "TINYINT(1)", true, "0", "autoFwDoFactory");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "autoFwAddons", "TEXT", false, "NULL", "autoFwUsePeer");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "configGroupIds", "TEXT", false, "NULL", "autoFwAddons");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "xmlConfigObjectIds", "TEXT", false, "NULL", "configGroupIds");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "factoryBeforeAutoConfig", "TINYINT(1)", true, "0", "xmlConfigObjectIds");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "modelFilter", "TEXT", false, "NULL", "factoryBeforeAutoConfig");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "versionFilter", "TEXT", false, "NULL", "modelFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "macFilter", "TEXT", false, "NULL", "versionFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "nameFilter", "TEXT", false, "NULL", "macFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ipAddressFilter", "TEXT", false, "NULL", "nameFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "regCodeFilter", "TEXT", false, "NULL", "ipAddressFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "dfwOptions", "TEXT", false, "NULL", "regCodeFilter");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "configuredIds", "TEXT", false, "NULL", "dfwOptions");

                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_pid", new[] { "pid" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_thinclient_group_pid_type", new[] { "pid", "type" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_thinclient_group_name", new[] { "name" });
                    DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_thinclient_group_type_pid", new[] { "type", "pid" });

                    // Runs only for an existing table. On a fresh install the descendant queries
                    // create the function on first use.
                    CreateDescendantSubQueryFunction();
                    // Runs after the columns are verified, because the groups it inserts write
                    // configGroupIds and the filter columns.
                    ImportLogicalGroupTable();
                }

                // Runs on both paths. Each part checks for the old group_filters table or the ip1
                // column itself, so it does nothing on a fresh install.
                MigrateFilters();

                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME);

                // Read after MigrateFilters, which drops ip1 and ip2 once converted, so these
                // flags reflect the migrated schema.
                Ip1FieldExists = DBConnection.Instance.ColumnExists(TABLE_NAME, "ip1");
                Ip2FieldExists = DBConnection.Instance.ColumnExists(TABLE_NAME, "ip2");

                // Runs on every start, so a missing or mistyped root row is restored each time.
                InsertDefaultRootGroup();

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            // Only exceptions that reach this method end here. Steps that catch their own errors
            // only log them, so true does not mean every step succeeded.
            return false;
        }

        /// <summary>
        /// Checks for and imports data from the existing logical_group table. 
        /// </summary>
        public static void ImportLogicalGroupTable()
        {
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    if (DBConnection.Instance.TableExists(TABLE_NAME) &&
                        DBConnection.Instance.ColumnExists(TABLE_NAME, "userGroupIds"))
                    {
                        // Older tables kept the config group list in userGroupIds, and renaming
                        // keeps its data under configGroupIds.
                        DBConnection.Instance.ChangeColumn(TABLE_NAME, "userGroupIds", "configGroupIds", "TEXT");
                    }

                    if (DBConnection.Instance.TableExists("logical_group"))
                    {
                        using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `grpid` FROM logical_group"))
                        {
                            while (reader != null && reader.HasRows && reader.Read())
                            {
                                LogicalGroup oldGroup = DAOLogicalGroup.Get(reader.GetInt32("grpid"));

                                if (oldGroup != null)
                                {
                                    // The name is pasted into the WHERE text below, so backslashes
                                    // and single quotes are doubled first. Example: A'B\C becomes
                                    // A''B\\C.
                                    string escapedName = oldGroup.Name?.Replace("\\", "\\\\").Replace("'", "''");
                                    List<int> grpIdList = GetIdList("`pid` = " + oldGroup.ParentId + " AND `name` = '" + escapedName + "'");
                                    // A group with the same parent and name is taken as already
                                    // imported, so a repeated run inserts no duplicates.
                                    if (grpIdList == null || grpIdList.Count < 1)
                                    {
                                        // Insert overwrites the ID passed to the constructor with
                                        // the new auto-increment ID.
                                        int grpId = Insert(new ThinClientGroup(oldGroup.Id, oldGroup.Name)
                                        {
                                            ParentId = oldGroup.ParentId,
                                            Description = oldGroup.Description,
                                            UseIpFilter = oldGroup.UseIpFilter,
                                            StartIP = oldGroup.StartIP,
                                            EndIP = oldGroup.EndIP
                                        });

                                        foreach (string tcid in DAOLogicalThinClient.GetClientIdList(oldGroup.Id))
                                        {
                                            DAOLogicalThinClient.Move(tcid, oldGroup.Id, grpId);
                                        }
                                    }
                                }
                            }
                        }

                        // The table is dropped only after the whole read finishes. An exception
                        // skips the drop, so the import is tried again on the next start.
                        DBConnection.Instance.DropTable("logical_group");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Moves filter data from two older layouts into the thinclient_group columns: the
        /// group_filters rows and the ip1/ip2 columns. Each part first checks that its old table or
        /// column still exists, so running it on a migrated database does nothing.
        /// </summary>
        public static void MigrateFilters()
        {
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    if (DBConnection.Instance.TableExists(GROUP_FILTER_TABLE_NAME))
                    {
                        // A group_filters row with groupId -1 marks the copy as done. Without the
                        // marker, rows are copied and the marker is written; with it, the table is
                        // dropped. The migration therefore spans two starts: the first copies, and
                        // the next drops the table.
                        if (!FilterExists(-1))
                        {
                            ServerLog.LogDebug(Level.Trivial, $@"Migrating {GROUP_FILTER_TABLE_NAME} table data...");
                            using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {GROUP_FILTER_TABLE_NAME}"))
                            {
                                while (reader != null && reader.HasRows && reader.Read())
                                {
                                    int groupId = reader.GetInt32("groupId");
                                    // Only real groups are copied, which skips the -1 marker and
                                    // the root row 0.
                                    if (groupId > 0)
                                    {
                                        bool useRegCodeFilter = reader.GetBooleanOrDefault("useRegCodeFilter");
                                        string regCodeFilter = reader.GetStringOrDefault("regCodeFilter");
                                        string ipAddressFilter = reader.GetStringOrDefault("ipAddressFilter");

                                        // This overwrites only the reg code and IP filters of the
                                        // matching group, and a group ID not in thinclient_group
                                        // updates nothing. A missing IP filter is stored as an
                                        // empty string.
                                        DBConnection.Instance.ExecuteCommand(@"
UPDATE thinclient_group SET useRegCodeFilter = @useRegCodeFilter, regCodeFilter = @regCodeFilter, ipAddressFilter = @ipAddressFilter
WHERE `id` = @groupId", new MySqlParameter("@groupId", groupId),
                                            new MySqlParameter("@useRegCodeFilter", useRegCodeFilter),
                                            new MySqlParameter("@regCodeFilter", regCodeFilter),
                                            new MySqlParameter("@ipAddressFilter", (!ipAddressFilter.IsEmpty() ? ipAddressFilter : string.Empty)));
                                    }
                                }
                            }

                            // Older group_filters tables lack ipAddressFilter, so the marker
                            // insert names only the columns that exist.
                            if (DBConnection.Instance.ColumnExists(GROUP_FILTER_TABLE_NAME, "ipAddressFilter"))
                            {
                                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO group_filters (groupId, useRegCodeFilter, regCodeFilter, ipAddressFilter)
VALUES(@groupId, @useRegCodeFilter, @regCodeFilter, @ipAddressFilter)
ON DUPLICATE KEY UPDATE useRegCodeFilter = @useRegCodeFilter, regCodeFilter = @regCodeFilter, ipAddressFilter = @ipAddressFilter",
                                    new MySqlParameter("@groupId", -1),
                                    new MySqlParameter("@useRegCodeFilter", false),
                                    new MySqlParameter("@regCodeFilter", string.Empty),
                                    new MySqlParameter("@ipAddressFilter", string.Empty));
                            }
                            else
                            {
                                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO group_filters (groupId, useRegCodeFilter, regCodeFilter)
VALUES(@groupId, @useRegCodeFilter, @regCodeFilter)
ON DUPLICATE KEY UPDATE useRegCodeFilter = @useRegCodeFilter, regCodeFilter = @regCodeFilter",
                                    new MySqlParameter("@groupId", -1),
                                    new MySqlParameter("@useRegCodeFilter", false),
                                    new MySqlParameter("@regCodeFilter", string.Empty));
                            }

                            ServerLog.LogMessage("Successfully migrated group_filters table data.");
                        }
                        else
                        {
                            DBConnection.Instance.DropTable(GROUP_FILTER_TABLE_NAME);
                        }
                    }

                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ip1"))
                    {
                        ServerLog.LogDebug(Level.Trivial, @"Converting old IP address filter table data...");
                        using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `id`, ip1, ip2 FROM thinclient_group WHERE ip1 <> '' AND ip2 <> ''"))
                        {
                            while (reader != null && reader.HasRows && reader.Read())
                            {
                                int groupId = reader.GetInt32("id");
                                string ip1 = reader.GetStringOrDefault("ip1");
                                string ip2 = reader.GetStringOrDefault("ip2");

                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET ipAddressFilter = @ipAddressFilter WHERE `id` = @groupId",
                                    new MySqlParameter("@groupId", groupId),
                                    new MySqlParameter("@ipAddressFilter", (ip1 + "-" + ip2)));
                            }
                        }

                        // This step runs only while ip1 exists, so dropping ip1 ends it for good.
                        // ip2 is checked separately because it may already be gone.
                        DBConnection.Instance.DropColumn(TABLE_NAME, "ip1");
                        if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ip2"))
                        {
                            DBConnection.Instance.DropColumn(TABLE_NAME, "ip2");
                        }

                        ServerLog.LogMessage("Successfully converted IP address filter table data to new format.");
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Inserts the default/root thin client group with group ID 0. This is a container for the hierarchical structure of all the user-created 
        /// top-level groups. This makes it far easier when we want to display things at the root level.
        /// </summary>
        public static void InsertDefaultRootGroup()
        {
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    // This keeps ID 0 as the only Root-type row. An ID 0 row of another type, and
                    // any Root-type row under another ID, are removed before the check below, so
                    // the insert can take ID 0.
                    DBConnection.Instance.ExecuteCommand($@"
DELETE FROM {TABLE_NAME}
WHERE (`id` = {DEFAULT_ROOT_GROUP_ID} AND `type` != {(int)ThinClientGroupType.Root})
OR (`id` != {DEFAULT_ROOT_GROUP_ID} AND `type` = {(int)ThinClientGroupType.Root})");

                    ThinClientGroup rootGroup = ThinClientGroup.GetRoot();
                    // The check needs ID 0 with the pid and type of ThinClientGroup.GetRoot. A row
                    // at ID 0 with a different pid fails the check, and the INSERT IGNORE below
                    // then leaves that row as it is.
                    if (!Common.ConfigBool.IsTrue(DBConnection.Instance.ExecuteScalar($@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME}
    WHERE `id` = {DEFAULT_ROOT_GROUP_ID}
    AND `pid` = {rootGroup.ParentId}
    AND `type` = {(int)rootGroup.GroupType}
    LIMIT 1)")))
                    {
                        // Inserting 0 into an AUTO_INCREMENT column normally allocates the next
                        // value instead. Setting NO_AUTO_VALUE_ON_ZERO in the insert below keeps
                        // the literal 0. Setting sql_mode replaces the whole session mode, so the
                        // current value is saved here and restored after the insert.
                        object original = DBConnection.Instance.ExecuteScalar("SELECT @@SESSION.sql_mode");
                        if (!Convert.IsDBNull(original))
                        {
                            ServerLog.LogDebug(Level.Trivial, $@"@@SESSION.sql_mode: {original}");
                        }

                        //Insert the root thin client group
                        int ctgId = DBConnection.Instance.ExecuteInsert($@"
SET @@SESSION.sql_mode = 'NO_AUTO_VALUE_ON_ZERO';
INSERT IGNORE INTO {TABLE_NAME} (`id`, `pid`, `type`, `name`, `desc`) VALUES({DEFAULT_ROOT_GROUP_ID}, @pid, @type, @name, @desc);",
                            new MySqlParameter("@pid", DEFAULT_ROOT_GROUP_PID),
                            new MySqlParameter("@type", (int)ThinClientGroupType.Root),
                            new MySqlParameter("@name", "Thin Clients"),
                            new MySqlParameter("@desc", "Thin Clients Root Group"));
                        ServerLog.LogMessage($@"Successfully inserted root thin clients group (ID: {ctgId})");

                        // If the insert still received another ID, the row is moved to 0.
                        if (ctgId != DEFAULT_ROOT_GROUP_ID)
                        {
                            DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET `id` = {DEFAULT_ROOT_GROUP_ID} WHERE `id` = {ctgId}");
                        }

                        // Restores the sql_mode saved above.
                        DBConnection.Instance.ExecuteCommand("SET @@SESSION.sql_mode = @curr_mode;", new MySqlParameter("@curr_mode", original));

                        object curr = DBConnection.Instance.ExecuteScalar("SELECT @@SESSION.sql_mode");
                        if (!Convert.IsDBNull(curr))
                        {
                            ServerLog.LogDebug(Level.Trivial, $@"@@SESSION.sql_mode: {curr}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Checks to see if a group with the specified ID exists in the database table.
        /// </summary>
        /// <param name="groupId">The group ID to search for.</param>
        /// <returns>True if a group with the specified ID exists.</returns>
        public static bool Exists(int groupId)
        {
            return DBConnection.Instance.Connected &&
                   Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($@"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `id` = {groupId} LIMIT 1)"));
        }

        /// <summary>
        /// Checks to see if the thin client group with the specified ID
        /// will hold an auto-populated list of thin clients.
        /// </summary>
        /// <param name="groupId">The group ID to look for.</param>
        /// <returns>True if the group auto-populates its list of thin clients.</returns>
        public static bool IsAutoPopulated(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Only the use* flags count here, not whether a filter value is set; the AutoPop
                // ID list methods also require a non-empty value. A missing group gives false.
                object result = DBConnection.Instance.ExecuteScalar($@"
SELECT EXISTS (
    SELECT 1 FROM {TABLE_NAME}
    WHERE `id` = {groupId}
    AND (usePlatformFilter = 1
        OR useModelFilter = 1
        OR useVersionFilter = 1
        OR useMacFilter = 1
        OR useNameFilter = 1
        OR useIpFilter = 1
        OR useRegCodeFilter = 1)
    LIMIT 1)");
                if (result != null)
                {
                    return Convert.ToBoolean(result);
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts a new logical container group into the database table, 
        /// which unlike other group types, does not have any filters, so it is 
        /// only meant to be used for organization purposes. Thin clients will 
        /// not automatically move into container groups. 
        /// </summary>
        /// <param name="pid">The parent group ID.</param>
        /// <param name="type">The group type to be inserted.</param>
        /// <param name="name">The unique name of the group.</param>
        /// <param name="desc">An optional short description of the group.</param>
        /// <returns>The new group ID or -1 of it fails to insert.</returns>
        public static int Insert(int pid, ThinClientGroupType type, string name, string desc)
        {
            if (DBConnection.Instance.Connected)
            {
                // Null name or desc is stored as an empty string.
                return DBConnection.Instance.ExecuteInsert(@"INSERT IGNORE INTO thinclient_group (`pid`, `type`, `name`, `desc`) VALUES(@pid, @type, @name, @desc)",
                    new MySqlParameter("@pid", pid), new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@name", (!name.IsEmpty() ? name : string.Empty)),
                    new MySqlParameter("@desc", (!desc.IsEmpty() ? desc : string.Empty)));
            }
            return -1;
        }

        /// <summary>
        /// Inserts a thin client group into the database table.
        /// </summary>
        /// <param name="group">A thin client group object to insert the data from.</param>
        /// <returns>The new group ID or -1 if it fails to insert.</returns>
        public static int Insert(ThinClientGroup group)
        {
            if (DBConnection.Instance.Connected)
            {
                // configuredIds is not written, so a new group starts with that column NULL. Lists
                // are joined with ';' and split again by ReadGroupData. The new ID is written back
                // to the object, and the settings below and the caller rely on it.
                group.Id = DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO thinclient_group (`pid`, `type`, `name`, `desc`, `usePlatformFilter`, `platform`, `agentType`,
    `useModelFilter`, `useVersionFilter`, `useMacFilter`, `useNameFilter`, `useIpFilter`, `useRegCodeFilter`,
    `autoNameClients`, `autoFwUpdate`, `autoFwVersion`, `autoFwDoFactory`, `autoFwUsePeer`, `autoFwAddons`,
    `configGroupIds`, `xmlConfigObjectIds`, `factoryBeforeAutoConfig`, `modelFilter`, `versionFilter`, `macFilter`,
    `nameFilter`, `ipAddressFilter`, `regCodeFilter`, `dfwOptions`)
VALUES (@pid, @type, @name, @desc, @usePlatformFilter, @platform, @agentType, @useModelFilter, @useVersionFilter,
    @useMacFilter, @useNameFilter, @useIpFilter, @useRegCodeFilter, @autoNameClients, @autoFwUpdate, @autoFwVersion,
    @autoFwDoFactory, @autoFwUsePeer, @autoFwAddons, @configGroupIds, @xmlConfigObjectIds, @factoryBeforeAutoConfig,
    @modelFilter, @versionFilter, @macFilter, @nameFilter, @ipAddressFilter, @regCodeFilter, @dfwOptions)",
                    new MySqlParameter("@pid", group.ParentId), new MySqlParameter("@type", (int)group.GroupType),
                    new MySqlParameter("@name", (!group.Name.IsEmpty() ? group.Name : string.Empty)),
                    new MySqlParameter("@desc", (!group.Description.IsEmpty() ? group.Description : string.Empty)),
                    new MySqlParameter("@usePlatformFilter", group.UsePlatformFilter), new MySqlParameter("@platform", group.Platform),
                    new MySqlParameter("@agentType", group.AgentType), new MySqlParameter("@useModelFilter", group.UseModelFilter),
                    new MySqlParameter("@useVersionFilter", group.UseVersionFilter), new MySqlParameter("@useMacFilter", group.UseMacFilter),
                    new MySqlParameter("@useNameFilter", group.UseNameFilter), new MySqlParameter("@useIpFilter", group.UseIpFilter),
                    new MySqlParameter("@useRegCodeFilter", group.UseRegCodeFilter), new MySqlParameter("@autoNameClients", group.AutoNameClients),
                    new MySqlParameter("@autoFwUpdate", group.AutoFwUpdate), new MySqlParameter("@autoFwVersion", group.AutoFwVersion),
                    new MySqlParameter("@autoFwDoFactory", group.AutoFwDoFactory), new MySqlParameter("@autoFwUsePeer", group.AutoFwUsePeer),
                    new MySqlParameter("@autoFwAddons", group.AutoFwAddons.StringJoin(";")),
                    new MySqlParameter("@configGroupIds", group.ConfigGroupIds.StringJoin(";")),
                    new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.StringJoin(";")),
                    new MySqlParameter("@factoryBeforeAutoConfig", group.FactoryBeforeAutoConfig),
                    new MySqlParameter("@modelFilter", group.ModelFilter.StringJoin(";")), new MySqlParameter("@versionFilter", group.VersionFilter.StringJoin(";")),
                    new MySqlParameter("@macFilter", group.MacFilter.StringJoin(";")), new MySqlParameter("@nameFilter", group.NameFilter.StringJoin(";")),
                    new MySqlParameter("@ipAddressFilter", group.IpAddressFilter.StringJoin(";")), new MySqlParameter("@regCodeFilter", group.RegCodeFilter.StringJoin(";")),
                    new MySqlParameter("@dfwOptions", group.DfwOptionsString));

                // A null setting removes any row stored under this ID, so the side tables match
                // the object.
                if (group.AutoNamingSettings != null)
                {
                    DAOGroupAutoNaming.InsertOrUpdate(group.Id, group.AutoNamingSettings);
                }
                else
                {
                    DAOGroupAutoNaming.Remove(group.Id);
                }

                if (group.DeferralOptions != null)
                {
                    DAODeferralOptions.InsertOrUpdate(group.Id, group.DeferralOptions);
                }
                else
                {
                    DAODeferralOptions.Remove(group.Id);
                }
            }
            // When disconnected, the object's existing ID is returned unchanged.
            return group.Id;
        }

        /// <summary>
        /// Updates a thin client group's data in the database table.
        /// </summary>
        /// <param name="group">A thin client group object to update the data from.</param>
        public static void Update(ThinClientGroup group)
        {
            if (DBConnection.Instance.Connected)
            {
                // Every column is taken from the object, including configuredIds. The object must
                // therefore carry the current configured client list, or entries added through
                // AddConfiguredClient since it was read are replaced.
                DBConnection.Instance.ExecuteCommand(@"
UPDATE thinclient_group SET `pid` = @pid, `type` = @type, `name` = @name, `desc` = @desc,
    `usePlatformFilter` = @usePlatformFilter, `platform` = @platform, `agentType` = @agentType,
    `useModelFilter` = @useModelFilter, `useVersionFilter` = @useVersionFilter, `useMacFilter` = @useMacFilter,
    `useNameFilter` = @useNameFilter, `useIpFilter` = @useIpFilter, `useRegCodeFilter` = @useRegCodeFilter,
    `autoNameClients` = @autoNameClients, `autoFwUpdate` = @autoFwUpdate, `autoFwVersion` = @autoFwVersion,
    `autoFwDoFactory` = @autoFwDoFactory, `autoFwUsePeer` = @autoFwUsePeer, `autoFwAddons` = @autoFwAddons,
    `configGroupIds` = @configGroupIds, `xmlConfigObjectIds` = @xmlConfigObjectIds,
    `factoryBeforeAutoConfig` = @factoryBeforeAutoConfig, `modelFilter` = @modelFilter, `versionFilter` = @versionFilter,
    `macFilter` = @macFilter, `nameFilter` = @nameFilter, `ipAddressFilter` = @ipAddressFilter, `regCodeFilter` = @regCodeFilter,
    `dfwOptions` = @dfwOptions, `configuredIds` = @configuredIds
WHERE `id` = @id",
                    new MySqlParameter("@id", group.Id), new MySqlParameter("@pid", group.ParentId), new MySqlParameter("@type", group.GroupType),
                    new MySqlParameter("@name", (!group.Name.IsEmpty() ? group.Name : string.Empty)),
                    new MySqlParameter("@desc", (!group.Description.IsEmpty() ? group.Description : string.Empty)),
                    new MySqlParameter("@usePlatformFilter", group.UsePlatformFilter), new MySqlParameter("@platform", group.Platform),
                    new MySqlParameter("@agentType", group.AgentType), new MySqlParameter("@useModelFilter", group.UseModelFilter),
                    new MySqlParameter("@useVersionFilter", group.UseVersionFilter), new MySqlParameter("@useMacFilter", group.UseMacFilter),
                    new MySqlParameter("@useNameFilter", group.UseNameFilter), new MySqlParameter("@useIpFilter", group.UseIpFilter),
                    new MySqlParameter("@useRegCodeFilter", group.UseRegCodeFilter), new MySqlParameter("@autoNameClients", group.AutoNameClients),
                    new MySqlParameter("@autoFwUpdate", group.AutoFwUpdate), new MySqlParameter("@autoFwVersion", group.AutoFwVersion),
                    new MySqlParameter("@autoFwDoFactory", group.AutoFwDoFactory), new MySqlParameter("@autoFwUsePeer", group.AutoFwUsePeer),
                    new MySqlParameter("@autoFwAddons", group.AutoFwAddons.StringJoin(";")),
                    new MySqlParameter("@configGroupIds", group.ConfigGroupIds.StringJoin(";")),
                    new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.StringJoin(";")),
                    new MySqlParameter("@factoryBeforeAutoConfig", group.FactoryBeforeAutoConfig),
                    new MySqlParameter("@modelFilter", group.ModelFilter.StringJoin(";")), new MySqlParameter("@versionFilter", group.VersionFilter.StringJoin(";")),
                    new MySqlParameter("@macFilter", group.MacFilter.StringJoin(";")), new MySqlParameter("@nameFilter", group.NameFilter.StringJoin(";")),
                    new MySqlParameter("@ipAddressFilter", group.IpAddressFilter.StringJoin(";")), new MySqlParameter("@regCodeFilter", group.RegCodeFilter.StringJoin(";")),
                    new MySqlParameter("@dfwOptions", group.DfwOptionsString), new MySqlParameter("@configuredIds", group.ConfiguredClientIds.StringJoin(";")));

                // Null removes the stored settings for this group.
                if (group.AutoNamingSettings != null)
                {
                    DAOGroupAutoNaming.InsertOrUpdate(group.Id, group.AutoNamingSettings);
                }
                else
                {
                    DAOGroupAutoNaming.Remove(group.Id);
                }

                if (group.DeferralOptions != null)
                {
                    DAODeferralOptions.InsertOrUpdate(group.Id, group.DeferralOptions);
                }
                else
                {
                    DAODeferralOptions.Remove(group.Id);
                }
            }
        }

        /// <summary>
        /// Deletes a thin client group in the database table with the specified ID.
        /// </summary>
        /// <param name="groupId">The ID number of the group to delete.</param>
        public static void Delete(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                // The list holds the group itself first and then every descendant, so the whole
                // subtree goes. Each ID is deleted separately together with its auto-naming,
                // deferral and client assignments.
                List<int> deleteList = GetAllDescendantsIdList(groupId, true);

                foreach (int id in deleteList)
                {
                    DBConnection.Instance.ExecuteCommand($@"DELETE FROM {TABLE_NAME} WHERE `id` = {id}");
                    // group_filters remains until MigrateFilters drops it, so its rows are removed
                    // while it exists.
                    if (DBConnection.Instance.TableExists(GROUP_FILTER_TABLE_NAME))
                    {
                        DBConnection.Instance.ExecuteCommand($@"DELETE FROM {GROUP_FILTER_TABLE_NAME} WHERE groupId = {id}");
                    }
                    DBConnection.Instance.ResetAutoIncrement(TABLE_NAME);

                    DAOGroupAutoNaming.Remove(id);
                    DAODeferralOptions.Remove(id);

                    DAOLogicalThinClient.ClearGroup(id);
                }
            }
        }

        /// <summary>
        /// Duplicates a group, and all it's sub-groups.
        /// </summary>
        /// <param name="groupId">The group ID to duplicate.</param>
        /// <param name="dstpid">The destination parent ID to move this duplicated group to.</param>
        /// <param name="sameParent">If moving to the same parent, a copy number will be
        /// appended to the group name.</param>
        /// <returns>The ID of the duplicated group if successful.</returns>
        public static int Duplicate(int groupId, int dstpid, bool sameParent = true)
        {
            int newGroupId = -1;
            if (DBConnection.Instance.Connected)
            {
                // Refuses a destination inside the group's own subtree; IsChild is true when
                // groupId is an ancestor of dstpid. -1 is returned in that case.
                if (dstpid != groupId && !IsChild(dstpid, groupId))
                {
                    ThinClientGroup origGroup = Get(groupId, true, false);
                    origGroup.ParentId = dstpid;
                    // Only the top copy gets the prefix. The recursive calls below pass false, so
                    // sub-groups keep their names.
                    if (sameParent)
                    {
                        origGroup.Name = $@"Copy of {origGroup.Name}";
                    }
                    
                    // Insert replaces origGroup.Id with the new ID and already stores the settings
                    // under it.
                    newGroupId = Insert(origGroup);

                    // Also points the settings' own GroupId at the copy.
                    if (origGroup.AutoNamingSettings != null)
                    {
                        origGroup.AutoNamingSettings.GroupId = newGroupId;
                        DAOGroupAutoNaming.InsertOrUpdate(newGroupId, origGroup.AutoNamingSettings);
                    }

                    if (origGroup.DeferralOptions != null)
                    {
                        origGroup.DeferralOptions.GroupId = newGroupId;
                        DAODeferralOptions.InsertOrUpdate(newGroupId, origGroup.DeferralOptions);
                    }

                    List<string> clientIdList = DAOLogicalThinClient.GetClientIdList(groupId);
                    foreach (string clientId in clientIdList)
                    {
                        DAOLogicalThinClient.Insert(clientId, newGroupId, false);
                    }

                    // Sub-groups are read from the original group, and each is copied under the
                    // new one.
                    List<int> subSubGroupIdList = GetSubGroupIdList(groupId);
                    foreach (int subId in subSubGroupIdList)
                    {
                        Duplicate(subId, newGroupId, false);
                    }
                }
            }
            return newGroupId;
        }

        /// <summary>
        /// Reads the data from a <see cref="MySqlDataReader"/> and puts it into 
        /// a <see cref="ThinClientGroup"/> object.
        /// </summary>
        /// <param name="reader">The MySQL data reader object.</param>
        /// <param name="closeReaderWhenDone">True to setting to indicate that the SqlDataReader object will close when done reading.</param>
        /// <returns>A new thin client group object holding all the DB data.</returns>
        public static ThinClientGroup ReadGroupData(MySqlDataReader reader, bool closeReaderWhenDone = false)
        {
            ThinClientGroup group = null;

            try
            {
                // The reader must already be on a row; this method does not call Read.
                if (reader != null && reader.HasRows)
                {
                    int groupId = reader.GetIntOrDefault("id", -1);
                    // A missing id column yields -1 and no group.
                    if (groupId >= 0)
                    {
                        group = new ThinClientGroup(groupId)
                        {
                            Name = reader.GetStringOrDefault("name"),
                            ParentId = reader.GetIntOrDefault("pid", 0),
                            GroupType = (ThinClientGroupType)reader.GetIntOrDefault("type", 1),
                            Description = reader.GetStringOrDefault("desc"),
                            UsePlatformFilter = reader.GetBooleanOrDefault("usePlatformFilter"),
                            Platform = (ClientPlatform)reader.GetIntOrDefault("platform", 0),
                            AgentType = (AgentType)reader.GetIntOrDefault("agentType", 0),
                            UseModelFilter = reader.GetBooleanOrDefault("useModelFilter"),
                            UseVersionFilter = reader.GetBooleanOrDefault("useVersionFilter"),
                            UseMacFilter = reader.GetBooleanOrDefault("useMacFilter"),
                            UseNameFilter = reader.GetBooleanOrDefault("useNameFilter"),
                            UseIpFilter = reader.GetBooleanOrDefault("useIpFilter"),
                            StartIP = (Ip1FieldExists ? reader.GetStringOrDefault("ip1") : string.Empty),
                            EndIP = (Ip2FieldExists ? reader.GetStringOrDefault("ip2") : string.Empty),
                            UseRegCodeFilter = reader.GetBooleanOrDefault("useRegCodeFilter"),
                            AutoNameClients = reader.GetBooleanOrDefault("autoNameClients"),
                            AutoFwUpdate = reader.GetBooleanOrDefault("autoFwUpdate"),
                            AutoFwVersion = reader.GetStringOrDefault("autoFwVersion"),
                            AutoFwDoFactory = reader.GetBooleanOrDefault("autoFwDoFactory"),
                            AutoFwUsePeer = reader.GetBooleanOrDefault("autoFwUsePeer"),
                            AutoFwAddons = reader.GetStringOrDefault("autoFwAddons").CsvStringToStringList(),
                            ConfigGroupIds = reader.GetStringOrDefault("configGroupIds").CsvStringToList(s => Convert.ToInt32(s)),
                            XmlConfigObjectIds = reader.GetStringOrDefault("xmlConfigObjectIds").CsvStringToStringList(),
                            FactoryBeforeAutoConfig = reader.GetBooleanOrDefault("factoryBeforeAutoConfig"),
                            ModelFilter = reader.GetStringOrDefault("modelFilter").CsvStringToStringList(),
                            VersionFilter = reader.GetStringOrDefault("versionFilter").CsvStringToStringList(),
                            MacFilter = reader.GetStringOrDefault("macFilter").CsvStringToStringList(),
                            NameFilter = reader.GetStringOrDefault("nameFilter").CsvStringToStringList(),
                            IpAddressFilter = reader.GetStringOrDefault("ipAddressFilter").CsvStringToStringList(";"),
                            RegCodeFilter = reader.GetStringOrDefault("regCodeFilter").CsvStringToStringList(),
                            DfwOptionsString = reader.GetStringOrDefault("dfwOptions"),
                            ConfiguredClientIds = reader.GetStringOrDefault("configuredIds").CsvStringToStringList()
                        };

                        // These columns exist only when the query joined group_autonaming. A
                        // non-null alias or group_id means a naming row matched.
                        if (reader.HasColumnAndNotNull("autoNamingGroupId") || reader.HasColumnAndNotNull("group_id"))
                        {
                            // The stored password is kept as read, in EncryptedPass.
                            group.AutoNamingSettings = new GroupAutoNamingSettings(group.Id, reader.GetStringOrDefault("naming_pattern"),
                                reader.GetBooleanOrDefault("join_domain"), reader.GetStringOrDefault("domain_name"), reader.GetStringOrDefault("domain_ou"),
                                reader.GetStringOrDefault("username"), string.Empty)
                            {
                                EncryptedPass = reader.GetStringOrDefault("password"),
                                GroupName = group.Name,
                                NextIndex = reader.GetIntOrDefault("next_index", 1)
                            };
                        }

                        // deferralOptionsGroupId exists only when the query joined
                        // deferral_options, which the group queries do only when that table
                        // exists.
                        if (reader.HasColumnAndNotNull("deferralOptionsGroupId"))
                        {
                            group.DeferralOptions = new DeferralOptions(group.Id, reader.GetBooleanOrDefault("canDefer"),
                                reader.GetIntOrDefault("acceptTimeout", 0), reader.GetIntOrDefault("idlePeriod", 0), reader.GetBooleanOrDefault("onReboot"),
                                reader.GetIntOrDefault("maxDeferralTime", 0))
                            {
                                GroupName = group.Name
                            };
                        }

                        // clientCount comes from the logical_client join. Queries without it leave
                        // ClientCount as the constructor set it.
                        if (reader.HasColumnAndNotNull("clientCount"))
                        {
                            group.ClientCount = reader.GetIntOrDefault("clientCount", 0);
                        }

                        // The reader is closed only when a group was built. After a skipped row or
                        // an exception it stays open.
                        if (closeReaderWhenDone)
                        {
                            reader.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A non-numeric configGroupIds entry makes Convert.ToInt32 throw, so that row
                // yields null.
                ServerLog.LogException(ex);
            }
            return group;
        }

        /// <summary>
        /// Gets an existing thin client group with the specified ID.
        /// </summary>
        /// <param name="groupId">The ID of the thin client group to retrieve.</param>
        /// <param name="withChildren">True to populate the new thin client group's child objects.</param>
        /// <param name="hideGroupedRootEntries">True to omit entries that are in the logical root but have been placed in a real group.</param>
        /// <returns>The newly retrieved thin client group, or null if it fails to retrieve the group.</returns>
        public static ThinClientGroup Get(int groupId, bool withChildren = true, bool hideGroupedRootEntries = false)
        {
            ThinClientGroup group = null;

            if (DBConnection.Instance.Connected)
            {
                // The root is built by ThinClientGroup.GetRoot rather than read from the table.
                // Only this path uses hideGroupedRootEntries.
                if (groupId == DEFAULT_ROOT_GROUP_ID)
                {
                    group = ThinClientGroup.GetRoot();
                    if (withChildren)
                    {
                        group.SubGroupIds = GetSubGroupIdList(group.Id);
                    }
                    group.ClientCount = DAOLogicalThinClient.Count(group.Id, hideGroupedRootEntries);
                }
                else
                {
                    StringBuilder query = new StringBuilder($@"
SELECT grp.*, an.group_id AS autoNamingGroupId, an.naming_pattern, an.join_domain, an.domain_name,
    an.username, an.password, an.domain_ou, an.next_index");

                    // Deferral columns are selected only when deferral_options exists. Without
                    // them, ReadGroupData leaves DeferralOptions null.
                    if (DAODeferralOptions.TableExists)
                    {
                        query.Append($@",
    df.groupId AS deferralOptionsGroupId, df.canDefer, df.acceptTimeout, df.idlePeriod, df.onReboot, df.maxDeferralTime");
                    }

                    // Client counts are grouped in a subquery so the join adds at most one row per
                    // group. Groups with no clients get 0.
                    query.Append($@",
    COALESCE(lc.clientCount, 0) AS clientCount
FROM {TABLE_NAME} AS grp
LEFT JOIN group_autonaming AS an ON grp.`id` = an.group_id
LEFT JOIN (
  SELECT grpid, COUNT(*) AS clientCount
  FROM logical_client
  GROUP BY grpid
) AS lc ON grp.`id` = lc.grpid");

                    if (DAODeferralOptions.TableExists)
                    {
                        query.Append($@"
LEFT JOIN deferral_options AS df ON grp.`id` = df.groupId");
                    }

                    query.Append($@"
WHERE grp.`id` = {groupId}");

                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(query.ToString()))
                    {
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            group = ReadGroupData(reader);
                        }
                    }
                    
                    if (group != null)
                    {
                        group.SubGroupIds = GetSubGroupIdList(group.Id);

                        // References to config groups that no longer exist are pruned and written
                        // back, so a read can update the row.
                        if (group.ConfigGroupIds != null)
                        {
                            List<int> updateConfigGroupIds = DAOConfigGroup.GetExistingIdList(group.ConfigGroupIds);
                            if (!group.ConfigGroupIds.SequenceEqual(updateConfigGroupIds))
                            {
                                group.ConfigGroupIds = updateConfigGroupIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET configGroupIds = @configGroupIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id),
                                    new MySqlParameter("@configGroupIds", group.ConfigGroupIds.Where(id => id > 0).StringJoin(";")));
                            }
                        }

                        if (group.XmlConfigObjectIds != null)
                        {
                            List<string> updateXmlConfigObjectIds = DAOXmlConfigObject.GetExistingUidList(group.XmlConfigObjectIds);
                            if (!group.XmlConfigObjectIds.SequenceEqual(updateXmlConfigObjectIds))
                            {
                                group.XmlConfigObjectIds = updateXmlConfigObjectIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET xmlConfigObjectIds = @xmlConfigObjectIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.Where(uid => !uid.IsEmpty()).StringJoin(";")));
                            }
                        }

                        // Sub-group IDs are always loaded for a non-root group. withChildren adds
                        // only the config groups and XML config objects.
                        if (withChildren)
                        {
                            group.ConfigGroups = DAOConfigGroup.GetList(group.ConfigGroupIds);
                            group.XmlConfigObjects = DAOXmlConfigObject.GetConfigBindingList(group.XmlConfigObjectIds);
                        }
                    }
                }
            }

            return group;
        }

        /// <summary>
        /// Gets an existing thin client group with the specified name.
        /// </summary>
        /// <param name="groupName">The name of thin client group to retrieve.</param>
        /// <param name="withChildren">True to populate the new thin client group's child objects.</param>
        /// <param name="hideGroupedRootEntries">True to omit entries that are in the logical root but have been placed in a real group.</param>
        /// <returns>The newly retrieved thin client group, or null if it fails to retrieve the group.</returns>
        public static ThinClientGroup Get(string groupName, bool withChildren = true, bool hideGroupedRootEntries = false)
        {
            if (!groupName.IsEmpty() && DBConnection.Instance.Connected)
            {
                // Exact, case-sensitive match on the root name.
                if (groupName.Equals("Thin Clients"))
                {
                    ThinClientGroup group = ThinClientGroup.GetRoot();
                    if (withChildren)
                    {
                        group.SubGroupIds = GetSubGroupIdList(group.Id);
                    }
                    group.ClientCount = DAOLogicalThinClient.Count(group.Id, hideGroupedRootEntries);
                    return group;
                }
                else
                {
                    int groupId = FindGroupId(groupName);
                    // FindGroupId returns -1 when nothing matches.
                    if (groupId > 0)
                    {
                        return Get(groupId, withChildren);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the parent ID for a specified group ID.
        /// </summary>
        /// <param name="groupId">The ID of group to get the parent ID for.</param>
        /// <returns>The parent ID if successful; otherwise, -1.</returns>
        public static int GetParentId(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"SELECT `pid` FROM {TABLE_NAME} WHERE `id` = {groupId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetInt32("pid");
                    }
                }
            }
            // -1 is also the root's own pid, so this value alone does not tell a missing group
            // from the root.
            return -1;
        }

        /// <summary>
        /// Changes the parent of a group.
        /// </summary>
        /// <param name="groupId">The ID of the group to change.</param>
        /// <param name="newParentId">The ID of the new parent group.</param>
        public static void ChangeParent(int groupId, int newParentId)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET `pid` = {newParentId} WHERE `id` = {groupId}");
            }
        }

        /// <summary>
        /// Checks to see if a certain group ID is a child of another group ID.
        /// </summary>
        /// <param name="groupId1">The ID of the group to check if it is a child.</param>
        /// <param name="groupId2">The ID of the group to check if it is the parent.</param>
        /// <returns>True if the first group is a child of the second group.</returns>
        public static bool IsChild(int groupId1, int groupId2)
        {
            int currentId = groupId1;
            // Walks up one query per level until it reaches an ID of 0 or below. The root's pid of
            // -1, or a missing group's -1, ends the walk. Example: for 5 under 3 under 0,
            // IsChild(5, 0) sees parent 3, then parent 0, and returns true. A group is not its own
            // child.
            while (currentId > 0)
            {
                int parentId = GetParentId(currentId);
                if (parentId == groupId2)
                {
                    return true;
                }
                currentId = parentId;
            }
            return false;
        }

        /// <summary>
        /// Gets the name of a group with a specified group ID.
        /// </summary>
        /// <param name="groupId">The ID of group to retrieve the name of.</param>
        /// <returns>The name of the specified group if successful; otherwise, empty string.</returns>
        public static string GetGroupName(int groupId)
        {
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"SELECT `name` FROM {TABLE_NAME} WHERE `id` = {groupId}"))
                    {
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            return reader.GetStringOrDefault("name");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the a string with the group name with all parent group names
        /// separated by '\', in the form 'Parent1\Parent2\GroupName'
        /// </summary>
        /// <param name="groupId">The group ID to retreive the group name path for.</param>
        /// <returns>A group name with parent names, separated by backslashes.</returns>
        public static string GetGroupNamePath(int groupId)
        {
            if (DBConnection.Instance.Connected && groupId > 0)
            {
                // includeRoot adds the root row, so the path starts with the root's stored name,
                // for example "Thin Clients\Parent1\GroupName". In the SQL text, '\\' is MySQL's
                // escape for one backslash. GROUP_CONCAT output is cut at the server's
                // group_concat_max_len.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT GROUP_CONCAT(name SEPARATOR '\\') AS namePath
FROM ({GroupHierarchySubQuery(groupId, true, true)}) AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetStringOrDefault("namePath");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the type of a group with the specified group ID.
        /// </summary>
        /// <param name="groupId">The ID of group to get the type for.</param>
        /// <returns>The group type for the specified group ID; otherwise, null.</returns>
        public static ThinClientGroupType? GetGroupType(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"SELECT `type` FROM {TABLE_NAME} WHERE `id` = {groupId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return (ThinClientGroupType)reader.GetInt32("type");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the group ID for a specified group name with optional
        /// parent name hierarchy from part of or an entire name path.
        /// </summary>
        /// <param name="groupName">The name of the group to retrieve the ID for,
        /// in name path format ("Parent1\Parent2\GroupName"), is supported.</param>
        /// <param name="pid">An optional specified parent ID.</param>
        /// <returns>The ID of the first group with the specified name if found and successful;
        /// otherwise, -1. If a root group is found with the name 'Thin Clients', 0 will be returned.</returns>
        public static int FindGroupId(string groupName, int pid = -1)
        {
            int groupId = -1;
            if (!groupName.IsEmpty() && DBConnection.Instance.Connected)
            {
                // Both backslash and slash separate path parts.
                string[] nameParts = groupName.Split(new[] { '\\', '/' });
                if (nameParts != null && nameParts.Length > 1)
                {
                    List<MySqlParameter> parameters = new List<MySqlParameter>();
                    string subQuery = string.Empty;
                    // An empty first part (a leading separator) or the root name anchors the path
                    // at the root row. That row is found by its stored name 'Thin Clients', which
                    // InsertDefaultRootGroup writes.
                    if (string.IsNullOrWhiteSpace(nameParts[0]) || nameParts[0].Equals("Thin Clients", StringComparison.OrdinalIgnoreCase))
                    {
                        subQuery = $@"SELECT `id` FROM {TABLE_NAME} WHERE `name` = 'Thin Clients'";
                    }
                    else
                    {
                        // In path form, pid narrows only the first part, and only when it is above
                        // 0.
                        subQuery = $@"SELECT `id` FROM {TABLE_NAME} WHERE `name` = @name0" + (pid > 0 ? $@" AND `pid` = {pid}" : "");
                        parameters.Add(new MySqlParameter("@name0", nameParts[0]));
                    }

                    // Each part wraps the query built so far as its required parent. Example:
                    // A\B\C gives name = @name2 AND pid = (name = @name1 AND pid = (name =
                    // @name0)). A pid = (subquery) must return one row, so if a level matches two
                    // groups MySQL raises an error, and nothing here catches it.
                    for (int i = 1; i < nameParts.Length; i++)
                    {
                        subQuery = $@"SELECT `id` FROM {TABLE_NAME} WHERE `name` = @name{i} AND `pid` = ({subQuery})";
                        parameters.Add(new MySqlParameter($"@name{i}", nameParts[i]));
                    }

                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(subQuery, parameters.ToArray()))
                    {
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            groupId = reader.GetInt32("id");
                        }
                    }
                }
                else //Just a normal group name with optional parent ID
                {
                    // A single name matching the root name in any case returns 0 without a lookup.
                    // pid 0 limits the search to top-level groups, and a negative pid searches all
                    // groups. With several matches, the first row returned wins.
                    if (groupName.Equals("Thin Clients", StringComparison.OrdinalIgnoreCase))
                    {
                        return DEFAULT_ROOT_GROUP_ID;
                    }

                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(pid >= 0
                        ? $@"SELECT `id` FROM {TABLE_NAME} WHERE `pid` = {pid} AND `name` = @name"
                        : $@"SELECT `id` FROM {TABLE_NAME} WHERE `name` = @name",
                        new MySqlParameter("@name", groupName)))
                    {
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            groupId = reader.GetInt32("id");
                        }
                    }
                }
            }
            return groupId;
        }

        /// <summary>
        /// Finds the ID of the highest ancestor group (excluding the real root group).
        /// </summary>
        /// <param name="descendantGroupId">The ID of the group to search for the root ancestor.</param>
        /// <returns>The ID of the highest ancestor group ID, or 0 if the group is a real root group.</returns>
        public static int FindRootGroupId(int descendantGroupId)
        {
            if (DBConnection.Instance.Connected && descendantGroupId > 0)
            {
                // The hierarchy excludes the root and lists the topmost ancestor first, so the
                // first row is the answer. Example: for 7 under 3 under 0 it returns 3, and a
                // top-level group returns itself. It also returns 0 when the group is not found.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT _lvl, `pid`, `id`
FROM ({GroupHierarchySubQuery(descendantGroupId, false, true)}) AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetIntOrDefault("id", -1);
                    }
                }
            }
            return DEFAULT_ROOT_GROUP_ID;
        }

        /// <summary>
        /// Gets a list of ID number for all the thin client groups in the database table.
        /// </summary>
        /// <returns>A list containing all the ID numbers for all the thin client groups currently in the database table.</returns>
        public static List<int> GetIdList()
        {
            List<int> groupIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `id` FROM thinclient_group ORDER BY `name`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        groupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }
            return groupIdList;
        }

        /// <summary>
        /// Gets a list of ID numbers for the thin client groups in the database table that match a specified criteria.
        /// </summary>
        /// <param name="criteriaOrFormat">The WHERE clause (.NET string format supported).</param>
        /// <param name="args">(Optional) Any .NET string format arguments for the SQL command.</param>
        /// <returns>A list containing the ID numbers for the thin client groups filtered by the WHERE clause.</returns>
        public static List<int> GetIdList(string criteriaOrFormat, params object[] args)
        {
            List<int> groupIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                // The criteria is pasted into the SQL as given, so callers must escape any values
                // in it, as ImportLogicalGroupTable does. string.Format runs only when args are
                // passed, so braces in a criteria without args are left as they are.
                string criteria = (args != null && args.Length > 0 ? string.Format(criteriaOrFormat, args) : criteriaOrFormat);

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `id` FROM {TABLE_NAME} WHERE {criteria} ORDER BY `name`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        groupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }
            return groupIdList;
        }

        /// <summary>
        /// Gets a list of thin client group names for all the thin client groups in the database table.
        /// </summary>
        /// <returns>A list containing the string names for all the thin client groups currently in the database table.</returns>
        public static List<string> GetNameList()
        {
            List<string> groupNameList = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                foreach (int groupId in GetIdList())
                {
                    // GetGroupNamePath returns empty for ID 0, so the root is named here. Other
                    // entries are full paths starting at the root name, at one query each.
                    if (groupId == DEFAULT_ROOT_GROUP_ID)
                    {
                        groupNameList.Add("Thin Clients");
                    }
                    else
                    {
                        groupNameList.Add(GetGroupNamePath(groupId));
                    }
                }
            }
            return groupNameList;
        }

        /// <summary>
        /// Gets a list of all the groups in the database table, and all their data.
        /// </summary>
        /// <param name="withChildren">True to set child objects from the child ID lists.</param>
        /// <param name="alphabeticSort">True to sort results alphabetically by name.</param>
        /// <returns>A list of all the thin client groups in the database table, and their data.</returns>
        public static List<ThinClientGroup> GetGroupList(bool withChildren = true, bool alphabeticSort = false)
        {
            List<ThinClientGroup> groupList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                // There is no WHERE clause, so the stored root row at ID 0 is returned too, read
                // from the table rather than from ThinClientGroup.GetRoot.
                StringBuilder query = new StringBuilder($@"
SELECT grp.*, an.group_id AS autoNamingGroupId, an.naming_pattern, an.join_domain, an.domain_name, an.domain_name,
    an.username, an.password, an.domain_ou, an.next_index");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@",
    df.groupId AS deferralOptionsGroupId, df.canDefer, df.acceptTimeout, df.idlePeriod, df.onReboot, df.maxDeferralTime");
                }

                query.Append($@",
    COALESCE(lc.clientCount, 0) AS clientCount
FROM {TABLE_NAME} AS grp
LEFT JOIN group_autonaming AS an ON grp.`id` = an.group_id
LEFT JOIN (
  SELECT grpid, COUNT(*) AS clientCount
  FROM logical_client
  GROUP BY grpid
) AS lc ON grp.`id` = lc.grpid");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@"
LEFT JOIN deferral_options AS df ON grp.`id` = df.groupId");
                }

                if (alphabeticSort)
                {
                    query.Append($@"
ORDER BY grp.`name`");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(query.ToString()))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        ThinClientGroup group = ReadGroupData(reader);
                        if (group != null)
                        {
                            group.SubGroupIds = GetSubGroupIdList(group.Id);

                            // Prunes as in Get: stale references are removed and written back
                            // during the read.
                            List<int> updateConfigGroupIds = DAOConfigGroup.GetExistingIdList(group.ConfigGroupIds);
                            if (!group.ConfigGroupIds.SequenceEqual(updateConfigGroupIds))
                            {
                                group.ConfigGroupIds = updateConfigGroupIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET configGroupIds = @configGroupIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@configGroupIds", group.ConfigGroupIds.StringJoin(";")));
                            }

                            List<string> updateXmlConfigObjectIds = DAOXmlConfigObject.GetExistingUidList(group.XmlConfigObjectIds);
                            if (!group.XmlConfigObjectIds.SequenceEqual(updateXmlConfigObjectIds))
                            {
                                group.XmlConfigObjectIds = updateXmlConfigObjectIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET xmlConfigObjectIds = @xmlConfigObjectIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.StringJoin(";")));
                            }

                            if (withChildren)
                            {
                                group.ConfigGroups = DAOConfigGroup.GetList(group.ConfigGroupIds);
                                group.XmlConfigObjects = DAOXmlConfigObject.GetConfigBindingList(group.XmlConfigObjectIds);
                            }
                           
                            groupList.Add(group);
                        }
                    }
                }
            }

            return groupList;
        }

        /// <summary>
        /// Gets a list of ID numbers for all the groups, directly under a specified parent ID.
        /// </summary>
        /// <param name="pid">The parent group ID number to look for children of.</param>
        /// <returns>A list of group IDs that are children of the specified parent ID without recursion.</returns>
        public static List<int> GetSubGroupIdList(int pid = 0)
        {
            List<int> subgroupIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                // The root row has pid -1, so pid 0 lists the top-level groups without the root
                // itself.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"SELECT `id` FROM {TABLE_NAME} WHERE `pid` = {pid} ORDER BY `name`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        subgroupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }
            return subgroupIdList;
        }

        /// <summary>
        /// Get a <b>flat</b> list of all the descendant IDs for a group, which will include all the IDs
        /// of the entire hierarchy of descendants; a group of children, their children, and so on.
        /// </summary>
        /// <param name="pid">The parent ID of the group to gather all descendants for.</param>
        /// <param name="includeOriginal">True to retain the specified pid in the output list.</param>
        public static List<int> GetAllDescendantsIdList(int pid = 0, bool includeOriginal = false)
        {
            List<int> descendantIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                // Init creates the function only for an existing table, so on a fresh install it
                // is created here on first use.
                if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME))
                {
                    CreateDescendantSubQueryFunction();
                }

                // pid comes first, ahead of the sorted descendants, and is added whether or not it
                // exists.
                if (includeOriginal)
                {
                    descendantIdList.Add(pid);
                }

                // The vars derived table seeds the session variables that the function walks with.
                // The cross join with thinclient_group makes MySQL call the function once per
                // table row, so one walk returns at most as many descendants as the table has
                // rows. Once the walk has returned NULL, @id stays NULL, so the remaining rows
                // fail the WHERE and the NULL ID finds no match in the join. The list comes back
                // sorted by depth, then parent name, then name, not in walk order.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT level, grp.`pid`, pgrp.`name` AS pname, grp.`id`, grp.`name`
FROM thinclient_group AS grp
JOIN (
	SELECT tcgroup_descendant_subquery(id) AS `id`, @lvl AS level
	FROM (
		SELECT  @start_with := @pid,
				@id := @start_with,
				@lvl := 0
    ) AS vars, thinclient_group
	WHERE   @id IS NOT NULL
) AS dsc ON grp.`id` = dsc.`id`
LEFT JOIN thinclient_group AS pgrp ON grp.`pid` = pgrp.`id`
ORDER BY level, pname, `name`",
                    new MySqlParameter("@pid", pid)))
                {
                    if (reader != null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            descendantIdList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }
            return descendantIdList;
        }

        /// <summary>
        /// Get a list of all the sub-groups directly underneath a group with a specified parent ID.
        /// </summary>
        /// <param name="pid">The parent ID number to look for children of.</param>
        /// <param name="withChildren">True to populate the child objects for each retrieved <see cref="ThinClientGroup"/>.</param>
        /// <returns>A list of new <see cref="ThinClientGroup"/> objects that are children of the specified parent ID without recursion.</returns>
        public static List<ThinClientGroup> GetSubGroupList(int pid = 0, bool withChildren = true)
        {
            List<ThinClientGroup> subgroupList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                StringBuilder query = new StringBuilder($@"
SELECT grp.*, an.group_id AS autoNamingGroupId, an.naming_pattern, an.join_domain, an.domain_name, an.domain_name,
    an.username, an.password, an.domain_ou, an.next_index");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@",
    df.groupId AS deferralOptionsGroupId, df.canDefer, df.acceptTimeout, df.idlePeriod, df.onReboot, df.maxDeferralTime");
                }

                query.Append($@",
    COALESCE(lc.clientCount, 0) AS clientCount
FROM {TABLE_NAME} AS grp
LEFT JOIN group_autonaming AS an ON grp.`id` = an.group_id
LEFT JOIN (
  SELECT grpid, COUNT(*) AS clientCount
  FROM logical_client
  GROUP BY grpid
) AS lc ON grp.`id` = lc.grpid");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@"
LEFT JOIN deferral_options AS df ON grp.`id` = df.groupId");
                }

                query.Append($@"
WHERE `pid` = {pid}
ORDER BY grp.`name`");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(query.ToString()))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        ThinClientGroup group = ReadGroupData(reader);
                        if (group != null)
                        {
                            group.SubGroupIds = GetSubGroupIdList(group.Id);

                            List<int> updateConfigGroupIds = DAOConfigGroup.GetExistingIdList(group.ConfigGroupIds);
                            if (!group.ConfigGroupIds.SequenceEqual(updateConfigGroupIds))
                            {
                                group.ConfigGroupIds = updateConfigGroupIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET configGroupIds = @configGroupIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@configGroupIds", group.ConfigGroupIds.StringJoin(";")));
                            }

                            List<string> updateXmlConfigObjectIds = DAOXmlConfigObject.GetExistingUidList(group.XmlConfigObjectIds);
                            if (!group.XmlConfigObjectIds.SequenceEqual(updateXmlConfigObjectIds))
                            {
                                group.XmlConfigObjectIds = updateXmlConfigObjectIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET xmlConfigObjectIds = @xmlConfigObjectIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.StringJoin(";")));
                            }

                            if (withChildren)
                            {
                                group.ConfigGroups = DAOConfigGroup.GetList(group.ConfigGroupIds);
                                group.XmlConfigObjects = DAOXmlConfigObject.GetConfigBindingList(group.XmlConfigObjectIds);
                            }
                            
                            subgroupList.Add(group);
                        }
                    }
                }
            }

            return subgroupList;
        }

        /// <summary>
        /// Gets a <b>flat</b> list of ID numbers for all the auto-populated sub-groups, 
        /// directly underneath a specified parent ID; auto-populated sub-groups having at least one filter.
        /// </summary>
        /// <param name="pid">The parent ID number to look for auto-populated children of.</param>
        /// <returns>A list of auto-populated group IDs that are children of the specified parent ID without recursion.</returns>
        public static List<int> GetAutoPopSubGroupIdList(int pid = 0)
        {
            List<int> apSubgroupIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                // This is stricter than IsAutoPopulated and GetAutoPopSubGroupList. A filter
                // counts only when its flag is set and its value is non-empty, and the platform
                // filter counts only with platform above 0.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT `id`, `name`
FROM {TABLE_NAME}
WHERE `pid` = @pid
AND ((usePlatformFilter = 1 AND `platform` > 0)
OR (useModelFilter = 1 AND modelFilter IS NOT NULL AND modelFilter != '')
OR (useVersionFilter = 1 AND versionFilter IS NOT NULL AND versionFilter != '')
OR (useMacFilter = 1 AND macFilter IS NOT NULL AND macFilter != '')
OR (useNameFilter = 1 AND nameFilter IS NOT NULL AND nameFilter != '')
OR (useIpFilter = 1 AND ipAddressFilter IS NOT NULL AND ipAddressFilter != '')
OR (useRegCodeFilter = 1 AND regCodeFilter IS NOT NULL AND regCodeFilter != ''))
ORDER BY `name`",
                    new MySqlParameter("@pid", pid)))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        apSubgroupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }
            return apSubgroupIdList;
        }

        /// <summary>
        /// Get a <b>flat</b> list of all the auto-populated descendant IDs for a group, which will include all the IDs
        /// of the entire hierarchy of auto-populated descendants. Auto-populated groups having at least one filter.
        /// </summary>
        /// <param name="pid">The parent ID of the group to gather all auto-populated descendants for.</param>
        /// <param name="includeOriginal">True to retain the specified pid in the output list.</param>
        public static List<int> GetAutoPopDescendantsIdList(int pid = 0, bool includeOriginal = false)
        {
            List<int> descendantIdList = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                if (includeOriginal)
                {
                    descendantIdList.Add(pid);
                }

                if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME))
                {
                    CreateDescendantSubQueryFunction();
                }

                // The filter test is applied after the walk, so an auto-populated group below a
                // group without filters is still listed. includeOriginal adds pid whether or not
                // it has filters.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT level, grp.`pid`, pgrp.`name` AS pname, grp.`id`, grp.`name`
FROM thinclient_group AS grp
JOIN (
	SELECT tcgroup_descendant_subquery(id) AS `id`, @lvl AS level
	FROM (
		SELECT  @start_with := @pid,
				@id := @start_with,
				@lvl := 0
    ) AS vars, thinclient_group
	WHERE @id IS NOT NULL
) AS dsc ON grp.`id` = dsc.`id`
LEFT JOIN thinclient_group AS pgrp ON grp.`pid` = pgrp.`id`
WHERE (grp.usePlatformFilter = 1 AND grp.`platform` > 0)
OR (grp.useModelFilter = 1 AND grp.modelFilter IS NOT NULL AND grp.modelFilter != '')
OR (grp.useVersionFilter = 1 AND grp.versionFilter IS NOT NULL AND grp.versionFilter != '')
OR (grp.useMacFilter = 1 AND grp.macFilter IS NOT NULL AND grp.macFilter != '')
OR (grp.useNameFilter = 1 AND grp.nameFilter IS NOT NULL AND grp.nameFilter != '')
OR (grp.useIpFilter = 1 AND grp.ipAddressFilter IS NOT NULL AND grp.ipAddressFilter != '')
OR (grp.useRegCodeFilter = 1 AND grp.regCodeFilter IS NOT NULL AND grp.regCodeFilter != '')
ORDER BY level, pname, grp.`name`",
                    new MySqlParameter("@pid", pid)))
                {
                    if (reader != null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            descendantIdList.Add(reader.GetInt32("id"));
                        }
                    }
                }
            }
            return descendantIdList;
        }

        /// <summary>
        /// Gets a list of auto-populated sub-groups, directly underneath a specified parent ID;
        /// auto-populated sub-groups having at least one filter.
        /// </summary>
        /// <param name="pid">The parent ID number to look for auto-populated children of.</param>
        /// <param name="withChildren">True to populate the child objects for each retrieved <see cref="ThinClientGroup"/>.</param>
        /// <returns>A list of new <see cref="ThinClientGroup"/> that are auto-populated children of the specified parent ID without recursion.</returns>
        public static List<ThinClientGroup> GetAutoPopSubGroupList(int pid = 0, bool withChildren = true)
        {
            List<ThinClientGroup> apSubgroupList = new List<ThinClientGroup>();
            if (DBConnection.Instance.Connected)
            {
                StringBuilder query = new StringBuilder($@"
SELECT grp.*, an.group_id AS autoNamingGroupId, an.naming_pattern, an.join_domain, an.domain_name, an.domain_name,
    an.username, an.password, an.domain_ou, an.next_index");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@",
    df.groupId AS deferralOptionsGroupId, df.canDefer, df.acceptTimeout, df.idlePeriod, df.onReboot, df.maxDeferralTime");
                }

                query.Append($@",
    COALESCE(lc.clientCount, 0) AS clientCount
FROM {TABLE_NAME} AS grp
LEFT JOIN group_autonaming AS an ON grp.`id` = an.group_id
LEFT JOIN (
  SELECT grpid, COUNT(*) AS clientCount
  FROM logical_client
  GROUP BY grpid
) AS lc ON grp.`id` = lc.grpid");

                if (DAODeferralOptions.TableExists)
                {
                    query.Append($@"
LEFT JOIN deferral_options AS df ON grp.`id` = df.groupId");
                }

                // Only the flags are tested here, not the filter values.
                query.Append($@"
WHERE grp.`pid` = {pid}
AND (usePlatformFilter = 1
OR useModelFilter = 1
OR useVersionFilter = 1
OR useMacFilter = 1
OR useNameFilter = 1
OR useIpFilter = 1
OR useRegCodeFilter = 1)
ORDER BY `name`");

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(query.ToString()))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        ThinClientGroup group = ReadGroupData(reader);
                        if (group != null)
                        {
                            group.SubGroupIds = GetSubGroupIdList(group.Id);

                            List<int> updateConfigGroupIds = DAOConfigGroup.GetExistingIdList(group.ConfigGroupIds);
                            if (!group.ConfigGroupIds.SequenceEqual(updateConfigGroupIds))
                            {
                                group.ConfigGroupIds = updateConfigGroupIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET configGroupIds = @configGroupIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@configGroupIds", group.ConfigGroupIds.StringJoin(";")));
                            }

                            List<string> updateXmlConfigObjectIds = DAOXmlConfigObject.GetExistingUidList(group.XmlConfigObjectIds);
                            if (!group.XmlConfigObjectIds.SequenceEqual(updateXmlConfigObjectIds))
                            {
                                group.XmlConfigObjectIds = updateXmlConfigObjectIds;
                                DBConnection.Instance.ExecuteCommand("UPDATE thinclient_group SET xmlConfigObjectIds = @xmlConfigObjectIds WHERE `id` = @id",
                                    new MySqlParameter("@id", group.Id), new MySqlParameter("@xmlConfigObjectIds", group.XmlConfigObjectIds.StringJoin(";")));
                            }

                            if (withChildren)
                            {
                                group.ConfigGroups = DAOConfigGroup.GetList(group.ConfigGroupIds);
                                group.XmlConfigObjects = DAOXmlConfigObject.GetConfigBindingList(group.XmlConfigObjectIds);
                            }                           

                            apSubgroupList.Add(group);
                        }
                    }
                }
            }
            return apSubgroupList;
        }

        /// <summary>
        /// Gets the groups forming the hierarchy of a specified group, starting with the group itself
        /// and ending at the top most <b>non-root</b> parent.
        /// </summary>
        /// <param name="groupId">The group ID to get the hierarchical list for.</param>
        /// <param name="withChildren">True to populate the child objects for each retrieved <see cref="ThinClientGroup"/>.</param>
        /// <returns>A list of groups that form the hierarchy from the specified starting group.</returns>
        public static List<ThinClientGroup> GetHierarchalGroupList(int groupId, bool withChildren = false, bool includeRoot = false)
        {
            List<ThinClientGroup> hierarchalGroupList = new List<ThinClientGroup>();

            if (DBConnection.Instance.Connected)
            {
                // Runs one Get per ancestor, topmost first and starting group last, without the
                // root. Groups that fail to load are left out.
                return GetHierarchicalIdList(groupId, false, true).Select(id => Get(id, withChildren, false))
                    .Where(group => group != null).ToList();
            }

            return hierarchalGroupList;
        }

        /// <summary>
        /// <para>Gets the parent hierarchy sub-query string for a specified group ID.</para>
        /// <para>This produces a sub-query comprised of a list of all of a selected group "parents". 
        /// The result must be joined with the thinclient_group table itself on either the _id or _pid columns to be useful.</para>
        /// </summary>
        /// <param name="groupId">The group ID to get the parent lineage for.</param>
        /// <param name="includeRoot">True include the parent ID of 0. False to stop at a parent ID of 1 and not include 0 in the result list.</param>
        /// <param name="descending">True to order the result descending by _lvl, so the starting group is first and values are decreasing. Or False to order
        /// the result ascending by _lvl, so the starting group is at the end of the list. This influences which _id and _pid values to join on.</param>
        /// <returns>A query string representing the parent hierarchy lineage of the specified group ID.</returns>
        public static string GroupHierarchySubQuery(int groupId, bool includeRoot = false, bool descending = true)
        {
            // Each row reports @r as _id, then moves @r to that group's pid and reports it as
            // _pid, while @l counts the steps. The cross join with the table therefore walks up
            // one ancestor per row, bounded by the table's row count. The WHERE ends the walk at
            // the root. With includeRoot false, row 0 is never emitted. With includeRoot true, row
            // 0 is emitted and the root's pid of -1 ends the walk. Example: group 7 under 3 under
            // 0 gives (_id 7, _pid 3, _lvl 1) and (3, 0, 2), plus (0, -1, 3) with includeRoot.
            // DESC puts the highest _lvl first, so the topmost ancestor leads and the starting
            // group comes last; ASC is the reverse.
            return $@"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM {TABLE_NAME} WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {groupId}, @l := 0) AS vars,
        {TABLE_NAME}
    WHERE @r {(includeRoot ? ">=" : "<>")} 0
    GROUP BY _pid
    ORDER BY _lvl {(descending ? "DESC" : "ASC")}";
        }

        /// <summary>
        /// <para>Gets a <b>hierarchical</b> <b>sorted</b> list of thin client group IDs from a specified group by ID.</para>
        /// <para>The "sorting" of the group IDs are by hierarchy, either ascending or descending lists are provided.
        /// Setting <paramref name="descending"/> to true will list the IDs starting from the bottom child and 
        /// ending at the top most <b>non-root</b> parent. Setting <paramref name="descending"/> to false will list the 
        /// IDs starting from the top most <b>non-root</b> parent and ending at the bottom child.</para>
        /// </summary>
        /// <param name="groupId">The group ID to get the hierarchical list for.</param>
        /// <param name="includeRoot">True to include the root (ID = 0) in the resulting list.</param>
        /// <param name="descending">True to have the list ordered in descending order (closest child to real root parent)
        /// or False to have the list ordered in ascending order (root parent to closest child). Effectively determines
        /// which group ID will be at the front of the returned list.</param>
        /// <returns>A list of group IDs that form the necessary hierarchy from a specified starting group.</returns>
        public static List<int> GetHierarchicalIdList(int groupId, bool includeRoot = false, bool descending = true)
        {
            List<int> groupIdList = new List<int>();

            // An ID of 0 or below gives an empty list.
            if (DBConnection.Instance.Connected && groupId > 0)
            {
                // The join drops hierarchy rows whose group no longer exists.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT `id`
FROM ({GroupHierarchySubQuery(groupId, includeRoot, descending)}) AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        groupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }

            return groupIdList;
        }

        /// <summary>
        /// Gets a list of config group IDs from a specified group by ID with inheritance.
        /// </summary>
        /// <param name="groupId">The group ID to get the list for.</param>
        /// <param name="descending">True to have the list ordered in descending order (closest child to root)
        /// or False to have the list ordered in ascending order (root to closest child). Effectively determines
        /// which group ID will be at the front of the returned list.</param>
        /// <returns>A list of group IDs that have configuration capabilities.</returns>
        public static List<int> GetHierarchicalAutoConfigIdList(int groupId, bool descending = true)
        {
            List<int> groupIdList = new List<int>();

            if (DBConnection.Instance.Connected && groupId > 0)
            {
                // Keeps only the AutoConfiguration groups on the chain from the group to its
                // topmost non-root ancestor, including the group itself.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT `id`
FROM ({GroupHierarchySubQuery(groupId, false, descending)}) AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`
WHERE grp.`type` = @type", new MySqlParameter("@type", (int)ThinClientGroupType.AutoConfiguration)))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        groupIdList.Add(reader.GetInt32("id"));
                    }
                }
            }

            return groupIdList;
        }

        /// <summary>
        /// Gets a list of configured thin client IDs for a specified group ID.
        /// </summary>
        /// <param name="groupId">The ID of the group to get the list of configured thin client IDs from.</param>
        /// <returns>A list of TCIDs, or null if no configured clients are found.</returns>
        public static List<string> GetConfiguredClientList(int groupId)
        {
            // null means disconnected, no such group, or an error. Callers need to tell that apart
            // from an empty list.
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"SELECT configuredIds FROM {TABLE_NAME} WHERE `id` = {groupId} ORDER BY `id`"))
                    {
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            return reader.GetStringOrDefault("configuredIds").CsvStringToStringList();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the list of configured thin client IDs in the DB for a specified group ID.
        /// </summary>
        /// <param name="groupId">The group ID to update the configured thin client IDs for.</param>
        /// <param name="tcidList">The new list of TCIDs to save to the DB.</param>
        public static void UpdateConfiguredClientList(int groupId, List<string> tcidList)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = @configuredIds WHERE `id` = {groupId}",
                    new MySqlParameter("@configuredIds", tcidList.StringJoin(";")));
            }
        }

        /// <summary>
        /// Adds a configured client to the DB for a specified group ID.
        /// </summary>
        /// <param name="groupId">The group ID to add the TCID for..</param>
        /// <param name="tcid">The TCID to add to the list in the DB.</param>
        public static void AddConfiguredClient(int groupId, string tcid)
        {
            if (DBConnection.Instance.Connected)
            {
                List<string> tcidList = GetConfiguredClientList(groupId);
                // A null or empty list is replaced by this TCID alone. Otherwise the TCID is
                // appended only if not already present, compared case-sensitively.
                if (tcidList != null && tcidList.Count > 0)
                {
                    if (!tcidList.Contains(tcid))
                    {
                        tcidList.Add(tcid);
                        DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = @configuredIds WHERE `id` = {groupId}",
                            new MySqlParameter("@configuredIds", tcidList.StringJoin(";")));
                    }
                }
                else
                {
                    // A null TCID is stored as an empty string.
                    DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = @configuredIds WHERE `id` = {groupId}",
                        new MySqlParameter("@configuredIds", tcid ?? string.Empty));
                }
            }
        }

        /// <summary>
        /// Removes a configured client from the DB for a specified group ID.
        /// </summary>
        /// <param name="groupId">The group ID to remove the TCID of from the DB.</param>
        /// <param name="tcid">The TCID to remove from the list.</param>
        public static void RemoveConfiguredClient(int groupId, string tcid)
        {
            if (DBConnection.Instance.Connected)
            {
                List<string> tcidList = GetConfiguredClientList(groupId);
                if (tcidList != null && tcidList.Contains(tcid))
                {
                    // List.Remove drops only the first matching entry.
                    tcidList.Remove(tcid);
                    DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = @configuredIds WHERE `id` = {groupId}",
                        new MySqlParameter("@configuredIds", tcidList.StringJoin(";")));
                }
            }
        }

        /// <summary>
        /// Deletes all occurrences of a specified configured client TCID from the whole DB.
        /// </summary>
        /// <param name="tcid">The TCID to delete from the DB.</param>
        public static void DeleteConfiguredClient(string tcid)
        {
            if (DBConnection.Instance.Connected)
            {
                Dictionary<int, List<string>> updateDict = new Dictionary<int, List<string>>();
                try
                {
                    // LIKE is a substring test, so it can also pick up lists holding a longer TCID
                    // that contains this one; the exact Remove below decides. Example: for AB1, a
                    // row holding only AB12 is read but not updated. % and _ in the TCID act as
                    // wildcards, which only widens the set of candidates.
                    using (MySqlDataReader clientReader = DBConnection.Instance.ExecuteReader(
                        @"SELECT `id`, configuredIds FROM thinclient_group WHERE configuredIds LIKE @pattern ORDER BY `id`",
                        new MySqlParameter("@pattern", "%" + tcid + "%")))
                    {
                        while (clientReader != null && clientReader.HasRows && clientReader.Read())
                        {
                            updateDict[clientReader.GetInt32("id")] = clientReader.GetStringOrDefault("configuredIds").CsvStringToStringList();
                        }
                    }

                    // Updates run from the collected lists after the reader is disposed.
                    foreach (int groupId in updateDict.Keys)
                    {
                        List<string> configuredClients = updateDict[groupId];
                        // Removes one occurrence per group.
                        if (configuredClients.Remove(tcid))
                        {
                            DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = @configuredIds WHERE `id` = {groupId}",
                                new MySqlParameter("@configuredIds", configuredClients.StringJoin(";")));
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Clears the list of configured clients from the DB for a specified group ID.
        /// </summary>
        /// <param name="groupId">The group ID to clear the list of TCIDs from the DB.</param>
        public static void ClearConfiguredClients(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Stores an empty string, not NULL.
                DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET configuredIds = '' WHERE `id` = {groupId}");
            }
        }

        #endregion DB Table Functions
    }
}
