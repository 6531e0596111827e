/*
 * Keeps the access-control schema of the manager's MySQL database and reads and writes it:
 * settings as name/type/value rows, roles keyed by SID text, and per-group privilege rows with one
 * boolean column per Privilege member. Init runs the creation and migration steps in a fixed order
 * and builds the audit table and triggers last, because the triggers name every role and privilege
 * column. Each role or privilege write outside the migrations sets the @logged_user session
 * variable in the same command, so the after-insert, after-update and after-delete triggers can
 * stamp the acting Windows account into the audit log. Reads walk a thin-client group's parent
 * chain through GroupHierarchySubQuery, and then either overwrite, merge, or require
 * GeneralAuthorization across the levels they find.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using Microsoft.Win32;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Server.AccessControl;
using Brimelio.Manager.Server.Remoting;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Manages functionality behind access to all methods/services on the server. Accounts and
    /// privileges are stored in the `BrimelioMgr` MySQL Database.
    /// <para><b>access_settings</b><br/>This table contains the <i>server-side</i> access control
    /// settings...<i>not</i> group-specific.</para>
    /// <para><b>access_roles</b><br/>This table contains all of the known accounts (both users and
    /// groups) on this particular machine, a domain this machine is a part of, or a domain this
    /// machine has a connection with.</para>
    /// <para><b>access_privileges</b><br/>This table contains one-to-many related records specific
    /// to <i>groups</i>. A group is given all privileges explicitly by their SID...for every group
    /// that no parent has given an explicit privilege set for (since <see cref="Privilege.GeneralAuthorization"/>
    /// is automatically handled by context, it should always be set. This ensures we always have
    /// <i>some</i> sense of authorization as we navigate groups.</para>
    /// </summary>
    public class DAOAccessControl
    {
        /// <summary>
        /// Most SQL builds its table names from these constants, but many literal SQL strings below
        /// spell the same names directly, so renaming a table takes more than editing the constant.
        /// </summary>
        public const string SETTINGS_TABLE_NAME = "access_settings";
        public const string ROLES_TABLE_NAME = "access_roles";
        public const string PRIVILEGES_TABLE_NAME = "access_privileges";

        /// <summary>
        /// Names of the two stored functions that CreateUuidSqlFunctions adds. Each function is
        /// created only when FunctionExists reports it missing.
        /// </summary>
        protected const string UUID_TO_BIN_FUNCTION_NAME = "UUID_TO_BIN";
        protected const string BIN_TO_UUID_FUNCTION_NAME = "BIN_TO_UUID";

        // Supporting tables and triggers...
        protected const string AUDIT_LOG_TABLE_NAME = "access_control_audit_log";
        /// <summary>
        /// Trigger names. CreateAuditTriggers rebuilds each trigger that is missing, or all six
        /// when the recreate flag in MgrSettings is on.
        /// </summary>
        protected const string ROLES_INSERT_TRIGGER_NAME = "access_roles_after_insert";
        protected const string ROLES_UPDATE_TRIGGER_NAME = "access_roles_after_update";
        protected const string ROLES_DELETE_TRIGGER_NAME = "access_roles_after_delete";
        protected const string PRIVILEGES_INSERT_TRIGGER_NAME = "access_privileges_after_insert";
        protected const string PRIVILEGES_UPDATE_TRIGGER_NAME = "access_privileges_after_update";
        protected const string PRIVILEGES_DELETE_TRIGGER_NAME = "access_privileges_after_delete";

        // The name of the variable used to pass the logged in user to the triggers and logic within the server.
        // The triggers expect to use a VAR by this name. The Manager application needs to set this variable to the
        // logged in user by calling "SET @logged_user := 'domain\username'" before any data changing method is called.
        protected const string USER_VARNAME = "@logged_user";

        #region Fields

        /// <summary>
        /// SID of the role that Init finds under the administrators role name. It stays unset when
        /// no such roles row exists at start-up.
        /// </summary>
        private static TzSecurityId _mgrAdminGroupSid;

        #endregion Fields

        #region Utility Methods

        protected static string GroupHierarchySubQuery(int groupId, bool explicitAccessOnly = false)
        {
            return string.Format(@"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM {0} WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {1}, @l := 0) AS vars,
        {2}
    WHERE @r > -1
    GROUP BY _pid
    ORDER BY _lvl DESC
", "thinclient_group", groupId, "thinclient_group");
        }

        #endregion Utility Methods

        #region Information Creation, Conversion, & Migration

        /// <summary>
        /// Creates the settings table when it is absent, with `name` as primary key so each
        /// settings property has at most one row. An existing table only has its storage engine
        /// checked. Failures are logged rather than thrown, so Init carries on to its next step.
        /// </summary>
        public static void CreateSettingsTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(SETTINGS_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Info, "Creating `access_settings` table...");
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `access_settings` (
    `name` VARCHAR(260) NOT NULL PRIMARY KEY,
    `type` INT,
    `value` TEXT
) ENGINE = InnoDB DEFAULT CHARSET = latin1;");
                }
                else DBConnection.Instance.VerifyTableEngine(SETTINGS_TABLE_NAME);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Creates access_roles keyed by the SID text, or upgrades an existing table. A legacy
        /// `ruid_string` column is folded into `ruid`, and a `ruid` of another type is rewritten as
        /// hyphenated text. Then `ruid`, `domain` and `description` are checked for their expected
        /// definitions. Errors are logged and swallowed.
        /// </summary>
        public static void CreateRolesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(ROLES_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Info, "Creating `access_roles` table...");
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `access_roles` (
    `sid` VARCHAR(184) NOT NULL PRIMARY KEY,
	`ruid` CHAR(36) DEFAULT NULL,
    `domain` TEXT,
    `name` TEXT NOT NULL,
    `description` TEXT,
    `isGroup` TINYINT(1) NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(ROLES_TABLE_NAME);

                    // A `ruid_string` column already holds the text form. Its values are parked in
                    // a temporary table by sid. Then `ruid` is added, or retyped when it already
                    // exists, `ruid_string` is dropped, and the values are copied back by sid.
                    // Rows whose `ruid_string` was NULL keep a NULL `ruid`.
                    if (DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid_string"))
                    {
                        var hasRuidColumn = DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid");

                        // The trigger drops, the copy and the column change go to the server as
                        // one multi-statement command. `tmp` is dropped both before and after, so
                        // a leftover temporary table on the session does not block CREATE
                        // TEMPORARY TABLE.
                        DBConnection.Instance.ExecuteCommand(@"
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_insert`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_update`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid_string`
FROM access_roles;

ALTER TABLE access_roles
" + (hasRuidColumn ? "MODIFY" : "ADD") + @" COLUMN `ruid` CHAR(36) AFTER `sid`,
DROP COLUMN `ruid_string`;

UPDATE access_roles AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                    }
                    else if (DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid") &&
                             !DBConnection.Instance.GetColumnType(ROLES_TABLE_NAME, "ruid").EqualsIgnoreCase("CHAR(36)"))
                    {
                        // This branch runs when `ruid` exists with any type other than CHAR(36);
                        // the column is read as raw bytes. HEX gives 32 digits, which are cut
                        // 8-4-4-4-12 and lowercased. Example: HEX
                        // '00112233445566778899AABBCCDDEEFF' is stored as
                        // '00112233-4455-6677-8899-aabbccddeeff'. The bytes are read from tmp,
                        // because MODIFY has already changed the live column before the UPDATE
                        // runs.
                        DBConnection.Instance.ExecuteCommand(@"
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_insert`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_update`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid`
FROM access_roles;

ALTER TABLE access_roles
MODIFY COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `sid`;

UPDATE access_roles AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = LOWER(CONCAT(
			SUBSTR(HEX(tmp.`ruid`), 1, 8), '-',
			SUBSTR(HEX(tmp.`ruid`), 9, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 13, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 17, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 21)))
WHERE tmp.`ruid` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                    }

                    // These checks run whether or not a conversion took place. The last argument
                    // names the column each one follows, which matches the order in the CREATE
                    // TABLE above.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(ROLES_TABLE_NAME, "ruid", "CHAR(36)", false, "NULL", "sid");
                    DBConnection.Instance.VerifyColumn(ROLES_TABLE_NAME, "domain", "TEXT", false, "ruid");
                    DBConnection.Instance.VerifyColumn(ROLES_TABLE_NAME, "description", "TEXT", false, "name");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Adds two stored functions that convert between 36-character hyphenated UUID text and 16
        /// bytes. An existing definition is left alone. UUID_TO_BIN strips the hyphens and UNHEXes
        /// the rest. BIN_TO_UUID HEXes the bytes, puts hyphens back at 8-4-4-4-12 and lowercases.
        /// So '00112233-4455-6677-8899-aabbccddeeff' goes to 16 bytes and comes back unchanged.
        /// Errors are logged, not thrown.
        /// </summary>
        public static void CreateUuidSqlFunctions()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(UUID_TO_BIN_FUNCTION_NAME))
                {
                    DBConnection.Instance.ExecuteCommand_ST(@"
DROP FUNCTION IF EXISTS UUID_TO_BIN;

CREATE FUNCTION `UUID_TO_BIN`(`_uuid` CHAR(36))
RETURNS VARBINARY(16)
LANGUAGE SQL
DETERMINISTIC
MODIFIES SQL DATA
BEGIN
    RETURN UNHEX(REPLACE(`_uuid`, '-', ''));
END");
                }

                if (!DBConnection.Instance.FunctionExists(BIN_TO_UUID_FUNCTION_NAME))
                {
                    DBConnection.Instance.ExecuteCommand_ST(@"
DROP FUNCTION IF EXISTS BIN_TO_UUID;

CREATE FUNCTION `BIN_TO_UUID`(`_bin` VARBINARY(16))
RETURNS CHAR(36)
LANGUAGE SQL
DETERMINISTIC
MODIFIES SQL DATA
BEGIN
	RETURN LOWER(CONCAT(
				SUBSTR(HEX(`_bin`), 1, 8), '-',
				SUBSTR(HEX(`_bin`), 9, 4), '-',
				SUBSTR(HEX(`_bin`), 13, 4), '-',
				SUBSTR(HEX(`_bin`), 17, 4), '-',
				SUBSTR(HEX(`_bin`), 21)));
END");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Converts SID columns stored as varbinary into VARCHAR(184) text, and adds the per-group
        /// column to the privileges table. Each step first checks the current column type or
        /// whether the column exists, so running this on a converted schema changes nothing. Init
        /// runs it after UpdatePrivilegesTable, and nothing happens while disconnected.
        /// </summary>
        public static void MigrateToStringSids()
        {
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    // Roles table...
                    if (DBConnection.Instance.TableExists(ROLES_TABLE_NAME) &&
                        DBConnection.Instance.GetColumnType(ROLES_TABLE_NAME, "sid").StartsWith("varbinary", StringComparison.OrdinalIgnoreCase))
                    {
                        // For roles, the text copy must already be in `sidString`. The primary key
                        // is dropped first because its column is about to be removed. Then the
                        // binary `sid` goes, `sidString` is renamed to `sid`, and the key is
                        // rebuilt on it.
                        if (DBConnection.Instance.PrimaryKeyExists(ROLES_TABLE_NAME))
                        {
                            DBConnection.Instance.DropPrimaryKey(ROLES_TABLE_NAME);
                        }

                        DBConnection.Instance.DropColumn(ROLES_TABLE_NAME, "sid");

                        DBConnection.Instance.ChangeColumn(ROLES_TABLE_NAME, "sidString", "sid", "VARCHAR(184)", true);

                        DBConnection.Instance.AddPrimaryKey(ROLES_TABLE_NAME, "sid");
                    }

                    // Privileges table...
                    if (DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                    {
                        if (DBConnection.Instance.GetColumnType(PRIVILEGES_TABLE_NAME, "sid")
                            .StartsWith("varbinary", StringComparison.OrdinalIgnoreCase))
                        {
                            // For privileges, `sidString` is added if it is missing and then
                            // filled from the binary values.
                            if (!DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "sidString"))
                            {
                                DBConnection.Instance.InsertColumn(PRIVILEGES_TABLE_NAME, "sidString", "VARCHAR(184)", true);
                            }

                            if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "sid"))
                            {
                                var sidHexList = new List<TzSecurityId>();

                                // All binary SIDs are collected into a list first. The updates run
                                // only after the using block has disposed the reader.
                                using (var reader = DBConnection.Instance.ExecuteReader("SELECT `sid` FROM access_privileges"))
                                {
                                    if (reader is not null && reader.HasRows)
                                    {
                                        while (reader.Read())
                                        {
                                            var sidRaw = reader.GetBytesOrDefault("sid");

                                            if (sidRaw is not null && sidRaw.Length > 0)
                                            {
                                                // Each non-empty byte array is parsed from offset 0.
                                                // Rows with NULL or empty bytes are skipped and keep
                                                // a NULL `sidString`.
                                                sidHexList.Add(new TzSecurityId(sidRaw, 0));
                                            }
                                        }
                                    }
                                }

                                foreach (var sidHex in sidHexList)
                                {
                                    // Writes the UID text to every row whose binary sid equals
                                    // GetBytes() of the parsed value. Duplicate SIDs simply repeat
                                    // the same update.
                                    DBConnection.Instance.ExecuteCommand(
                                        "UPDATE access_privileges SET `sidString` = @sidString WHERE `sid` = @sid",
                                        new MySqlParameter("@sid", sidHex.GetBytes()),
                                        new MySqlParameter("@sidString", sidHex.UID));
                                }
                            }

                            // Then comes the same swap as for roles: drop the key, drop the binary
                            // column, and rename `sidString` to `sid`.
                            if (DBConnection.Instance.PrimaryKeyExists(PRIVILEGES_TABLE_NAME))
                            {
                                DBConnection.Instance.DropPrimaryKey(PRIVILEGES_TABLE_NAME);
                            }

                            DBConnection.Instance.DropColumn(PRIVILEGES_TABLE_NAME, "sid");

                            DBConnection.Instance.ChangeColumn(PRIVILEGES_TABLE_NAME, "sidString", "sid", "VARCHAR(184)", true);
                        }

                        // `groupId` is added as INT with default 0 right after `sid`, so every
                        // existing privilege row becomes a top-level (group 0) row. A unique key
                        // over (sid, groupId) then allows one row per role per group.
                        if (!DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "groupId"))
                        {
                            DBConnection.Instance.InsertColumn(PRIVILEGES_TABLE_NAME, "groupId", "INT", true, "0", "sid");

                            DBConnection.Instance.AddUniqueKey(PRIVILEGES_TABLE_NAME, String.Empty, "sid", "groupId");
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
        /// Creates access_privileges with `sid`, `ruid` and `groupId`, then one nullable TINYINT(1)
        /// column per Privilege name in enum order. The primary key (sid, groupId) allows one row
        /// per role per thin-client group, with 0 as the top level. A row inserted without some
        /// flag columns leaves those columns NULL.
        /// </summary>
        public static void CreatePrivilegesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Info, "Creating `access_privileges` table...");
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `access_privileges` (
    `sid` VARCHAR(184) NOT NULL,
    `ruid` CHAR(36) DEFAULT NULL,
    `groupId` INT NOT NULL DEFAULT 0,
    " + String.Join(",\n    ", EnumHelper.GetNames<Privilege>().Select(n => $"`{n}` TINYINT(1)")) + @",
    PRIMARY KEY(`sid`, `groupId`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Brings an existing access_privileges table in line with the current Privilege enum and
        /// key layout, or creates the table when it is missing. The `ruid` conversion mirrors
        /// CreateRolesTable. A column diff then drops stale flag columns and adds missing ones.
        /// Finally the obsolete column and a standalone `sid` index are removed, and the (sid,
        /// groupId) primary key is checked. Errors are logged and swallowed.
        /// </summary>
        public static void UpdatePrivilegesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                {
                    CreatePrivilegesTable();
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(PRIVILEGES_TABLE_NAME);

                    // Same `ruid_string` fold-in as for roles; here `ruid` is added or retyped
                    // with DEFAULT NULL.
                    if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid_string"))
                    {
                        var hasRuidColumn = DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid");

                        DBConnection.Instance.ExecuteCommand(@"
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_insert`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_update`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid_string`
FROM access_privileges;

ALTER TABLE access_privileges
" + (hasRuidColumn ? "MODIFY" : "ADD") + @" COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `sid`,
DROP COLUMN `ruid_string`;

UPDATE access_privileges AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                    }
                    else if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid") &&
                             !DBConnection.Instance.GetColumnType(PRIVILEGES_TABLE_NAME, "ruid").EqualsIgnoreCase("CHAR(36)"))
                    {
                        // Same hex rewrite of a non-CHAR(36) `ruid` as for roles.
                        DBConnection.Instance.ExecuteCommand(@"
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_insert`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_update`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid`
FROM access_privileges;

ALTER TABLE access_privileges
MODIFY COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `sid`;

UPDATE access_privileges AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = LOWER(CONCAT(
			SUBSTR(HEX(tmp.`ruid`), 1, 8), '-',
			SUBSTR(HEX(tmp.`ruid`), 9, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 13, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 17, 4), '-',
			SUBSTR(HEX(tmp.`ruid`), 21)))
WHERE tmp.`ruid` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                    }

                    // Only TINYINT(1) columns are compared, so `sid`, `ruid` and `groupId` never
                    // count as privileges. The LinkedList keeps enum order, so each added column
                    // can be placed after the name before it. Example: with enum A, B, C and table
                    // columns A, C, D, column D is dropped and B is inserted after A.
                    var desiredPrivileges = new LinkedList<string>(EnumHelper.GetNames<Privilege>());
                    var dbPrivileges = DBConnection.Instance.EnumerateColumns(PRIVILEGES_TABLE_NAME, "tinyint(1)");
                    var columnsToDelete = dbPrivileges.Keys.Except(desiredPrivileges).ToArray();
                    var columnsToAdd = desiredPrivileges.Except(dbPrivileges.Keys).ToList();

                    if (columnsToDelete.Length > 0 || columnsToAdd.Count > 0)
                    {
                        ServerLog.LogDebug(Level.Info, "Updating `access_privileges` table...");

                        if (columnsToDelete.Length > 0)
                        {
                            DBConnection.Instance.DropColumns("BrimelioMgr", PRIVILEGES_TABLE_NAME, columnsToDelete);
                        }

                        if (columnsToAdd.Count > 0)
                        {
                            // columnsToAdd follows enum order. When several adjacent names are
                            // missing, each one's predecessor has already been added on an earlier
                            // pass. The first enum name has no Previous, so its position argument
                            // is null.
                            foreach (var columnName in columnsToAdd)
                            {
                                var dPriv = desiredPrivileges.Find(columnName);

                                if (dPriv is not null)
                                {
                                    DBConnection.Instance.InsertColumn(
                                        PRIVILEGES_TABLE_NAME,
                                        dPriv.Value,
                                        "tinyint(1)",
                                        false,
                                        dPriv.Previous is not null ? dPriv.Previous.Value : null);
                                }
                            }
                        }
                    }

                    // Runs after the conversions above, so `ruid` ends as CHAR(36) DEFAULT NULL
                    // after `sid` whichever branch ran.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(PRIVILEGES_TABLE_NAME, "ruid", "CHAR(36)", false, "NULL", "sid");

                    // Remove obsolete column...
                    var obsoleteColumn = "SystemOperations";
                    // Named explicitly so that this column goes even when it is not a TINYINT(1)
                    // column the diff would catch. When the diff already removed it, ColumnExists
                    // makes this step a no-op.
                    if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, obsoleteColumn))
                    {
                        ServerLog.LogDebug(Level.Info, $"Dropping obsolete column, \"{obsoleteColumn}\"...");
                        DBConnection.Instance.DropColumn(PRIVILEGES_TABLE_NAME, obsoleteColumn);
                    }

                    // A separate index named `sid` is removed. That leaves the composite (sid,
                    // groupId) primary key, which the next call checks, as the key on `sid`.
                    if (DBConnection.Instance.IndexExists(PRIVILEGES_TABLE_NAME, "sid"))
                    {
                        DBConnection.Instance.DropIndex(PRIVILEGES_TABLE_NAME, "sid");
                    }

                    DBConnection.Instance.VerifyPrimaryKey(PRIVILEGES_TABLE_NAME, "sid", "groupId");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        #endregion Information Creation, Conversion, & Migration

        #region Audit Creation

        /// <summary>
        /// Creates the audit log table that the triggers write to. On an existing table, each
        /// column's type, default and position is checked instead. The primary key (tname,
        /// role_sid, dml_type, dml_timestamp) admits one row per table, role, action and timestamp
        /// value. `dml_created_by` falls back to 'system' when no user is supplied.
        /// </summary>
        public static void CreateAuditTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(AUDIT_LOG_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Info, "Creating `access_control_audit_log` table...");
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `access_control_audit_log` (
    tname VARCHAR(255) NOT NULL,
    role_sid VARCHAR(184) NOT NULL,
    data_diff JSON NULL DEFAULT NULL,
    dml_type ENUM('INSERT', 'UPDATE', 'DELETE') NOT NULL,
    dml_timestamp TIMESTAMP NOT NULL DEFAULT (CURRENT_TIMESTAMP),
    dml_created_by VARCHAR(255) NOT NULL DEFAULT 'system',
    PRIMARY KEY (`tname`, `role_sid`, `dml_type`, `dml_timestamp`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(AUDIT_LOG_TABLE_NAME);
                    DBConnection.Instance.VerifyColumn(AUDIT_LOG_TABLE_NAME, "tname", "VARCHAR(255)", true);
                    DBConnection.Instance.VerifyColumn(AUDIT_LOG_TABLE_NAME, "role_sid", "VARCHAR(184)", true, "tname");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(AUDIT_LOG_TABLE_NAME, "data_diff", "JSON", false, "NULL", "role_sid");
                    DBConnection.Instance.VerifyColumn(AUDIT_LOG_TABLE_NAME, "dml_type", "ENUM('INSERT', 'UPDATE', 'DELETE')", true, "data_diff");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(AUDIT_LOG_TABLE_NAME, "dml_timestamp", "TIMESTAMP", true, "(CURRENT_TIMESTAMP)", "dml_type");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(AUDIT_LOG_TABLE_NAME, "dml_created_by", "VARCHAR(255)", true, "'system'", "dml_timestamp");

                    DBConnection.Instance.VerifyPrimaryKey(AUDIT_LOG_TABLE_NAME,
                        "tname",
                        "role_sid",
                        "dml_type",
                        "dml_timestamp");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Builds six AFTER triggers: insert, update and delete on both the roles and privileges
        /// tables. Each one writes the table name, the role SID, a JSON payload, the action and the
        /// acting user into the audit log. A trigger is rebuilt only when it is missing or the
        /// MgrSettings recreate flag is on.
        /// </summary>
        public static void CreateAuditTriggers()
        {
            try
            {
                var recreateTriggers = MgrSettings.GetRecreateAuditTriggers();

                if (!DBConnection.Instance.TriggerExists(ROLES_INSERT_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{ROLES_INSERT_TRIGGER_NAME}` trigger...");
                    // Records the whole new row as a JSON object. `dml_created_by` takes
                    // @logged_user when the writing command set it earlier on the same session,
                    // and 'system' otherwise.
                    DBConnection.Instance.ExecuteCommand_ST(@$"
DROP TRIGGER IF EXISTS {ROLES_INSERT_TRIGGER_NAME};

CREATE TRIGGER {ROLES_INSERT_TRIGGER_NAME}
AFTER INSERT ON `{ROLES_TABLE_NAME}` FOR EACH ROW
BEGIN
    INSERT INTO `{AUDIT_LOG_TABLE_NAME}` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        '{ROLES_TABLE_NAME}',
        NEW.sid,
        JSON_OBJECT(
            'ruid', NEW.ruid,
            'domain', NEW.domain,
            'name', NEW.name,
            'description', NEW.description,
            'isGroup', NEW.isGroup
        ),
        'INSERT',
        coalesce({USER_VARNAME}, 'system')
    );
END");
                }

                if (!DBConnection.Instance.TriggerExists(ROLES_UPDATE_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{ROLES_UPDATE_TRIGGER_NAME}` trigger...");
                    // Starts from an empty JSON object and adds only the fields whose values
                    // differ. coalesce maps NULL to '' first, so a change between NULL and an
                    // empty string is not recorded. The doubled braces in this interpolated string
                    // reach SQL as '{}'. When nothing changed, no audit row is written.
                    DBConnection.Instance.ExecuteCommand_ST(@$"
DROP TRIGGER IF EXISTS {ROLES_UPDATE_TRIGGER_NAME};

CREATE TRIGGER {ROLES_UPDATE_TRIGGER_NAME}
AFTER UPDATE ON `{ROLES_TABLE_NAME}` FOR EACH ROW
BEGIN
    DECLARE _change text;
    SET _change = JSON_OBJECT();

    IF coalesce(NEW.ruid, '') != coalesce(OLD.ruid, '') THEN
        SET _change = JSON_SET(_change, '$.ruid', NEW.ruid);
    END IF;

    IF coalesce(NEW.domain, '') != coalesce(OLD.domain, '') THEN
        SET _change = JSON_SET(_change, '$.domain', NEW.domain);
    END IF;

    IF coalesce(NEW.name, '') != coalesce(OLD.name, '') THEN
        SET _change = JSON_SET(_change, '$.name', NEW.name);
    END IF;

    IF coalesce(NEW.description, '') != coalesce(OLD.description, '') THEN
        SET _change = JSON_SET(_change, '$.description', NEW.description);
    END IF;

    IF coalesce(NEW.isGroup, '') != coalesce(OLD.isGroup, '') THEN
        SET _change = JSON_SET(_change, '$.isGroup', NEW.isGroup);
    END IF;

    IF _change != '{{}}' THEN
        INSERT INTO `{AUDIT_LOG_TABLE_NAME}` (
            tname,
            role_sid,
            data_diff,
            dml_type,
            dml_created_by
        ) VALUES(
            '{ROLES_TABLE_NAME}',
            NEW.sid,
            _change,
            'UPDATE',
            coalesce({USER_VARNAME}, 'system')
        );
    END IF;
END");
                }

                if (!DBConnection.Instance.TriggerExists(ROLES_DELETE_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{ROLES_DELETE_TRIGGER_NAME}` trigger...");
                    // Mirrors the insert trigger but records the removed row's OLD values under
                    // the DELETE action.
                    DBConnection.Instance.ExecuteCommand_ST(@$"
DROP TRIGGER IF EXISTS {ROLES_DELETE_TRIGGER_NAME};

CREATE TRIGGER {ROLES_DELETE_TRIGGER_NAME}
AFTER DELETE ON `{ROLES_TABLE_NAME}` FOR EACH ROW
BEGIN
    INSERT INTO `{AUDIT_LOG_TABLE_NAME}` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        '{ROLES_TABLE_NAME}',
        OLD.sid,
        JSON_OBJECT(
            'ruid', OLD.ruid,
            'domain', OLD.domain,
            'name', OLD.name,
            'description', OLD.description,
            'isGroup', OLD.isGroup
        ),
        'DELETE',
        coalesce({USER_VARNAME}, 'system')
    );
END");
                }

                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_INSERT_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{PRIVILEGES_INSERT_TRIGGER_NAME}` trigger...");
                    // Looks up the role's domain and name to store a readable role_name: domain
                    // CORP with name Admins gives CORP\Admins. With an empty or NULL domain only
                    // the name is used, because a NULL comparison fails the IF. If no roles row
                    // exists yet for NEW.sid, the SELECT finds nothing and role_name stays NULL.
                    // The flag list is taken from the Privilege enum when the trigger is built, so
                    // an enum change needs the trigger rebuilt.
                    DBConnection.Instance.ExecuteCommand_ST(@$"
DROP TRIGGER IF EXISTS {PRIVILEGES_INSERT_TRIGGER_NAME};

CREATE TRIGGER {PRIVILEGES_INSERT_TRIGGER_NAME}
AFTER INSERT ON `{PRIVILEGES_TABLE_NAME}` FOR EACH ROW
BEGIN
    DECLARE _domain text;
    DECLARE _name text;
    DECLARE _role_name text;

    SELECT `domain`, `name`
    INTO _domain, _name
    FROM `{ROLES_TABLE_NAME}`
    WHERE sid = NEW.sid;

    IF (_domain != '') THEN
        SET _role_name = CONCAT(_domain, '\\', _name);
    ELSE
        SET _role_name = _name;
    END IF;

    INSERT INTO `{AUDIT_LOG_TABLE_NAME}` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        '{PRIVILEGES_TABLE_NAME}',
        NEW.sid,
        JSON_OBJECT(
            'role_name', _role_name,
            'groupId', NEW.groupId,
            'ruid', NEW.ruid,
            " + String.Join(",\n            ", EnumHelper.GetNames<Privilege>().Select(n => $"'{n}', NEW.{n}")) + @"
        ),
        'INSERT',
        coalesce(" + USER_VARNAME + @", 'system')
    );
END");
                }

                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_UPDATE_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{PRIVILEGES_UPDATE_TRIGGER_NAME}` trigger...");
                    // Assembled in three parts: the header with the `ruid` check, one change check
                    // per Privilege name appended in the loop, and the tail.
                    var sql = new StringBuilder(@$"
DROP TRIGGER IF EXISTS {PRIVILEGES_UPDATE_TRIGGER_NAME};

CREATE TRIGGER {PRIVILEGES_UPDATE_TRIGGER_NAME}
AFTER UPDATE ON `{PRIVILEGES_TABLE_NAME}` FOR EACH ROW
BEGIN
    DECLARE _change text;
    DECLARE _domain text;
    DECLARE _name text;

    SET _change = JSON_OBJECT();

    IF coalesce(NEW.ruid, '') != coalesce(OLD.ruid, '') THEN
        SET _change = JSON_SET(_change, '$.ruid', NEW.ruid);
    END IF;");

                    foreach (var nam in EnumHelper.GetNames<Privilege>())
                    {
                        sql.Append(@$"

    IF coalesce(NEW.{nam}, '') != coalesce(OLD.{nam}, '') THEN
        SET _change = JSON_SET(_change, '$.{nam}', NEW.{nam});
    END IF;
");
                    }

                    // role_name and groupId are added to the diff only after a real change has
                    // been found, so on their own they never cause an audit row. This tail is a
                    // plain verbatim string, so its '{}' is written undoubled, unlike the
                    // interpolated roles trigger.
                    sql.Append(@"
    IF _change != '{}' THEN
        SELECT `domain`, `name`
        INTO _domain, _name
        FROM `access_roles`
        WHERE sid = NEW.sid;

        IF (_domain != '') THEN
            SET _change = JSON_SET(_change, '$.role_name', CONCAT(_domain, '\\', _name));
        ELSE
            SET _change = JSON_SET(_change, '$.role_name', _name);
        END IF;

        SET _change = JSON_SET(_change, '$.groupId', NEW.groupId);

        INSERT INTO `" + AUDIT_LOG_TABLE_NAME + $@"` (
            tname,
            role_sid,
            data_diff,
            dml_type,
            dml_created_by
        ) VALUES(
            '{PRIVILEGES_TABLE_NAME}',
            NEW.sid,
            _change,
            'UPDATE',
            coalesce(" + USER_VARNAME + @", 'system')
        );
    END IF;
END");

                    DBConnection.Instance.ExecuteCommand_ST(sql.ToString());
                }

                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_DELETE_TRIGGER_NAME) || recreateTriggers)
                {
                    ServerLog.LogDebug(Level.Info, $"Creating `{PRIVILEGES_DELETE_TRIGGER_NAME}` trigger...");
                    // Mirrors the privileges insert trigger, with the OLD values and the role_name
                    // of the removed row.
                    DBConnection.Instance.ExecuteCommand_ST(@$"
DROP TRIGGER IF EXISTS {PRIVILEGES_DELETE_TRIGGER_NAME};

CREATE TRIGGER {PRIVILEGES_DELETE_TRIGGER_NAME}
AFTER DELETE ON `{PRIVILEGES_TABLE_NAME}` FOR EACH ROW
BEGIN
    DECLARE _domain text;
    DECLARE _name text;
    DECLARE _role_name text;

    SELECT `domain`, `name`
    INTO _domain, _name
    FROM `{ROLES_TABLE_NAME}`
    WHERE sid = OLD.sid;

    IF (_domain != '') THEN
        SET _role_name = CONCAT(_domain, '\\', _name);
    ELSE
        SET _role_name = _name;
    END IF;

    INSERT INTO `{AUDIT_LOG_TABLE_NAME}` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        '{PRIVILEGES_TABLE_NAME}',
        OLD.sid,
        JSON_OBJECT(
            'role_name', _role_name,
            'groupId', OLD.groupId,
            'ruid', OLD.ruid,
            " + String.Join(",\n            ", EnumHelper.GetNames<Privilege>().Select(n => $"'{n}', OLD.{n}")) + @"
        ),
        'DELETE',
        coalesce(" + USER_VARNAME + @", 'system')
    );
END");
                }

                if (recreateTriggers)
                {
                    // The flag is cleared only after all six blocks ran without throwing. A
                    // failure skips this line through the catch, so the flag stays set for the
                    // next start.
                    MgrSettings.SetRecreateAuditTriggers(false);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        #endregion Audit Stuff

        #region Set-up / Clean-up Methods

        /// <summary>
        /// Runs the set-up steps in a fixed order: settings, roles, privileges (create or upgrade),
        /// UUID functions, and the SID-to-text migration. Then comes the administrators lookup, and
        /// last the audit table and triggers, since the triggers reference the settled columns. The
        /// create, update and migrate methods log their own errors, so a failure in one of them
        /// still lets Init return true. Only a throw from the settings round-trip or from the role
        /// lookup reaches this catch and returns false.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // Settings are written right after their table exists. This writes every property
                // of the stored settings back, a default where nothing is stored yet.
                CreateSettingsTable();

                // Write default Access Control "Settings" information to the `access_settings` table...
                InsertOrUpdateSettings(GetSettings());

                CreateRolesTable();

                UpdatePrivilegesTable();

                CreateUuidSqlFunctions();

                MigrateToStringSids();

                // The administrators role is found by its `name` column alone, so the first
                // matching row is used whatever its domain.
                if (GetRoleByName("telveNia Manager Administrators") is AccessRole mgrAdminRole)
                {
                    _mgrAdminGroupSid = mgrAdminRole.GetSid();
                }

                CreateAuditTable();
                CreateAuditTriggers();

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether or not both tables for Access Control exist in the BrimelioMgr database.
        /// </summary>
        public static bool TablesExist()
        {
            return DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME) &&
                   DBConnection.Instance.TableExists(ROLES_TABLE_NAME);
        }

        /// <summary>
        /// Returns a value indicating whether or not the BrimelioMgr database has been populated with Access Control information.
        /// </summary>
        public static bool IsPopulated()
        {
            return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM access_roles LIMIT 1) AND EXISTS (SELECT 1 FROM access_privileges LIMIT 1)"));
        }

        /// <summary>
        /// Drops both tables for Access Control from the BrimelioMgr database.
        /// </summary>
        public static bool DropTables()
        {
            try
            {
                // && short-circuits, so access_privileges is dropped only when dropping
                // access_roles returned true. The settings and audit tables are not dropped here.
                // Exceptions are logged and then rethrown to the caller.
                return (DBConnection.Instance.DropTable(ROLES_TABLE_NAME) && DBConnection.Instance.DropTable(PRIVILEGES_TABLE_NAME));
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
                throw ex;
            }
        }

        #endregion Initialization & Setup

        #region Access Control Settings

        /// <summary>
        /// Determines whether or not the table `access_settings` has any records.
        /// </summary>
        public static bool HasSettings()
        {
            var hasRecords = false;

            // A disconnected database reports no settings rather than throwing.
            if (DBConnection.Instance.Connected)
            {
                hasRecords = Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"SELECT EXISTS (SELECT 1 FROM access_settings LIMIT 1)"));
            }

            return hasRecords;
        }

        /// <summary>
        /// Gets all <see cref="AccessControlSettings"/> from the `access_settings` table.
        /// </summary>
        public static AccessControlSettings GetSettings()
        {
            // Starts from a fresh AccessControlSettings, so every property keeps its default
            // unless a stored row overrides it. Rows are matched to public properties by name,
            // ignoring case. Empty names, unknown names and values that fail to parse are skipped
            // silently. While disconnected, the result holds defaults only.
            var settings = new AccessControlSettings();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM access_settings"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        var properties = settings.GetType().GetProperties().ToList();

                        while (reader.Read())
                        {
                            var valName = reader.GetStringOrDefault("name", "");

                            if (!valName.IsEmpty())
                            {
                                var prop = properties.Find(p => p.Name.Equals(valName, StringComparison.OrdinalIgnoreCase));

                                if (prop is not null)
                                {
                                    var strVal = reader.GetStringOrDefault("value", "");

                                    // Conversion depends on the property type. Strings are taken
                                    // as stored. String sequences are split by
                                    // CsvStringToStringList. int, uint, long and ulong go through
                                    // TryParse. A bool accepts either a number, where greater than
                                    // 0 is true ('1' gives true, '0' gives false), or the text
                                    // 'True'/'False'. Properties of any other type keep their
                                    // defaults.
                                    if (prop.PropertyType == typeof(string))
                                    {
                                        prop.SetValue(settings, strVal);
                                    }
                                    else if (prop.PropertyType.Implements(typeof(IEnumerable<string>)))
                                    {
                                        prop.SetValue(settings, strVal.CsvStringToStringList());
                                    }
                                    else if (prop.PropertyType == typeof(int))
                                    {
                                        if (int.TryParse(strVal, out var i))
                                        {
                                            prop.SetValue(settings, i);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(uint))
                                    {
                                        if (uint.TryParse(strVal, out var ui))
                                        {
                                            prop.SetValue(settings, ui);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(long))
                                    {
                                        if (long.TryParse(strVal, out var l))
                                        {
                                            prop.SetValue(settings, l);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(ulong))
                                    {
                                        if (ulong.TryParse(strVal, out var ul))
                                        {
                                            prop.SetValue(settings, ul);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(bool))
                                    {
                                        if (strVal.IsNumeric())
                                        {
                                            if (int.TryParse(strVal, out var i))
                                            {
                                                prop.SetValue(settings, i > 0);
                                            }
                                        }
                                        else
                                        {
                                            if (bool.TryParse(strVal, out var b))
                                            {
                                                prop.SetValue(settings, b);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Inserts or updates <see cref="AccessControlSettings"/> records in the BrimelioMgr Database.
        /// </summary>
        /// <param name="settings"></param>
        public static void InsertOrUpdateSettings(AccessControlSettings settings)
        {
            // Writes one row per public property of settings. Each value is turned into text, and
            // its kind is recorded in `type` as the number of a RegistryValueKind member. Nothing
            // happens when disconnected or when settings is null.
            if (DBConnection.Instance.Connected && settings is not null)
            {
                var properties = settings.GetType().GetProperties();

                if (properties is not null && properties.Length > 0)
                {
                    foreach (var prop in properties)
                    {
                        var vType = RegistryValueKind.None;
                        string? strVal = null;

                        // Encodings: a string is stored as is, or as NULL when unset. A byte
                        // becomes two hex digits, so 10 gives '0a'. A byte sequence becomes hex
                        // pairs joined by commas.
                        if (prop.PropertyType.Equals(typeof(String)))
                        {
                            vType = RegistryValueKind.String;

                            if (prop.GetValue(settings) is object tempVal && tempVal is not null)
                            {
                                strVal = tempVal as string;
                            }
                        }
                        else if (prop.PropertyType.Equals(typeof(byte)))
                        {
                            vType = RegistryValueKind.Binary;

                            if (prop.GetValue(settings) is object tempVal)
                            {
                                strVal = ((byte)tempVal).ToString("x2");
                            }
                        }
                        else if (prop.PropertyType.Implements(typeof(IEnumerable<byte>)))
                        {
                            vType = RegistryValueKind.Binary;

                            if (prop.GetValue(settings) is object tempVal)
                            {
                                strVal = (tempVal as IEnumerable<byte>)?
                                    .Select(b => b.ToString("x2"))
                                    .StringJoin(",");
                            }
                        }
                        else if (prop.PropertyType.Equals(typeof(Boolean)) ||
                            prop.PropertyType.Equals(typeof(Int32)) ||
                            prop.PropertyType.Equals(typeof(UInt32)))
                        {
                            // bool, int and uint are stored as Int32 text, so true becomes '1'. A
                            // uint above Int32.MaxValue makes Convert.ToInt32 throw, and the
                            // exception reaches the caller. The same holds for a ulong above
                            // Int64.MaxValue in the next branch.
                            vType = RegistryValueKind.DWord;
                            strVal = Convert.ToInt32(prop.GetValue(settings)).ToString();
                        }
                        else if (prop.PropertyType.Equals(typeof(Int64)) ||
                            prop.PropertyType.Equals(typeof(UInt64)))
                        {
                            vType = RegistryValueKind.QWord;
                            strVal = Convert.ToInt64(prop.GetValue(settings)).ToString();
                        }
                        else if (prop.PropertyType.Implements(typeof(IEnumerable<String>)))
                        {
                            // String sequences are joined with ';'. Any other type falls through
                            // to ToString() in the final branch.
                            vType = RegistryValueKind.MultiString;

                            if (prop.GetValue(settings) is object tempVal)
                            {
                                strVal = (tempVal as IEnumerable<string>)?.StringJoin(";");
                            }
                        }
                        else
                        {
                            vType = RegistryValueKind.Unknown;
                            strVal = prop.GetValue(settings).ToString();
                        }

                        // On a duplicate `name`, ON DUPLICATE KEY UPDATE replaces the type and
                        // value of the existing row. IGNORE only turns other insert errors into
                        // warnings.
                        DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO access_settings (`name`, `type`, `value`)
VALUES(@name, @type, @value)
ON DUPLICATE KEY UPDATE `type` = @type, `value` = @value",
                            new MySqlParameter("@name", prop.Name),
                            new MySqlParameter("@type", (int)vType),
                            new MySqlParameter("@value", strVal));
                    }
                }
            }
        }

        #endregion Access Control Settings

        #region Check Methods (that accept SIDs)

        /// <summary>
        /// Returns true when any given SID is stored in access_roles and that row either has the
        /// fixed SID written in the query or has a `name` that matches the administrators role
        /// name. LIKE is used without wildcards, so it compares the whole name. Null entries are
        /// skipped, and the rest are inlined as quoted UID strings. Returns false without querying
        /// when disconnected or given no SIDs.
        /// </summary>
        public static bool IsMgrAdministrator(params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (
    SELECT 1
    FROM (
        SELECT *
        FROM access_roles
        WHERE `sid` = 'S-1-5-32-544'
        OR `name` LIKE 'telveNia Manager Administrators') AS ro
    WHERE ro.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
    LIMIT 1)"));
            }

            return false;
        }

        /// <summary>
        /// Returns true when at least one of the SIDs has a row in access_roles. The string and
        /// AccessRole overloads below both end up here.
        /// </summary>
        public static bool RoleExists(params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (SELECT 1 FROM access_roles
WHERE `sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + ") LIMIT 1)"));
            }

            return false;
        }

        public static bool RoleExists(params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                // A string that fails TryParse contributes whatever TryParse left in its out
                // value. Null entries are then dropped by the SID overload's filter.
                return RoleExists(sidStrings.Select(s => { TzSecurityId.TryParse(s, out var sid); return sid; }).ToArray());
            }

            return false;
        }

        public static bool RoleExists(params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles is not null && roles.Length > 0)
            {
                // Null roles are dropped; each remaining role is converted through its GetSid().
                return RoleExists(roles.Where(r => r is not null).Select(r => r.GetSid()).ToArray());
            }

            return false;
        }

        public static bool RoleExists(string domain, string name, bool groupRole = true)
        {
            if (DBConnection.Instance.Connected && !name.IsEmpty())
            {
                var sb = new StringBuilder(@"
SELECT EXISTS (
    SELECT 1 FROM access_roles
    WHERE `domain` = @domain
    AND `name` = @name");

                if (groupRole) sb.Append(@"
    AND `isGroup` = @isGroup");

                sb.Append(@"
    LIMIT 1)");

                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(sb.ToString(),
                    new MySqlParameter("@domain", domain),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@isGroup", groupRole)));
            }

            return false;
        }

        #endregion Check Methods (that accept SIDs)

        #region AccessRole (role_roles) CRUD

        /// <summary>
        /// Reads the roles row for sid's UID text and builds an AccessRole from the first row. The
        /// stored sid must still parse, but the returned role carries the argument's UID. Returns
        /// null when disconnected, when sid is null, or when no row with a parsable sid exists.
        /// </summary>
        public static AccessRole? GetRole(TzSecurityId sid)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT * FROM access_roles WHERE `sid` = @sid",
                    new MySqlParameter("@sid", sid.UID)))
                {
                    if (reader is not null && reader.HasRows && reader.Read() &&
                        TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        return new AccessRole(
                            sid.UID,
                            reader.GetStringOrDefault("domain")!,
                            reader.GetStringOrDefault("name")!,
                            reader.GetStringOrDefault("description"),
                            reader.GetBooleanOrDefault("isGroup"));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Text that cannot be parsed gives null rather than an exception.
        /// </summary>
        public static AccessRole? GetRole(string sidString)
        {
            if (DBConnection.Instance.Connected &&
                TzSecurityId.TryParse(sidString, out var sid))
            {
                return GetRole(sid);
            }

            return null;
        }

        /// <summary>
        /// Gets an <see cref="AccessRole"/> instance by its name.
        /// </summary>
        public static AccessRole? GetRoleByName(string name)
        {
            // `name` is not a key. Roles with the same name in different domains all match, and
            // the first row the reader returns is used. Its stored sid becomes the role's SID.
            if (DBConnection.Instance.Connected && !name.IsEmpty())
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    @"SELECT * FROM access_roles WHERE `name` = @name",
                    new MySqlParameter("@name", name)))
                {
                    if (reader is not null && reader.HasRows && reader.Read() &&
                        TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        return new AccessRole(
                        roSid.UID,
                            reader.GetStringOrDefault("domain")!,
                            reader.GetStringOrDefault("name")!,
                            reader.GetStringOrDefault("description"),
                            reader.GetBooleanOrDefault("isGroup"));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Every roles row whose stored sid parses becomes one AccessRole. Rows that don't parse
        /// are skipped without logging. Returns an empty list, not null, when disconnected.
        /// </summary>
        public static List<AccessRole> GetAllRoles()
        {
            var roles = new List<AccessRole>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM access_roles"))
                {
                    while (reader is not null && reader.HasRows && reader.Read())
                    {
                        if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                        {
                            roles.Add(new AccessRole(
                                roSid.UID,
                                reader.GetStringOrDefault("domain")!,
                                reader.GetStringOrDefault("name")!,
                                reader.GetStringOrDefault("description"),
                                reader.GetBooleanOrDefault("isGroup")));
                        }
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// Same walk as GetAllRoles but yields only the parsed SIDs. `sid` is the primary key, so
        /// each SID appears once.
        /// </summary>
        public static List<TzSecurityId> GetAllRoleSids()
        {
            var sids = new List<TzSecurityId>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT DISTINCT `sid` FROM access_roles"))
                {
                    while (reader is not null && reader.HasRows && reader.Read())
                    {
                        if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                        {
                            sids.Add(roSid);
                        }
                    }
                }
            }

            return sids;
        }

        /// <summary>
        /// Finds which of the caller's SIDs are group roles holding a privilege row somewhere on
        /// groupId's parent chain. Null means denied: a single such row with GeneralAuthorization
        /// off is enough, even when another level grants it. A NULL flag makes NOT yield NULL, so
        /// it does not count as a denial. An empty list means no group row applies.
        /// </summary>
        public static List<TzSecurityId>? GetAuthorizedRoleGroupSids(int groupId, params TzSecurityId[] sids)
        {
            var groupSidList = new List<TzSecurityId>();

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var genAuthDenied = Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (
    SELECT 1
    FROM access_privileges AS pr
    JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
    JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
    WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
    AND ro.`isGroup` = 1
    AND NOT pr.`" + Privilege.GeneralAuthorization.GetName() + @"`
    LIMIT 1)"));

                if (genAuthDenied)
                {
                    // Return null to indicate lack of general authorization...
                    return null;
                }

                // Get all role SIDs for further authorization work...
                foreach (var s in sids.Where(s => s is not null))
                {
                    // For each SID, the group row at the lowest _lvl, the level nearest groupId,
                    // is fetched. The query filters on that same sid, so the result is the SID
                    // itself whenever it has any group row on the chain.
                    if (TzSecurityId.TryParse(DBConnection.Instance.ExecuteScalar(@"
SELECT pr.`sid`
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid
AND ro.`isGroup`
ORDER BY _lvl ASC
LIMIT 1",
                        new MySqlParameter("@sid", s.UID)) as string, out var roGroupSid))
                    {
                        groupSidList.Add(roGroupSid!);
                    }
                }

                // When no group rows were found, a caller holding the local administrators group
                // SID from AccessControlTool still gets a one-element list with that SID.
                if (groupSidList.IsNullOrEmpty() && sids.Contains(AccessControlTool.LocalAdminGroupSid))
                {
                    // Return with at least local admin authorization...
                    return new List<TzSecurityId>(new TzSecurityId[] { AccessControlTool.LocalAdminGroupSid });
                }
            }

            return groupSidList;
        }

        #region Role Principals

        /// <summary>
        /// Gets the <see cref="System.DirectoryServices.AccountManagement.Principal"/>
        /// using the role's SID (i.e. the sidString).
        /// </summary>
        public static Principal? GetRolePrincipal(TzSecurityId sid)
        {
            // Resolves the stored role to a directory Principal through LocalAccountHelper, using
            // the stored sid, domain and isGroup values. Returns null when disconnected, when sid
            // is null, or when no row with a parsable sid exists.
            if (DBConnection.Instance.Connected && sid is not null)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT * FROM access_roles WHERE `sid` = @sid",
                    new MySqlParameter("@sid", sid.UID)))
                {
                    if (reader is not null && reader.HasRows && reader.Read() &&
                        TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        return LocalAccountHelper.GetPrincipal(
                            roSid,
                            reader.GetStringOrDefault("domain", ""),
                            reader.GetBooleanOrDefault("isGroup", false));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="System.DirectoryServices.AccountManagement.Principal"/>
        /// using the role's SID string (i.e. the sidString).
        /// </summary>
        public static Principal? GetRolePrincipal(string sidString)
        {
            if (DBConnection.Instance.Connected && TzSecurityId.TryParse(sidString, out var sid))
            {
                return GetRolePrincipal(sid);
            }

            return null;
        }

        /// <summary>
        /// Makes one LocalAccountHelper.GetPrincipal call per roles row with a parsable sid, in
        /// reader order. Returns an empty list when disconnected.
        /// </summary>
        public static List<Principal> GetAllRolePrincipals()
        {
            var principals = new List<Principal>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM access_roles"))
                {
                    while (reader is not null && reader.HasRows && reader.Read())
                    {
                        if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                        {
                            principals.Add(LocalAccountHelper.GetPrincipal(
                                roSid,
                                reader.GetStringOrDefault("domain", ""),
                                reader.GetBooleanOrDefault("isGroup", false)));
                        }
                    }
                }
            }

            return principals;
        }

        #endregion Role Principals

        #region AccessRole CRUD (InsertOrUpdate & Delete)

        /// <summary>
        /// Inserts or updates roles in the database.
        /// </summary>
        public static void InsertOrUpdateRole(params Principal[] rolePrincipals)
        {
            if (DBConnection.Instance.Connected && rolePrincipals is not null && rolePrincipals.Length > 0)
            {
                // Prefers the WCF caller (WcfCallerCheck's user in WcfSecurityMode None, else its Windows
                // identity) and falls back to the service process identity. This name is what the
                // audit triggers record.
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                foreach (var p in rolePrincipals.Where(p => p is not null && p.Sid is not null))
                {
                    // `domain` comes from the principal's context name, and `isGroup` is true only
                    // for a GroupPrincipal.
                    DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_roles (`sid`, `domain`, `name`, `description`, `isGroup`)
VALUES(@sid, @domain, @name, @description, @isGroup)
ON DUPLICATE KEY UPDATE `domain` = @domain, `name` = @name, `description` = @description, `isGroup` = @isGroup",
                        new MySqlParameter("@sid", p.Sid!.Value),
                        new MySqlParameter("@domain", p.Context.Name),
                        new MySqlParameter("@name", p.Name),
                        new MySqlParameter("@description", p.Description),
                        new MySqlParameter("@isGroup", p is GroupPrincipal));
                }
            }
        }

        /// <summary>
        /// Inserts or updates roles in the database.
        /// </summary>
        public static void InsertOrUpdateRole(params AccessRole[] roles)
        {
            // Same upsert for AccessRole values. A null role, or a SidString that doesn't parse,
            // is skipped. The parsed UID, not the raw string, is stored as `sid`. The acting name
            // is chosen the same way as for Principals.
            if (DBConnection.Instance.Connected && roles is not null && roles.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                foreach (var r in roles)
                {
                    if (r is not null && TzSecurityId.TryParse(r.SidString, out var roSid))
                    {
                        DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_roles (`sid`, `domain`, `name`, `description`, `isGroup`)
VALUES(@sid, @domain, @name, @description, @isGroup)
ON DUPLICATE KEY UPDATE `domain` = @domain, `name` = @name, `description` = @description, `isGroup` = @isGroup",
                            new MySqlParameter("@sid", roSid!.UID),
                            new MySqlParameter("@domain", r.Domain),
                            new MySqlParameter("@name", r.Name),
                            new MySqlParameter("@description", r.Description),
                            new MySqlParameter("@isGroup", r.IsGroup));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the specified role(s) by one or more SIDs.
        /// </summary>
        public static void DeleteRole(params TzSecurityId[] sids)
        {
            // Deleting a role goes through DeletePrivilegeSets: all of the role's privilege rows
            // in every group are removed, and then its roles row is removed because no privilege
            // row refers to it any more.
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                DeletePrivilegeSets(sids);
            }
        }

        /// <summary>
        /// Deletes the specified role(s) by one or more SIDs.
        /// </summary>
        public static void DeleteRole(params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                // Strings are parsed the same way as in RoleExists; failed parses end as nulls
                // that the SID path drops.
                DeletePrivilegeSets(sidStrings.Select(s => { TzSecurityId.TryParse(s, out var sid); return sid; }).ToArray());
            }
        }

        /// <summary>
        /// Deletes the specified role(s) (by their instances).
        /// </summary>
        public static void DeleteRole(params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles is not null && roles.Length > 0)
            {
                DeletePrivilegeSets(roles.Select(r => { TzSecurityId.TryParse(r.SidString, out var sid); return sid; }).ToArray());
            }
        }

        /// <summary>
        /// Deletes the specified role(s) by their names (<i>non-domain-specific</i> names, aka <i>name</i> field).
        /// </summary>
        public static void DeleteRoleByName(params string[] roleNames)
        {
            // Removes roles by `name` only, so same-named roles in different domains all go,
            // together with their privilege rows. The LEFT JOIN lets a role without privileges be
            // deleted too. Empty names are dropped, and the others are inlined as quoted literals
            // with backslashes and quotes doubled.
            if (DBConnection.Instance.Connected && roleNames is not null && roleNames.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE ro, pr FROM access_roles AS ro
LEFT JOIN access_privileges AS pr ON ro.`sid` = pr.`sid`
WHERE ro.`name` IN (" + roleNames.Where(s => !s.IsEmpty()).Select(s => $"'{s.Replace("\\", "\\\\").Replace("'", "''")}'").StringJoin(",") + ")");
            }
        }

        #region Utility Methods for CRUD

        /// <summary>
        /// Deletes a role with the given SID(s) if it has no privileges.
        /// </summary>
        public static void DeleteRoleIfNoPrivileges(params TzSecurityId[] sids)
        {
            // Deletes only the listed roles that have no row left in access_privileges for any
            // group; a role that still has a row stays. The roles delete trigger logs each removal
            // under the caller set just before.
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_roles
WHERE `sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
AND `sid` NOT IN (SELECT `sid` FROM access_privileges)");
            }
        }

        /// <summary>
        /// Deletes a role with the given SID(s) if it has no privileges.
        /// </summary>
        public static void DeleteRoleIfNoPrivileges(params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                DeleteRoleIfNoPrivileges(sidStrings.Select(s => { TzSecurityId.TryParse(s, out var sid); return sid; }).ToArray());
            }
        }

        /// <summary>
        /// Top-level variant. It returns only group roles that have a groupId 0 privilege row whose
        /// GeneralAuthorization is exactly 1. The local administrators fallback applies only when
        /// the query returns no rows at all. Unlike the group-aware overload, this one never
        /// returns null.
        /// </summary>
        public static List<TzSecurityId>? GetAuthorizedRoleGroupSids(params TzSecurityId[] sids)
        {
            var groupSidList = new List<TzSecurityId>();

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT pr.`sid`
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
WHERE pr.`groupId` = 0
AND pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
AND ro.`isGroup` = 1
AND pr.`" + Privilege.GeneralAuthorization.GetName() + @"` = 1"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                            {
                                groupSidList.Add(roSid);
                            }
                        }
                    }
                    else if (sids.Contains(AccessControlTool.LocalAdminGroupSid))
                    {
                        // Return with just local admin authorization...
                        return new List<TzSecurityId>(new TzSecurityId[] { AccessControlTool.LocalAdminGroupSid });
                    }
                }
            }

            return groupSidList;
        }

        #endregion Utility Methods for CRUD

        #endregion

        #endregion AccessRole Instance & Sql CRUD

        #region AccessControl CRUD

        /// <summary>
        /// Turns the reader's current row into a PrivilegeList; the caller must already have called
        /// Read(). Returns null for an empty role name, an unparsable sid, a reader without rows, a
        /// logged exception, or a row whose GeneralAuthorization is off. So a denied row never
        /// reaches the caller. With closeReaderWhenDone set, the reader is closed on every path.
        /// </summary>
        public static PrivilegeList? ReadPrivilegeList(MySqlDataReader reader, bool closeReaderWhenDone = false)
        {
            PrivilegeList? privMask = null;

            try
            {
                if (reader is not null && reader.HasRows)
                {
                    var roleName = reader.GetStringOrDefault("name", "");

                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Info, $"Invalid role name read from database.");
                        return null;
                    }

                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        Log.LogDebug(Level.Info, $"Unable to parse SID from database for \"{roleName}\".");
                        return null;
                    }

                    privMask = new PrivilegeList(roSid.UID, reader.GetIntOrDefault("groupId", 0), false);

                    foreach (var prv in EnumHelper.GetValues<Privilege>())
                    {
                        var hasPrv = reader.GetBooleanOrDefault(prv.GetName(), false);

                        // Flags are read in enum order, and GeneralAuthorization is tested as soon
                        // as it is reached. When it reads as false, the partly filled list is
                        // dropped and null is returned.
                        if (prv == Privilege.GeneralAuthorization && !hasPrv)
                        {
                            Log.LogDebug(Level.Info, $"{roleName} {{{privMask.SidString}}} access denied for group {privMask.GroupId}");
                            return null;
                        }

                        privMask[prv] = hasPrv;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader?.Close();
                }
            }

            return privMask;
        }

        /// <summary>
        /// Overwrites privMask with the current row's sid, groupId and every flag, creating the
        /// list when it is null. Returns true for a granted row and false for an invalid or denied
        /// one.
        /// </summary>
        public static bool ReadPrivilegeMaskList(MySqlDataReader reader, ref PrivilegeList privMask, bool closeReaderWhenDone = false)
        {
            try
            {
                if (reader is not null && reader.HasRows)
                {
                    var roleName = reader.GetStringOrDefault("name", "");

                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Info, $"Invalid role name read from database.");
                        return false;
                    }

                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        Log.LogDebug(Level.Info, $"Unable to parse SID from database for \"{roleName}\".");
                        return false;
                    }

                    if (privMask is null)
                    {
                        privMask = new PrivilegeList(false);
                    }

                    privMask.SidString = roSid.UID;
                    privMask.GroupId = reader.GetIntOrDefault("groupId", 0);

                    foreach (var prv in EnumHelper.GetValues<Privilege>())
                    {
                        var hasPrv = reader.GetBooleanOrDefault(prv.GetName(), false);

                        // The flag is written before the denial test. On a denied row, the flags
                        // up to and including GeneralAuthorization already hold this row's values,
                        // and the later flags still hold the previous row's values.
                        privMask[prv] = hasPrv;

                        if (prv == Privilege.GeneralAuthorization && !hasPrv)
                        {
                            Log.LogDebug(Level.Info, $"{roleName} {{{privMask.SidString}}} access denied for group {privMask.GroupId}");
                            return false;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader?.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// With groupId above 0 and fullHierarchy set, any level of groupId's parent chain may
        /// supply the row, and the first row the reader returns is used since the query has no
        /// ORDER BY. Otherwise only the exact (sid, groupId) row counts. The row goes through
        /// ReadPrivilegeList, so a denied row comes back as null just like a missing one.
        /// </summary>
        public static PrivilegeList? GetPrivilegeList(TzSecurityId sid, int groupId = 0, bool fullHierarchy = false)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                var sql = new StringBuilder(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`");

                if (groupId > 0 && fullHierarchy)
                {
                    sql.Append(@"
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid");
                }
                else
                {
                    sql.Append(@"
WHERE pr.`sid` = @sid
AND `groupId` = @groupId");
                }

                using (var reader = DBConnection.Instance.ExecuteReader(sql.ToString(),
                    new MySqlParameter("@sid", sid.UID),
                    new MySqlParameter("@groupId", groupId)))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        if (reader.Read())
                        {
                            return ReadPrivilegeList(reader);
                        }
                    }
                }
            }

            return null;
        }

        public static PrivilegeList? GetPrivilegeList(string sidString, int groupId = 0, bool fullHierarchy = false)
        {
            if (DBConnection.Instance.Connected && !sidString.IsEmpty())
            {
                return GetPrivilegeList(new TzSecurityId(sidString), groupId, fullHierarchy);
            }

            return null;
        }

        /// <summary>
        /// Gets the combined privilege list of the given roles, evaluated through the group hierarchy.
        /// </summary>
        /// <param name="groupId">
        /// The group ID to evaluate from. Lower numbers are higher in the hierarchy & priority.
        /// </param>
        /// <param name="roles">Roles to retrieve the privilege list for.</param>
        /// <returns>
        /// The combined privilege list, or null if none was found.
        /// </returns>
        public static PrivilegeList? GetPrivilegeMaskList(int groupId, params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles is not null && roles.Length > 0)
            {
                return GetPrivilegeMaskList(groupId, roles.Select(r => r.GetSid()).ToArray());
            }

            return null;
        }

        /// <summary>
        /// Reads every row for the SIDs along groupId's parent chain, farthest ancestor first, and
        /// each row overwrites the list, so the last row read wins. Example: with a row at the
        /// parent (_lvl 2) and one at the group itself (_lvl 1), the group's values are returned.
        /// Reading stops at the first invalid or denied row, which leaves GeneralAuthorization
        /// false in the result.
        /// </summary>
        public static PrivilegeList? GetPrivilegeMaskList(int groupId, params TzSecurityId[] sids)
        {
            PrivilegeList? privMask = null;

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var settings = GetSettings();

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
ORDER BY hi._lvl DESC"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (!ReadPrivilegeMaskList(reader, ref privMask))
                            {
                                break;
                            }
                        }
                    }
                }

                // When no row was read, the groupId 0 rows of the same SIDs are read the same way
                // as a fallback.
                if (privMask.IsNullOrEmpty())
                {
                    using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
WHERE pr.`groupId` = 0
AND pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")"))
                    {
                        if (reader is not null && reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!ReadPrivilegeMaskList(reader, ref privMask))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return privMask;
        }

        /// <summary>
        /// Same two-step lookup, keyed on the role `name`. Names are inlined after doubling
        /// backslashes and quotes, and empty names are left out.
        /// </summary>
        public static PrivilegeList? GetPrivilegeMaskList(int groupId, params string[] roleNames)
        {
            PrivilegeList? privMask = null;

            if (DBConnection.Instance.Connected && roleNames is not null && roleNames.Length > 0)
            {
                var settings = GetSettings();

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly) + @") AS hi ON pr.`groupId` = hi._id
WHERE ro.`name` IN (" + roleNames.Where(n => !n.IsEmpty()).Select(n => $"'{n.Replace("\\", "\\\\").Replace("'", "''")}'").StringJoin(",") + @")
ORDER BY hi._lvl DESC"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (!ReadPrivilegeMaskList(reader, ref privMask))
                            {
                                break;
                            }
                        }
                    }
                }

                if (privMask.IsNullOrEmpty())
                {
                    using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
WHERE pr.`groupId` = 0
AND ro.`name` IN (" + roleNames.Where(n => !n.IsEmpty()).Select(n => $"'{n.Replace("\\", "\\\\").Replace("'", "''")}'").StringJoin(",") + ")"))
                    {
                        if (reader is not null && reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!ReadPrivilegeMaskList(reader, ref privMask))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return privMask;
        }

        /// <summary>
        /// Produces one PrivilegeList per privilege row and leaves out the rows ReadPrivilegeList
        /// rejects, including those with GeneralAuthorization off. Returns null only when
        /// disconnected.
        /// </summary>
        public static List<PrivilegeList>? GetAllPrivilegeLists()
        {
            var privList = new List<PrivilegeList>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`name`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var item = ReadPrivilegeList(reader);
                            if (item is not null)
                            {
                                privList.Add(item);
                            }
                        }
                    }
                }

                return privList;
            }

            return null;
        }

        /// <summary>
        /// Builds a PrivilegeSet from the current row, with its Principal resolved by
        /// LocalAccountHelper, so the query must also select domain and isGroup. Unlike
        /// ReadPrivilegeList, every flag is copied as read, with no GeneralAuthorization check.
        /// Null comes back only for an empty name, an unparsable sid, no rows, or a logged
        /// exception.
        /// </summary>
        public static PrivilegeSet? ReadPrivilegeSet(MySqlDataReader reader, bool closeReaderWhenDone = false)
        {
            PrivilegeSet? privSet = null;

            try
            {
                if (reader is not null && reader.HasRows)
                {
                    var roleName = reader.GetStringOrDefault("name", "");

                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Info, $"Invalid role name read from database.");
                        return null;
                    }

                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        Log.LogDebug(Level.Info, $"Unable to parse SID from database for \"{roleName}\".");
                        return null;
                    }

                    privSet = new PrivilegeSet(
                        LocalAccountHelper.GetPrincipal(
                            roSid,
                            reader.GetStringOrDefault("domain", ""),
                            reader.GetBooleanOrDefault("isGroup", false)),
                        reader.GetIntOrDefault("groupId", 0),
                        null,
                        false);

                    foreach (var prv in EnumHelper.GetValues<Privilege>())
                    {
                        privSet[prv] = reader.GetBooleanOrDefault(prv.GetName(), false);
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader?.Close();
                }
            }

            return privSet;
        }

        /// <summary>
        /// Merges the current row into privMask, creating the set when it is null. Principal and
        /// group are overwritten on every row, so they end as the last row's values. A valid row
        /// always returns true, so a denial does not stop a caller's loop; only an invalid row
        /// does.
        /// </summary>
        public static bool ReadPrivilegeMask(MySqlDataReader reader, ref PrivilegeSet? privMask, bool closeReaderWhenDone = false)
        {
            try
            {
                if (reader is not null && reader.HasRows)
                {
                    var roleName = reader.GetStringOrDefault("name", "");

                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Info, $"Invalid role name read from database.");
                        return false;
                    }

                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var roSid))
                    {
                        Log.LogDebug(Level.Info, $"Unable to parse SID from database for \"{roleName}\".");
                        return false;
                    }

                    if (privMask is null)
                    {
                        privMask = new PrivilegeSet(false);
                    }

                    privMask.RolePrincipal = LocalAccountHelper.GetPrincipal(
                        roSid,
                        reader.GetStringOrDefault("domain", ""),
                        reader.GetBooleanOrDefault("isGroup", false));

                    privMask.GroupId = reader.GetIntOrDefault("groupId", 0);

                    foreach (var prv in EnumHelper.GetValues<Privilege>())
                    {
                        // For a privilege already present as a key, GeneralAuthorization is ANDed
                        // and every other privilege ORed. Example: a grant followed by a denial
                        // gives GeneralAuthorization false, while another flag set at any level
                        // stays true. A privilege not yet present takes the row's value as is.
                        if (privMask.ContainsKey(prv))
                        {
                            if (prv == Privilege.GeneralAuthorization)
                            {
                                // General authorization must be granted at every level...
                                privMask[prv] &= reader.GetBooleanOrDefault(prv.GetName(), false);
                            }
                            else
                            {
                                // Other privileges accumulate across levels...
                                privMask[prv] |= reader.GetBooleanOrDefault(prv.GetName(), false);
                            }
                        }
                        else
                        {
                            privMask[prv] = reader.GetBooleanOrDefault(prv.GetName(), false);
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader?.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the top-level row, groupId 0, and doesn't join access_roles. `&amp;&amp;` is
        /// MySQL's synonym for AND.
        /// </summary>
        public static bool PrivilegeSetExists(TzSecurityId sid)
        {
            return DBConnection.Instance.Connected && sid is not null &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM access_privileges WHERE `sid` = @sid && `groupId` = 0 LIMIT 1)",
                    new MySqlParameter("@sid", sid.UID)));
        }

        public static bool PrivilegeSetExists(string sidString)
        {
            return DBConnection.Instance.Connected &&
                TzSecurityId.TryParse(sidString, out var sid) &&
                PrivilegeSetExists(sid);
        }

        /// <summary>
        /// Returns true when any of the SIDs has a privilege row at any level of groupId's parent
        /// chain. The query joins access_roles, so a privilege row whose sid has no roles row
        /// doesn't count.
        /// </summary>
        public static bool PrivilegeSetExists(int groupId, params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (
    SELECT 1
    FROM access_privileges AS pr
    JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
    JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
    WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
    LIMIT 1)"));
            }

            return false;
        }

        public static bool PrivilegeSetExists(int groupId, params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                return PrivilegeSetExists(groupId, sidStrings.Select(s => { TzSecurityId.TryParse(s, out var sid); return sid; }).ToArray());
            }

            return false;
        }

        public static bool PrivilegeSetExists(int groupId, params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles is not null && roles.Length > 0)
            {
                // Roles that are null or have an empty SidString are dropped before conversion.
                return PrivilegeSetExists(groupId, roles.Where(r => r is not null && !r.SidString.IsEmpty()).Select(r => r.GetSid()).ToArray());
            }

            return false;
        }

        /// <summary>
        /// Merges every row for sid along groupId's parent chain, farthest ancestor first, through
        /// ReadPrivilegeMask. Returns null when no row applies. With the default groupId 0, the
        /// chain starts at the top level.
        /// </summary>
        public static PrivilegeSet? GetPrivilegeSet(TzSecurityId sid, int groupId = 0)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                PrivilegeSet? privSet = null;

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`domain`, ro.`name`, ro.`isGroup`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid
ORDER BY _lvl DESC",
                    new MySqlParameter("@sid", sid.UID)))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            ReadPrivilegeMask(reader, ref privSet);
                        }

                        return privSet;
                    }
                }
            }

            return null;
        }

        public static PrivilegeSet? GetPrivilegeSet(string sidString, int groupId = 0)
        {
            if (DBConnection.Instance.Connected &&
                TzSecurityId.TryParse(sidString, out var sid))
            {
                return GetPrivilegeSet(sid, groupId);
            }

            return null;
        }

        /// <summary>
        /// Same merge across all given SIDs and all levels at once, following the AND/OR rule of
        /// ReadPrivilegeMask. The loop stops only on an invalid row. Returns null when
        /// disconnected, given no SIDs, or when no row matches.
        /// </summary>
        public static PrivilegeSet? GetPrivilegeMask(int groupId, params TzSecurityId[] sids)
        {
            PrivilegeSet? privMask = null;

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var settings = GetSettings();

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`domain`, ro.`name`, ro.`isGroup`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
ORDER BY hi._lvl DESC"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (!ReadPrivilegeMask(reader, ref privMask))
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return privMask;
        }

        /// <summary>
        /// Lookup by role name. The return value of ReadPrivilegeMask is ignored here, so invalid
        /// rows are skipped and reading continues.
        /// </summary>
        public static PrivilegeSet? GetPrivilegeMask(int groupId, params string[] roleNames)
        {
            PrivilegeSet? privMask = null;

            if (DBConnection.Instance.Connected && roleNames is not null && roleNames.Length > 0)
            {
                var settings = GetSettings();

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`domain`, ro.`name`, ro.`isGroup`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly) + @") AS hi ON pr.`groupId` = hi._id
WHERE ro.`name` IN (" + roleNames.Where(n => !n.IsEmpty()).Select(n => $"'{n.Replace("\\", "\\\\").Replace("'", "''")}'").StringJoin(",") + @")
ORDER BY hi._lvl DESC"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            ReadPrivilegeMask(reader, ref privMask);
                        }
                    }
                }
            }

            return privMask;
        }

        /// <summary>
        /// Produces one unmerged PrivilegeSet per privilege row, including rows with
        /// GeneralAuthorization off. Returns an empty list, not null, when disconnected.
        /// </summary>
        public static List<PrivilegeSet>? GetAllPrivilegeSets()
        {
            var privSets = new List<PrivilegeSet>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT ro.`domain`, ro.`name`, ro.`isGroup`, pr.*
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var item = ReadPrivilegeSet(reader);
                            if (item is not null)
                            {
                                privSets.Add(item);
                            }
                        }
                    }
                }
            }

            return privSets;
        }

        #region InsertOrUpdate & Delete

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID.
        /// </summary>
        public static void DeletePrivilegeSets(params TzSecurityId[] sids)
        {
            // Removes every privilege row of the SIDs in all groups. DeleteRoleIfNoPrivileges then
            // drops their roles rows, which now have nothing left. @logged_user is set in the same
            // command so the delete trigger records the caller.
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges
WHERE `sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")");

                DeleteRoleIfNoPrivileges(sids);
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID string(s).
        /// </summary>
        public static void DeletePrivilegeSets(params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                DeletePrivilegeSets(sidStrings.Select(s =>
                {
                    TzSecurityId.TryParse(s, out var sid);
                    return sid;
                }).ToArray());
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID and group ID.
        /// </summary>
        public static void DeletePrivilegeSets(int groupId, params TzSecurityId[] sids)
        {
            // With SIDs, removes only their rows in groupId and then drops any of those roles left
            // without a privilege row. With null or no SIDs, removes every row in groupId and
            // leaves the roles table alone.
            if (DBConnection.Instance.Connected)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                var groupParam = new MySqlParameter("@groupId", groupId);

                if (sids is not null && sids.Length > 0)
                {
                    DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges
WHERE `groupId` = @groupId
AND `sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + ")",
                        groupParam);

                    DeleteRoleIfNoPrivileges(sids);
                }
                else
                {
                    DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges WHERE `groupId` = @groupId",
                        groupParam);
                }
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID string(s) and group ID.
        /// </summary>
        public static void DeletePrivilegeSets(int groupId, params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected)
            {
                DeletePrivilegeSets(groupId, sidStrings.Select(s =>
                {
                    TzSecurityId.TryParse(s, out var sid);
                    return sid;
                }).ToArray());
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified security identifiers.
        /// </summary>
        public static void DeletePrivilegeSets(params PrivilegeSet[] privSets)
        {
            // Builds one WHERE clause of OR-ed (groupId, sid) pairs with numbered parameters,
            // counting only sets that have a Sid. For two such sets the clause reads (`groupId` =
            // @groupId0 AND `sid` = @sid0) OR (`groupId` = @groupId1 AND `sid` = @sid1). A skipped
            // null set leaves no gap in the numbering. Afterwards, roles without remaining rows
            // are removed.
            if (DBConnection.Instance.Connected && privSets is not null && privSets.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                var parameters = new List<MySqlParameter>();
                var sb = new StringBuilder();
                var sids = new List<TzSecurityId>();
                var paramIndex = 0;

                for (var i = 0; i < privSets.Length; i++)
                {
                    if (privSets[i] is not null && privSets[i].Sid is not null)
                    {
                        if (paramIndex > 0)
                        {
                            sb.Append(" OR ");
                        }

                        var groupParam = new MySqlParameter("@groupId" + paramIndex.ToString(), privSets[i].GroupId);
                        parameters.Add(groupParam);

                        // The post-increment takes effect after this name is built, so @groupIdN
                        // and @sidN share the same N.
                        var sidParam = new MySqlParameter("@sid" + paramIndex++.ToString(), privSets[i].Sid!.UID);
                        parameters.Add(sidParam);
                        sids.Add(privSets[i].Sid!);

                        sb.Append($"(`groupId` = {groupParam.ParameterName} AND `sid` = {sidParam.ParameterName})");
                    }
                }

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges WHERE {sb.ToString()}", parameters.ToArray());

                DeleteRoleIfNoPrivileges(sids.ToArray());
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified security identifiers.
        /// </summary>
        public static void DeletePrivilegeSets(params PrivilegeList[] privSets)
        {
            // Same pairwise delete for PrivilegeList values, taking only entries whose SidString
            // parses. The collected UIDs go to the string overload of DeleteRoleIfNoPrivileges.
            if (DBConnection.Instance.Connected && privSets is not null && privSets.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                var parameters = new List<MySqlParameter>();
                var sb = new StringBuilder();
                var sids = new List<string>();
                var paramIndex = 0;

                for (var i = 0; i < privSets.Length; i++)
                {
                    if (privSets[i] is not null && TzSecurityId.TryParse(privSets[i].SidString, out var sid))
                    {
                        if (paramIndex > 0)
                        {
                            sb.Append(" OR ");
                        }

                        var groupParam = new MySqlParameter("@groupId" + paramIndex.ToString(), privSets[i].GroupId);
                        parameters.Add(groupParam);

                        var sidParam = new MySqlParameter("@sid" + paramIndex++.ToString(), sid!.UID);
                        parameters.Add(sidParam);
                        sids.Add(sid.UID);

                        sb.Append($"(`groupId` = {groupParam.ParameterName} AND `sid` = {sidParam.ParameterName})");
                    }
                }

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges WHERE {sb.ToString()}", parameters.ToArray());

                DeleteRoleIfNoPrivileges(sids.ToArray());
            }
        }

        /// <summary>
        /// Tests to see if the specified role has access to the server by Privilege{GeneralAuthorization}.
        /// </summary>
        /// <param name="groupId">
        /// The group ID to evaluate from. Lower numbers are higher in the hierarchy & priority.
        /// </param>
        /// <param name="sids">Roles to test for general authorization against.</param>
        public static bool HasAccess(int groupId, params TzSecurityId[] sids)
        {
            var hasAccess = false;

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var settings = GetSettings();
                var isMgrAdmin = IsMgrAdministrator(sids);

                // Every level of groupId's chain is LEFT JOINed to its privilege rows, which keeps
                // levels with no row (NULL sid) as well as rows of the given SIDs. Levels run
                // farthest-first when ExplicitAccessOnly is set and nearest-first otherwise. Each
                // non-null row must grant GeneralAuthorization, and the first one that doesn't
                // returns false at once. hasAccess ends true only if at least one row granted and
                // none denied.
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT hi._id AS `groupId`, pr.`sid`, ro.`name`, pr.`{Privilege.GeneralAuthorization.GetName()}`
FROM ({GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly && !isMgrAdmin)}) AS hi
LEFT JOIN {PRIVILEGES_TABLE_NAME} AS pr ON hi._id = pr.groupId
LEFT JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
WHERE ro.`sid` IS NULL OR ro.`sid` IN ({sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",")})
ORDER BY _lvl {(settings.ExplicitAccessOnly ? "DESC" : "ASC")}"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // A kept level with no privilege row arrives here with a NULL
                            // `sid` and is skipped.
                            if (!reader.IsDBNull(1))
                            {
                                // An unparsable sid or an empty role name ends the loop with
                                // hasAccess false but does not return, so the top-level fallback
                                // below can still apply.
                                if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var outSid))
                                {
                                    Log.LogDebug(Level.Info, $"Unable to parse SID from database.");
                                    hasAccess = false;
                                    break;
                                }

                                if (reader.GetStringOrDefault("name", "").IsEmpty())
                                {
                                    Log.LogDebug(Level.Info, $"Invalid role name read from database.");
                                    hasAccess = false;
                                    break;
                                }

                                hasAccess = reader.GetBooleanOrDefault(Privilege.GeneralAuthorization.GetName(), false);

                                // "AND" privilege, so as soon as our sid has no privilege,
                                // we short-circuit the return here...
                                if (!hasAccess)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // In case we couldn't find any privilege "mask" for the top-level group,
                // indicate that this group is "open" for every Role & Group that already exists...
                if (groupId == 0 && !hasAccess && !settings.ExplicitAccessOnly)
                {
                    // A denial found above has already returned false. So this only follows when
                    // no row granted, or when the loop broke on bad data.
                    return RoleExists(sids);
                }
            }

            return hasAccess;
        }

        #endregion InsertOrUpdate & Delete

        #endregion AccessControl Instance & Sql CRUD

        #region PrivilegeGroup CRUD

        /// <summary>
        /// Builds a PrivilegeGroup from the first matching row and pairs its flags with an
        /// AccessRole made from the joined role columns. With groupId above 0 and getParentIfNone
        /// set, a row from any level of the parent chain may be the one used, since the query has
        /// no ORDER BY. Otherwise only the exact (sid, groupId) row counts. No GeneralAuthorization
        /// check is made.
        /// </summary>
        public static PrivilegeGroup? GetPrivilegeGroup(TzSecurityId sid, int groupId = 0, bool getParentIfNone = false)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                var sql = new StringBuilder(@"
SELECT pr.*, ro.`domain`, ro.`name`, ro.`description`, ro.`isGroup`
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`");

                if (groupId > 0 && getParentIfNone)
                {
                    sql.Append(@"
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid");
                }
                else
                {
                    sql.Append(@"
WHERE pr.`sid` = @sid
AND pr.`groupId` = @groupId");
                }

                using (var reader = DBConnection.Instance.ExecuteReader(sql.ToString(),
                    new MySqlParameter("@sid", sid.UID),
                    new MySqlParameter("@groupId", groupId)))
                {
                    if (reader is not null && reader.HasRows && reader.Read() &&
                        TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var outSid))
                    {
                        var privGroup = new PrivilegeGroup(false)
                        {
                            GroupId = reader.GetIntOrDefault("groupId", 0)
                        };

                        // Each enum name is parsed back to its Privilege value and read from the
                        // column of the same name.
                        foreach (var prv in EnumHelper.GetNames<Privilege>())
                        {
                            if (EnumHelper.TryParse<Privilege>(prv, out var p))
                            {
                                privGroup[p] = reader.GetBooleanOrDefault(prv!, false);
                            }
                        }

                        privGroup.RolePrincipal = new AccessRole(
                            outSid!.UID,
                            reader.GetStringOrDefault("domain", ""),
                            reader.GetStringOrDefault("name", ""),
                            reader.GetStringOrDefault("description", ""),
                            reader.GetBooleanOrDefault("isGroup", false));

                        return privGroup;
                    }
                }
            }

            return null;
        }

        public static PrivilegeGroup? GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false)
        {
            if (DBConnection.Instance.Connected && !sidString.IsEmpty())
            {
                return GetPrivilegeGroup(new TzSecurityId(sidString), groupId, getParentIfNone);
            }

            return null;
        }

        /// <summary>
        /// Lists one unmerged PrivilegeGroup per privilege row. With fullHierarchy, that is every
        /// row on groupId's parent chain, farthest ancestor first; otherwise only the rows of
        /// groupId. Rows with an unparsable sid are skipped, and the list is empty when
        /// disconnected.
        /// </summary>
        public static List<PrivilegeGroup> GetAllPrivilegeGroups(int groupId = 0, bool fullHierarchy = false)
        {
            List<PrivilegeGroup> privGroups = new List<PrivilegeGroup>();

            if (DBConnection.Instance.Connected)
            {
                var settings = GetSettings();

                var sql = new StringBuilder(@"
SELECT pr.*, ro.`domain`, ro.`name`, ro.`description`, ro.`isGroup`
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`");
                if (fullHierarchy)
                {
                    sql.Append(@"
JOIN (" + GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly) + @") AS hi ON pr.`groupId` = hi._id
ORDER BY hi._lvl DESC");
                }
                else
                {
                    sql.Append(@"
WHERE pr.`groupId` = @groupId");
                }

                using (var reader = DBConnection.Instance.ExecuteReader(sql.ToString(),
                    new MySqlParameter("@groupId", groupId)))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid", ""), out var outSid))
                            {
                                var privGroup = new PrivilegeGroup(false)
                                {
                                    GroupId = reader.GetIntOrDefault("groupId", 0)
                                };

                                foreach (var prv in EnumHelper.GetNames<Privilege>())
                                {
                                    if (EnumHelper.TryParse<Privilege>(prv, out var p))
                                    {
                                        privGroup[p] = reader.GetBooleanOrDefault(prv!, false);
                                    }
                                }

                                privGroup.RolePrincipal = new AccessRole(
                                    outSid!.UID,
                                    reader.GetStringOrDefault("domain", ""),
                                    reader.GetStringOrDefault("name", ""),
                                    reader.GetStringOrDefault("description", ""),
                                    reader.GetBooleanOrDefault("isGroup", false));

                                privGroups.Add(privGroup);
                            }
                        }
                    }
                }
            }

            return privGroups;
        }

        /// <summary>
        /// Returns true when sid has a roles row and a privilege row at any level of groupId's
        /// chain. InsertOrUpdatePrivileges with PrivilegeItems relies on this before its delete.
        /// </summary>
        public static bool PrivilegeGroupExists(TzSecurityId sid, int groupId = 0)
        {
            return DBConnection.Instance.Connected && sid is not null &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (SELECT 1
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid
ORDER BY _lvl ASC
LIMIT 1)",
                    new MySqlParameter("@sid", sid.UID)));
        }

        public static bool PrivilegeGroupExists(string sidString, int groupId = 0)
        {
            return DBConnection.Instance.Connected &&
                TzSecurityId.TryParse(sidString, out var sid) &&
                PrivilegeGroupExists(sid, groupId);
        }

        /// <summary>
        /// Like PrivilegeGroupExists, but over several SIDs and limited to group roles (`isGroup` =
        /// 1).
        /// </summary>
        public static bool GroupPrivilegeGroupExists(int groupId, params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (SELECT 1
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE ro.`isGroup` = 1
AND pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + @")
ORDER BY _lvl ASC
LIMIT 1)"));
            }

            return false;
        }

        public static bool GroupPrivilegeGroupExists(int groupId, params string[] roleNames)
        {
            if (DBConnection.Instance.Connected && roleNames is not null && roleNames.Length > 0)
            {
                // Name-based form. Names are inlined with backslashes and quotes doubled, and
                // empty names are left out.
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(@"
SELECT EXISTS (SELECT 1
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
JOIN (" + GroupHierarchySubQuery(groupId) + @") AS hi ON pr.`groupId` = hi._id
WHERE ro.`isGroup` = 1
AND ro.`name` IN (" + roleNames.Where(n => !n.IsEmpty()).Select(n => $"'{n.Replace("\\", "\\\\").Replace("'", "''")}'").StringJoin(",") + @")
ORDER BY _lvl ASC
LIMIT 1)"));
            }

            return false;
        }

        /// <summary>
        /// Upserts one row per set that has a RolePrincipal and a Sid, writing only the privileges
        /// present as keys in the set. On update the other flag columns keep their values; on
        /// insert they stay NULL. The roles rows are upserted after all privilege rows. So for a
        /// brand-new role, the privileges insert trigger finds no role yet and logs a NULL
        /// role_name.
        /// </summary>
        public static void InsertOrUpdatePrivileges(params PrivilegeSet[] privSets)
        {
            if (DBConnection.Instance.Connected && privSets is not null && privSets.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                foreach (var s in privSets)
                {
                    if (s is not null && s.RolePrincipal is not null && s.Sid is not null)
                    {
                        var sidParam = new MySqlParameter("@sid", s.Sid!.UID);
                        var groupParam = new MySqlParameter("@groupId", s.GroupId);

                        var parameters = new List<MySqlParameter>() {
                            sidParam, groupParam
                        };

                        if (s.Count > 0)
                        {
                            // One parameter per key, named after its privilege. Example: a set
                            // holding two privileges adds two columns, two @-parameters, and two
                            // assignments to the ON DUPLICATE KEY UPDATE list.
                            parameters.AddRange(s.Select(priv => new MySqlParameter($"@{priv.Key.GetName()}", priv.Value)));

                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges
    (`sid`, `groupId`, " + s.Select(priv => $"`{priv.Key.GetName()}`").StringJoin(", ") + @")
VALUES(@sid, @groupId, " + s.Select(priv => $"@{priv.Key.GetName()}").StringJoin(", ") + @")
ON DUPLICATE KEY UPDATE " + s.Select(priv => $"`{priv.Key.GetName()}` = @{priv.Key.GetName()}").StringJoin(", "),
                                parameters.ToArray());
                        }
                        else
                        {
                            // A set with no keys only makes sure the (sid, groupId) row exists;
                            // INSERT IGNORE leaves an existing row untouched.
                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges (`sid`, `groupId`) VALUES(@sid, @groupId)",
                                sidParam, groupParam);
                        }
                    }
                }

                InsertOrUpdateRole(privSets.Where(s => s.RolePrincipal is not null).Select(s => s.RolePrincipal!).ToArray());
            }
        }

        /// <summary>
        /// A PrivilegeList is enumerated as the Privilege values it holds, and each one is written
        /// as true. Privileges not in the list are not set to false, so this can only add grants to
        /// an existing row. No roles row is written here.
        /// </summary>
        public static void InsertOrUpdatePrivileges(params PrivilegeList[] privSets)
        {
            if (DBConnection.Instance.Connected && privSets is not null && privSets.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                foreach (var s in privSets)
                {
                    if (s is not null && TzSecurityId.TryParse(s.SidString, out var sid))
                    {
                        var sidParam = new MySqlParameter("@sid", sid!.UID);
                        var groupParam = new MySqlParameter("@groupId", s.GroupId);

                        var parameters = new List<MySqlParameter>() {
                            sidParam, groupParam
                        };

                        if (s.Count > 0)
                        {
                            parameters.AddRange(s.Select(priv => new MySqlParameter($"@{priv.GetName()}", true)));

                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges
    (`sid`, `groupId`, " + s.Select(priv => $"`{priv.GetName()}`").StringJoin(", ") + @")
VALUES(@sid, @groupId, " + s.Select(priv => $"@{priv.GetName()}").StringJoin(", ") + @")
ON DUPLICATE KEY UPDATE " + s.Select(priv => $"`{priv.GetName()}` = @{priv.GetName()}").StringJoin(", "),
                                parameters.ToArray());
                        }
                        else
                        {
                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges (`sid`, `groupId`) VALUES(@sid, @groupId)",
                                sidParam, groupParam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes exactly the given Privilege/value pairs for (sid, groupId); with no pairs it only
        /// makes sure the row exists. The roles table is not touched.
        /// </summary>
        public static void InsertOrUpdatePrivileges(TzSecurityId sid, int groupId = 0, params KeyValuePair<Privilege, bool>[] privileges)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                var sidParam = new MySqlParameter("@sid", sid.UID);
                var groupParam = new MySqlParameter("@groupId", groupId);

                var parameters = new List<MySqlParameter>() {
                            sidParam, groupParam
                        };

                if (privileges is not null && privileges.Length > 0)
                {
                    parameters.AddRange(privileges.Select(priv => new MySqlParameter($"@{priv.Key.GetName()}", priv.Value)));

                    DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges
    (`sid`, `groupId`, " + privileges.Select(priv => $"`{priv.Key.GetName()}`").StringJoin(", ") + @")
VALUES(@sid, @groupId, " + privileges.Select(priv => $"@{priv.Key.GetName()}").StringJoin(", ") + @")
ON DUPLICATE KEY UPDATE " + privileges.Select(priv => $"`{priv.Key.GetName()}` = @{priv.Key.GetName()}").StringJoin(", "),
                        parameters.ToArray());
                }
                else
                {
                    DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges (`sid`, `groupId`) VALUES(@sid, @groupId)",
                        sidParam, groupParam);
                }
            }
        }

        public static void InsertOrUpdatePrivileges(string sidString, int groupId = 0, params KeyValuePair<Privilege, bool>[] privileges)
        {
            if (DBConnection.Instance.Connected && TzSecurityId.TryParse(sidString, out var sid))
            {
                InsertOrUpdatePrivileges(sid!, groupId, privileges);
            }
        }

        /// <summary>
        /// Inserts the role first when RoleExists reports it missing, so the privileges insert
        /// trigger can resolve role_name. Then it upserts each PrivilegeItem with its Enabled
        /// value. SidString is used as given, without parsing. At the end all roles are upserted
        /// again, which refreshes their domain, name, description and isGroup.
        /// </summary>
        public static void InsertOrUpdatePrivileges(params PrivilegeGroup[] privGroups)
        {
            if (DBConnection.Instance.Connected && privGroups is not null && privGroups.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                foreach (var s in privGroups)
                {
                    if (s is not null && s.RolePrincipal is not null && !s.SidString.IsEmpty())
                    {
                        var sidParam = new MySqlParameter("@sid", s.SidString);
                        var groupParam = new MySqlParameter("@groupId", s.GroupId);

                        var parameters = new List<MySqlParameter>() {
                            sidParam, groupParam
                        };

                        if (!RoleExists(s.RolePrincipal))
                        {
                            InsertOrUpdateRole(s.RolePrincipal);
                        }

                        if (s.Count > 0)
                        {
                            parameters.AddRange(s.Select(priv => new MySqlParameter($"@{priv.Privilege.GetName()}", priv.Enabled)));

                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges
    (`sid`, `groupId`, " + s.Select(priv => $"`{priv.Privilege.GetName()}`").StringJoin(", ") + @")
VALUES(@sid, @groupId, " + s.Select(priv => $"@{priv.Privilege.GetName()}").StringJoin(", ") + @")
ON DUPLICATE KEY UPDATE " + s.Select(priv => $"`{priv.Privilege.GetName()}` = @{priv.Privilege.GetName()}").StringJoin(", "),
                                parameters.ToArray());
                        }
                        else
                        {
                            DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges (`sid`, `groupId`) VALUES(@sid, @groupId)",
                                sidParam, groupParam);
                        }
                    }
                }

                InsertOrUpdateRole(privGroups.Where(s => s.RolePrincipal is not null).Select(s => s.RolePrincipal!).ToArray());
            }
        }

        /// <summary>
        /// Replaces rather than merges: an existing row is deleted first, then a fresh row holding
        /// only the given flags is inserted. Omitted privileges therefore end NULL, and the audit
        /// log shows a DELETE followed by an INSERT.
        /// </summary>
        public static void InsertOrUpdatePrivileges(TzSecurityId sid, int groupId = 0, params PrivilegeItem[] privileges)
        {
            if (DBConnection.Instance.Connected && sid is not null)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                var sidParam = new MySqlParameter("@sid", sid.UID);
                var groupParam = new MySqlParameter("@groupId", groupId);

                var parameters = new List<MySqlParameter>() {
                            sidParam, groupParam
                        };

                // PrivilegeGroupExists looks along the whole parent chain, while this DELETE
                // matches only the exact (sid, groupId). When only an ancestor has a row, the
                // DELETE removes nothing.
                if (PrivilegeGroupExists(sid, groupId))
                {
                    DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges WHERE `sid` = @sid AND `groupId` = @groupId", parameters.ToArray());
                }

                if (privileges is not null && privileges.Length > 0)
                {
                    parameters.AddRange(privileges.Select(priv => new MySqlParameter($"@{priv.Privilege.GetName()}", priv.Enabled)));

                    DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges
    (`sid`, `groupId`, " + privileges.Select(priv => $"`{priv.Privilege.GetName()}`").StringJoin(", ") + @")
VALUES(@sid, @groupId, " + privileges.Select(priv => $"@{priv.Privilege.GetName()}").StringJoin(", ") + @")
ON DUPLICATE KEY UPDATE " + privileges.Select(priv => $"`{priv.Privilege.GetName()}` = @{priv.Privilege.GetName()}").StringJoin(", "),
                        parameters.ToArray());
                }
                else
                {
                    DBConnection.Instance.ExecuteInsert($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

INSERT IGNORE INTO access_privileges (`sid`, `groupId`) VALUES(@sid, @groupId)",
                        sidParam, groupParam);
                }
            }
        }

        public static void InsertOrUpdatePrivileges(string sidString, int groupId = 0, params PrivilegeItem[] privileges)
        {
            if (DBConnection.Instance.Connected && !sidString.IsEmpty())
            {
                // Uses the TzSecurityId constructor on the raw string. An empty string makes no
                // change.
                InsertOrUpdatePrivileges(new TzSecurityId(sidString), groupId, privileges);
            }
        }

        #region InsertOrUpdate & Delete

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID and group ID.
        /// </summary>
        public static void DeletePrivilegeGroup(int groupId, params TzSecurityId[] sids)
        {
            // Removes the SIDs' rows in groupId only. Unlike DeletePrivilegeSets(groupId, sids),
            // it leaves roles rows in place even when they have no privilege rows left.
            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                var wi = WcfCallerCheck.Caller ?? ServiceSecurityContext.Current?.WindowsIdentity ?? WindowsIdentity.GetCurrent();

                DBConnection.Instance.ExecuteCommand($@"
SET {USER_VARNAME} := '{wi.Name.Replace("\\", "\\\\").Replace("'", "''")}';

DELETE FROM access_privileges
WHERE `groupId` = @groupId
AND `sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + ")",
                    new MySqlParameter("@groupId", groupId));
            }
        }

        /// <summary>
        /// Deletes set(s) of privileges from the database for roles with the specified SID string(s) and group ID.
        /// </summary>
        public static void DeletePrivilegeGroup(int groupId, params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings is not null && sidStrings.Length > 0)
            {
                DeletePrivilegeGroup(groupId, sidStrings.Select(s => { TzSecurityId.TryParse(s, out var sid); return sid; }).ToArray());
            }
        }

        #endregion InsertOrUpdate & Delete

        #endregion PrivilegeGroup & SQL CRUD

        #region Additional Root Group Queries...

        /// <summary>
        /// Looks for one privilege row of the SIDs that has GeneralAuthorization set and sits
        /// either at groupId 0 or at a group whose `pid` is 0. When no SIDs are given, the current
        /// SIDs from TzPermissionsPrincipalStore are used. LIMIT 1 without ORDER BY returns any one
        /// match. -1 means no match or disconnected.
        /// </summary>
        public static int GetRootGroupId(params TzSecurityId[] sids)
        {
            var groupId = -1;

            if (sids is null || sids.Length == 0)
            {
                sids = TzPermissionsPrincipalStore.CurrentSids;
            }

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                // USE switches the connection's default schema before the query, so the
                // unqualified table names resolve there.
                using (var reader = DBConnection.Instance.ExecuteReader($@"
USE BrimelioMgr;

SELECT pr.`sid`, pr.`groupId`, pr.`ruid` AS pr_ruid, grp.`ruid` AS grp_ruid
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
LEFT JOIN thinclient_group AS grp ON pr.`groupId` = grp.`id`
WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + $@")
AND pr.`{Privilege.GeneralAuthorization.GetName()}`
AND (pr.`groupId` = 0 OR grp.`pid` = 0)
LIMIT 1"))
                {
                    if (reader is not null && reader.HasRows && reader.Read())
                    {
                        groupId = reader.GetIntOrDefault("groupId", -1);
                    }
                }
            }

            return groupId;
        }

        /// <summary>
        /// Same row selection as GetRootGroupId.
        /// </summary>
        public static Guid? GetRootGroupUuid(params TzSecurityId[] sids)
        {
            if (sids is null || sids.Length == 0)
            {
                sids = TzPermissionsPrincipalStore.CurrentSids;
            }

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader($@"
USE BrimelioMgr;

SELECT pr.`sid`, pr.`groupId`, pr.`ruid` AS pr_ruid, grp.`ruid` AS grp_ruid
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
LEFT JOIN thinclient_group AS grp ON pr.`groupId` = grp.`id`
WHERE pr.`sid` IN (" + sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",") + $@")
AND pr.`{Privilege.GeneralAuthorization.GetName()}`
AND (pr.`groupId` = 0 OR grp.`pid` = 0)
LIMIT 1"))
                {
                    if (reader is not null && reader.HasRows && reader.Read())
                    {
                        // The privilege row's own `ruid` is preferred and converted with ToGuid.
                        // The group's `ruid` is used only when the first is empty. Null when
                        // neither holds text.
                        var ruid = reader.GetStringOrDefault("pr_ruid", "");
                        if (!ruid.IsEmpty())
                        {
                            return ruid.ToGuid();
                        }

                        ruid = reader.GetStringOrDefault("grp_ruid", "");
                        if (!ruid.IsEmpty())
                        {
                            return ruid.ToGuid();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same row selection as GetRootGroupId, returned together with the row's `ruid` as a Guid
        /// and an administrator flag. The flag is computed in the same query with the test
        /// IsMgrAdministrator uses. The result is null when no row qualifies, even for a manager
        /// administrator.
        /// </summary>
        public static RootGroupInfo? GetRootGroupInfo(params TzSecurityId[] sids)
        {
            if (sids is null || sids.Length == 0)
            {
                sids = TzPermissionsPrincipalStore.CurrentSids;
            }

            if (DBConnection.Instance.Connected && sids is not null && sids.Length > 0)
            {
                // The SID list is built once and inlined twice: in the admin subquery and in the
                // main WHERE.
                var sidsJoined = sids.Where(s => s is not null).Select(s => $"'{s.UID}'").StringJoin(",");

                using (var reader = DBConnection.Instance.ExecuteReader($@"
USE BrimelioMgr;

SELECT pr.`sid`, pr.`groupId`, pr.`ruid` AS pr_ruid,
EXISTS (
    SELECT *
    FROM access_roles
    WHERE (`sid` = 'S-1-5-32-544' OR `name` LIKE 'telveNia Manager Administrators')
    AND `sid` IN ({sidsJoined})
    LIMIT 1) AS isMgrAdmin
FROM access_privileges AS pr
JOIN access_roles AS ro ON pr.`sid` = ro.`sid`
LEFT JOIN thinclient_group AS grp ON pr.`groupId` = grp.`id`
WHERE pr.`sid` IN ({sidsJoined})
AND pr.`{Privilege.GeneralAuthorization.GetName()}`
AND (pr.`groupId` = 0 OR grp.`pid` = 0)
LIMIT 1"))
                {
                    if (reader is not null && reader.HasRows && reader.Read())
                    {
                        var rootGroupInfo = new RootGroupInfo(reader.GetIntOrDefault("groupId", -1));

                        var ruid = reader.GetStringOrDefault("pr_ruid", "");
                        if (!ruid.IsEmpty())
                        {
                            rootGroupInfo.RootGroupUuid = ruid.ToGuid();
                        }
                        else
                        {
                            ruid = reader.GetStringOrDefault("grp_ruid", "");

                            if (!ruid.IsEmpty())
                            {
                                rootGroupInfo.RootGroupUuid = ruid.ToGuid();
                            }
                        }

                        rootGroupInfo.IsMgrAdministrator = reader.GetBooleanOrDefault("isMgrAdmin", false);

                        return rootGroupInfo;
                    }
                }
            }

            return null;
        }

        #endregion Additional Root Group Queries...

        #region Audit Log

        /// <summary>
        /// Gets all entries of the access control audit log, oldest first.
        /// </summary>
        public static List<AclAuditLogEntry>? GetAclAuditLog()
        {
            // Returns null, not an empty list, when disconnected or when the log has no rows.
            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT * FROM access_control_audit_log
ORDER BY `dml_timestamp` ASC"))
                {
                    if (reader is not null && reader.HasRows)
                    {
                        var entries = new List<AclAuditLogEntry>();

                        while (reader.Read())
                        {
                            // dml_type is parsed with the case-sensitive Enum.Parse, so the
                            // column's INSERT, UPDATE and DELETE text must match AclAuditAction
                            // member names exactly. Any other value throws out of this method.
                            var entry = new AclAuditLogEntry
                            {
                                TimeStamp = reader.GetDateTime("dml_timestamp"),
                                RoleSid = reader.GetStringOrDefault("role_sid", ""),
                                Action = (AclAuditAction)Enum.Parse(typeof(AclAuditAction), reader.GetStringOrDefault("dml_type", "")),
                                Actor = reader.GetStringOrDefault("dml_created_by", ""),
                                DataDiffJsonString = reader.GetStringOrDefault("data_diff", "")
                            };

                            var tableName = reader.GetStringOrDefault("tname", "");
                            if (!string.IsNullOrWhiteSpace(tableName))
                            {
                                // The object type is chosen by an exact match on the two table
                                // names. Any other non-blank name gives Unknown, and a blank one
                                // leaves ObjectType at its default.
                                entry.ObjectType = tableName.Equals(ROLES_TABLE_NAME)
                                    ? AclAuditObjectType.Role
                                    : tableName.Equals(PRIVILEGES_TABLE_NAME)
                                        ? AclAuditObjectType.Privilege
                                        : AclAuditObjectType.Unknown;
                            }

                            try
                            {
                                // Privilege entries carry role_name from their trigger. Role
                                // entries carry domain and name, joined as domain\name, or the
                                // name alone when the domain is blank. A role UPDATE diff holds
                                // only the changed fields, so it yields a name only when the name
                                // itself changed.
                                var diff = JObject.Parse(entry.DataDiffJsonString);
                                var roleNameToken = diff.GetValue("role_name");

                                if (roleNameToken is not null)
                                {
                                    entry.RoleName = roleNameToken.Value<string>();
                                }
                                else
                                {
                                    var name = diff.GetValue("name")?.Value<string>() ?? "";
                                    var domain = diff.GetValue("domain")?.Value<string>() ?? "";

                                    if (!string.IsNullOrWhiteSpace(name))
                                    {
                                        entry.RoleName = (!string.IsNullOrWhiteSpace(domain) ? domain + "\\" : "") + name;
                                    }
                                }
                            }
                            catch
                            {
                                // An unreadable diff leaves the role name unset...
                            }

                            entries.Add(entry);
                        }

                        return entries;
                    }
                }
            }

            return null;
        }

        #endregion Audit Log
    }
}
