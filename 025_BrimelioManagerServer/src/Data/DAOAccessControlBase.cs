using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Brimelio.Manager.Common.Platform.Windows;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// The AccessControl DAO class.
    /// </summary>
    public class DAOAccessControlBase
    {
        /// <summary>
        /// The Access Settings table name in the BrimelioMgr database.
        /// </summary>
        public const string SETTINGS_TABLE_NAME = "access_settings";

        /// <summary>
        /// The Access Roles table name in the BrimelioMgr database.
        /// </summary>
        public const string ROLES_TABLE_NAME = "access_roles";

        /// <summary>
        /// The Access Privileges table name in the BrimelioMgr database.
        /// </summary>
        public const string PRIVILEGES_TABLE_NAME = "access_privileges";

        /// <summary>
        /// The name of the UUID-to-binary function.
        /// </summary>
        protected const string UUID_TO_BIN_FUNCTION_NAME = "UUID_TO_BIN";

        /// <summary>
        /// The name of the binary-to-UUID function.
        /// </summary>
        protected const string BIN_TO_UUID_FUNCTION_NAME = "BIN_TO_UUID";

        /// <summary>
        /// The Access Control audit log table name in the BrimelioMgr database.
        /// </summary>
        protected const string AUDIT_LOG_TABLE_NAME = "access_control_audit_log";

        /// <summary>
        /// The after insert trigger name for Access Roles.
        /// </summary>
        protected const string ROLES_INSERT_TRIGGER_NAME = "access_roles_after_insert";

        /// <summary>
        /// The after update trigger name for Access Roles.
        /// </summary>
        protected const string ROLES_UPDATE_TRIGGER_NAME = "access_roles_after_update";

        /// <summary>
        /// The after delete trigger name for Access Roles.
        /// </summary>
        protected const string ROLES_DELETE_TRIGGER_NAME = "access_roles_after_delete";

        /// <summary>
        /// The after insert trigger name for Access Privileges.
        /// </summary>
        protected const string PRIVILEGES_INSERT_TRIGGER_NAME = "access_privileges_after_insert";

        /// <summary>
        /// The after update trigger name for Access Privileges.
        /// </summary>
        protected const string PRIVILEGES_UPDATE_TRIGGER_NAME = "access_privileges_after_update";

        /// <summary>
        /// The after delete trigger name for Access Privileges.
        /// </summary>
        protected const string PRIVILEGES_DELETE_TRIGGER_NAME = "access_privileges_after_delete";

        /// <summary>
        /// The variable name for the currently logged in user.
        /// </summary>
        protected const string USER_VARNAME = "@logged_user";

        /// <summary>
        /// Forms a recursive query from a given group ID.
        /// Resulting record fields: _id, _pid, _lvl
        /// </summary>
        /// <param name="groupId">The group ID from which to start searching the hierarchy chain.</param>
        /// <param name="explicitAccessOnly">Not used by the query.</param>
        /// <returns>A SQL query which yields a hierarchy-sorted list of groups.</returns>
        protected static string GroupHierarchySubQuery(int groupId, bool explicitAccessOnly = false)
        {
            // Walks up thinclient_group with MySQL session variables. @r starts at the given group
            // and is reassigned to each row's parent, and @l counts the steps. The walk stops once
            // @r drops to -1 or below, so the chain is at most as long as the table has rows. For
            // group 7 with parent 3, whose parent is -1, the rows are (_id 7, _pid 3, _lvl 1) and
            // (_id 3, _pid -1, _lvl 2). A higher _lvl is further from the start group, so DESC
            // lists the top of the chain first and the start group last.
            return $@"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM thinclient_group WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {groupId}, @l := 0) AS vars,
        thinclient_group
    WHERE @r > -1
    GROUP BY _pid
    ORDER BY _lvl DESC
";
        }

        /// <summary>
        /// Builds a parameter placeholder list for an SQL IN clause.
        /// </summary>
        /// <param name="prefix">The prefix of the parameter names.</param>
        /// <param name="values">The values to bind.</param>
        /// <param name="parameters">The resulting parameters.</param>
        /// <returns>A comma separated list of the parameter names.</returns>
        private static string InClauseParameters(string prefix, IEnumerable<string> values, out MySqlParameter[] parameters)
        {
            // Builds one numbered placeholder per value, so values are never spliced into SQL. For
            // prefix "inSid" and three values this returns "@inSid0,@inSid1,@inSid2". Empty input
            // returns an empty string, so callers need at least one value to form a valid IN list.
            List<string> names = new List<string>();
            List<MySqlParameter> paramList = new List<MySqlParameter>();
            int index = 0;
            foreach (string v in values)
            {
                string paramName = $"@{prefix}{index++}";
                names.Add(paramName);
                paramList.Add(new MySqlParameter(paramName, v));
            }

            parameters = paramList.ToArray();
            return names.StringJoin(",");
        }

        /// <summary>
        /// Ensures the UUID-to-binary and binary-to-UUID functions exists in the database, rebuilding them if they do not.
        /// </summary>
        public static void CreateUuidSqlFunctions()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(UUID_TO_BIN_FUNCTION_NAME))
                {
                    // The 16 stored bytes become 32 hex digits. BIN_TO_UUID splits them back as
                    // 8-4-4-4-12, so both functions must keep that layout. For example, 32 hex
                    // digits "0011…ff" become "00112233-4455-6677-8899-aabbccddeeff", in lower
                    // case.
                    const string uuidToBinFnctn = @"
DROP FUNCTION IF EXISTS UUID_TO_BIN;

CREATE FUNCTION `UUID_TO_BIN`(`_uuid` CHAR(36))
RETURNS VARBINARY(16)
LANGUAGE SQL
DETERMINISTIC
MODIFIES SQL DATA
BEGIN
    RETURN UNHEX(REPLACE(`_uuid`, '-', ''));
END";
                    DBConnection.Instance.ExecuteCommand_ST(uuidToBinFnctn);
                }
                if (!DBConnection.Instance.FunctionExists(BIN_TO_UUID_FUNCTION_NAME))
                {
                    const string binToUuidFnctn = @"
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
END";
                    DBConnection.Instance.ExecuteCommand_ST(binToUuidFnctn);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the audit log table exists in the database.
        /// </summary>
        public static void CreateAuditTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(AUDIT_LOG_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{AUDIT_LOG_TABLE_NAME}` table...");

                    // The audit rows are filled only by the triggers. CreateAuditTriggers needs
                    // this table to exist first.
                    const string createCmd =
@"
CREATE TABLE IF NOT EXISTS `access_control_audit_log` (
    tname VARCHAR(255),
    role_sid VARCHAR(184) NOT NULL,
    data_diff JSON,
    dml_type ENUM('INSERT', 'UPDATE', 'DELETE') NOT NULL,
    dml_timestamp TIMESTAMP NOT NULL DEFAULT CURRENT_TIMESTAMP,
    dml_created_by VARCHAR(255) NOT NULL default 'system',
    PRIMARY KEY(tname, role_sid, dml_type, dml_timestamp)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;";
                    DBConnection.Instance.ExecSQL(createCmd);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the audit table triggers exist in the database. (Requires the table already exists)
        /// </summary>
        public static void CreateAuditTriggers()
        {
            try
            {
                if (!DBConnection.Instance.TriggerExists(ROLES_INSERT_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{ROLES_INSERT_TRIGGER_NAME}` trigger...");
                    // Each trigger is created only when it is missing. Changing the SQL here does
                    // not replace a trigger that already exists in a database.
                    const string insertRolesTrigger =
@"
DROP TRIGGER IF EXISTS access_roles_after_insert;

CREATE TRIGGER access_roles_after_insert
AFTER INSERT ON `access_roles` FOR EACH ROW
BEGIN
    INSERT INTO `access_control_audit_log` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        'access_roles',
        NEW.sid,
        JSON_OBJECT(
            'ruid', NEW.ruid,
            'domain', NEW.domain,
            'name', NEW.name,
            'description', NEW.description,
            'isGroup', NEW.isGroup
        ),
        'INSERT',
        coalesce(@logged_user, 'system')
    );
END";
                    // @logged_user is a session variable. Writes from a session that did not set
                    // it are logged as 'system'.
                    DBConnection.Instance.ExecuteCommand_ST(insertRolesTrigger);
                }
                if (!DBConnection.Instance.TriggerExists(ROLES_UPDATE_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{ROLES_UPDATE_TRIGGER_NAME}` trigger...");
                    // Fields are compared with NULL folded to '', so a change between NULL and ''
                    // is not logged. If nothing differs, the diff stays '{}' and no audit row is
                    // written.
                    const string updateRolesTrigger =
@"
DROP TRIGGER IF EXISTS access_roles_after_update;

CREATE TRIGGER access_roles_after_update
AFTER UPDATE ON `access_roles` FOR EACH ROW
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

    IF _change != '{}' THEN
        INSERT INTO `access_control_audit_log` (
            tname,
            role_sid,
            data_diff,
            dml_type,
            dml_created_by
        ) VALUES(
            'access_roles',
            NEW.sid,
            _change,
            'UPDATE',
            coalesce(@logged_user, 'system')
        );
    END IF;
END";
                    DBConnection.Instance.ExecuteCommand_ST(updateRolesTrigger);
                }
                if (!DBConnection.Instance.TriggerExists(ROLES_DELETE_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{ROLES_DELETE_TRIGGER_NAME}` trigger...");
                    const string deleteRolesTrigger =
@"
DROP TRIGGER IF EXISTS access_roles_after_delete;

CREATE TRIGGER access_roles_after_delete
AFTER DELETE ON `access_roles` FOR EACH ROW
BEGIN
    INSERT INTO `access_control_audit_log` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        'access_roles',
        OLD.sid,
        JSON_OBJECT(
            'ruid', OLD.ruid,
            'domain', OLD.domain,
            'name', OLD.name,
            'description', OLD.description,
            'isGroup', OLD.isGroup
        ),
        'DELETE',
        coalesce(@logged_user, 'system')
    );
END";
                    DBConnection.Instance.ExecuteCommand_ST(deleteRolesTrigger);
                }

                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_INSERT_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{PRIVILEGES_INSERT_TRIGGER_NAME}` trigger...");

                    // The JSON field list is generated from the Privilege enum names, one column
                    // per member. A trigger built before an enum member was added keeps the older
                    // list until it is dropped and recreated.
                    string insertPrivTrigger =
@"
DROP TRIGGER IF EXISTS access_privileges_after_insert;

CREATE TRIGGER access_privileges_after_insert
AFTER INSERT ON `access_privileges` FOR EACH ROW
BEGIN
    DECLARE _domain text;
    DECLARE _name text;
    DECLARE _role_name text;

    SELECT `domain`, `name`
    INTO _domain, _name
    FROM `access_roles`
    WHERE sid = NEW.sid;

    IF (_domain != '') THEN
        SET _role_name = CONCAT(_domain, '\\', _name);
    ELSE
        SET _role_name = _name;
    END IF;

    INSERT INTO `access_control_audit_log` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        'access_privileges',
        NEW.sid,
        JSON_OBJECT(
            'role_name', _role_name,
            'groupId', NEW.groupId,
            'ruid', NEW.ruid,
            " + Enum.GetNames(typeof(Privilege))?.Select(n => $"'{n}', NEW.{n}")?.StringJoin(",\n            ") + $@"
        ),
        'INSERT',
        coalesce(@logged_user, 'system')
    );
END";
                    DBConnection.Instance.ExecuteCommand_ST(insertPrivTrigger);
                }
                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_UPDATE_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{PRIVILEGES_UPDATE_TRIGGER_NAME}` trigger...");
                    StringBuilder updatePrivTrigger = new StringBuilder(
@"
DROP TRIGGER IF EXISTS access_privileges_after_update;

CREATE TRIGGER access_privileges_after_update
AFTER UPDATE ON `access_privileges` FOR EACH ROW
BEGIN
    DECLARE _change text;
    DECLARE _domain text;
    DECLARE _name text;

    SET _change = JSON_OBJECT();

    IF coalesce(NEW.ruid, '') != coalesce(OLD.ruid, '') THEN
        SET _change = JSON_SET(_change, '$.ruid', NEW.ruid);
    END IF;");

                    // Adds one change test per Privilege column, in the same NULL-as-'' style as
                    // the roles trigger.
                    foreach (string r in Enum.GetNames(typeof(Privilege)))
                    {
                        updatePrivTrigger.Append($@"

    IF coalesce(NEW.{r}, '') != coalesce(OLD.{r}, '') THEN
        SET _change = JSON_SET(_change, '$.{r}', NEW.{r});
    END IF;
");
                    }

                    // Role name and group ID are added only when something changed, so they never
                    // make an otherwise empty diff count.
                    updatePrivTrigger.Append(@"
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

        INSERT INTO `access_control_audit_log` (
            tname,
            role_sid,
            data_diff,
            dml_type,
            dml_created_by
        ) VALUES(
            'access_privileges',
            NEW.sid,
            _change,
            'UPDATE',
            coalesce(@logged_user, 'system')
        );
    END IF;
END");
                    DBConnection.Instance.ExecuteCommand_ST(updatePrivTrigger.ToString());
                }
                if (!DBConnection.Instance.TriggerExists(PRIVILEGES_DELETE_TRIGGER_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{PRIVILEGES_DELETE_TRIGGER_NAME}` trigger...");
                    string deletePrivTrigger =
@"
DROP TRIGGER IF EXISTS access_privileges_after_delete;

CREATE TRIGGER access_privileges_after_delete
AFTER DELETE ON `access_privileges` FOR EACH ROW
BEGIN
    DECLARE _domain text;
    DECLARE _name text;
    DECLARE _role_name text;

    SELECT `domain`, `name`
    INTO _domain, _name
    FROM `access_roles`
    WHERE sid = OLD.sid;

    IF (_domain != '') THEN
        SET _role_name = CONCAT(_domain, '\\', _name);
    ELSE
        SET _role_name = _name;
    END IF;

    INSERT INTO `access_control_audit_log` (
        tname,
        role_sid,
        data_diff,
        dml_type,
        dml_created_by
    ) VALUES(
        'access_privileges',
        OLD.sid,
        JSON_OBJECT(
            'role_name', _role_name,
            'groupId', OLD.groupId,
            'ruid', OLD.ruid,
            " + Enum.GetNames(typeof(Privilege))?.Select(n => $"'{n}', OLD.{n}")?.StringJoin(",\n            ") + $@"
        ),
        'DELETE',
        coalesce(@logged_user, 'system')
    );
END";
                    DBConnection.Instance.ExecuteCommand_ST(deletePrivTrigger);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the Settings table exists in the database.
        /// </summary>
        public static void CreateSettingsTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(SETTINGS_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{SETTINGS_TABLE_NAME}` table...");

                    // Each row holds one settings property. The name is the property name and the
                    // type is a RegistryValueKind number.
                    const string createCmd =
@"
CREATE TABLE IF NOT EXISTS `access_settings` (
    `name` VARCHAR(260) NOT NULL PRIMARY KEY,
    `type` INT,
    `value` TEXT
) ENGINE = MyISAM DEFAULT CHARSET = latin1;";
                    DBConnection.Instance.ExecSQL(createCmd);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the Roles table exists in the database.
        /// </summary>
        public static void CreateRolesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(ROLES_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{ROLES_TABLE_NAME}` table...");

                    // The sid column holds the string form of a SID, up to 184 characters.
                    const string createCmd =
@"
CREATE TABLE IF NOT EXISTS `access_roles` (
    `sid` VARCHAR(184) NOT NULL PRIMARY KEY,
	`ruid` CHAR(36) DEFAULT NULL,
    `domain` TEXT,
    `name` TEXT NOT NULL,
    `description` TEXT,
    `isGroup` TINYINT(1) NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
                    DBConnection.Instance.ExecSQL(createCmd);
                }
                else if (DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid_string"))
                {
                    bool ruidExists = DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid");
                    // Moves ruid_string into ruid through a temp copy, because the ALTER drops the
                    // source column. {0} becomes ADD or MODIFY, depending on whether ruid already
                    // exists. The triggers are dropped first so the ALTER and UPDATE are not
                    // audited with the old column set, and CreateAuditTriggers must run afterwards
                    // to restore them.
                    const string migrateCmd = @"
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_insert`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_update`;
DROP TRIGGER IF EXISTS `access_roles`.`access_roles_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid_string`
FROM access_roles;

ALTER TABLE access_roles
{0} COLUMN `ruid` CHAR(36) AFTER `sid`,
DROP COLUMN `ruid_string`;

UPDATE access_roles AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
";

                    DBConnection.Instance.ExecuteCommand(string.Format(migrateCmd, ruidExists ? "MODIFY" : "ADD"));
                }
                else if (DBConnection.Instance.ColumnExists(ROLES_TABLE_NAME, "ruid") && !DBConnection.Instance.GetColumnType(ROLES_TABLE_NAME, "ruid").EqualsIgnoreCase("CHAR(36)"))
                {
                    // Converts a ruid that is not CHAR(36) from its raw bytes to the dashed text
                    // form. This uses the same layout as BIN_TO_UUID. NULL values stay NULL.
                    const string migrateCmd = @"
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
";

                    DBConnection.Instance.ExecuteCommand(migrateCmd);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the Privileges table exists in the database.
        /// </summary>
        public static void CreatePrivilegesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                {
                    ServerLog.LogDebug(Level.Full, $"Creating `{PRIVILEGES_TABLE_NAME}` table...");

                    string createCmd =
@"
CREATE TABLE IF NOT EXISTS `access_privileges` (
    `sid` VARCHAR(184) NOT NULL,
    `ruid` CHAR(36) DEFAULT NULL,
    `groupId` INT NOT NULL DEFAULT 0,
    " + Enum.GetNames(typeof(Privilege)).Select(n => $"`{n}` TINYINT(1)").StringJoin(@",
    ") + @",
    UNIQUE KEY(`sid`, `groupId`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
                    DBConnection.Instance.ExecSQL(createCmd);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Ensures the Privileges table is up to date.
        /// </summary>
        public static void UpdatePrivilegesTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                {
                    CreatePrivilegesTable();
                    return;
                }
                else if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid_string"))
                {
                    bool ruidExists = DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid");
                    // Same ruid_string migration as for roles. The join is on sid alone, and one
                    // SID can have several group rows.
                    const string migrateCmd = @"
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_insert`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_update`;
DROP TRIGGER IF EXISTS `access_privileges`.`access_privileges_after_delete`;

DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `sid`, `ruid_string`
FROM access_privileges;

ALTER TABLE access_privileges
{0} COLUMN `ruid` CHAR(36) DEFAULT NULL AFTER `sid`,
DROP COLUMN `ruid_string`;

UPDATE access_privileges AS og
JOIN tmp ON og.`sid` = tmp.`sid`
SET og.`ruid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
";
                    DBConnection.Instance.ExecuteCommand(string.Format(migrateCmd, ruidExists ? "MODIFY" : "ADD"));
                }
                else if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "ruid") && !DBConnection.Instance.GetColumnType(PRIVILEGES_TABLE_NAME, "ruid").EqualsIgnoreCase("CHAR(36)"))
                {
                    const string migrateCmd = @"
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
";

                    DBConnection.Instance.ExecuteCommand(migrateCmd);
                }

                // Only tinyint(1) columns are treated as privilege columns. ruid, sid and groupId
                // are never touched here.
                Dictionary<string, DbColumnInfo> currentColumns = DBConnection.Instance.EnumerateColumns(PRIVILEGES_TABLE_NAME, "tinyint(1)");
                LinkedList<string> definedColumns = new LinkedList<string>(Enum.GetNames(typeof(Privilege)));

                // Columns not named in the Privilege enum are dropped together with their stored
                // values. The name comparison is case-sensitive.
                string[] unwantedColumns = currentColumns.Keys.Except(definedColumns).ToArray();
                List<string> missingColumns = definedColumns.Except(currentColumns.Keys).ToList();

                if (unwantedColumns.Length > 0 || missingColumns.Count > 0)
                {
                    ServerLog.LogDebug(Level.Full, $"Updating `{PRIVILEGES_TABLE_NAME}` table...");
                    if (unwantedColumns.Length > 0)
                    {
                        DBConnection.Instance.DropColumns("BrimelioMgr", PRIVILEGES_TABLE_NAME, unwantedColumns);
                    }

                    if (missingColumns.Count > 0)
                    {
                        foreach (string s in missingColumns)
                        {
                            LinkedListNode<string> current = definedColumns.Find(s);
                            if (current != null)
                            {
                                // Each missing column is placed after its predecessor in the enum,
                                // so the table order follows the enum. The first member has no
                                // predecessor and passes null.
                                DBConnection.Instance.InsertColumn(PRIVILEGES_TABLE_NAME, current.Value, "tinyint(1)", false, current.Previous != null ? current.Previous.Value : null);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Changes SID columns from VARBINARY to VARCHAR(184) to hold the string form of the
        /// [extended security identifier format](https://learn.microsoft.com/en-us/dotnet/api/system.security.principal.securityidentifier#remarks).
        /// </summary>
        public static void MigrateToStringSids()
        {
            try
            {
                // Return if we aren't connected.
                if (!DBConnection.Instance.Connected)
                {
                    return;
                }

                // This assumes the roles table already has a sidString column holding the text
                // SIDs, because the binary column is dropped before the rename.
                if (DBConnection.Instance.TableExists(ROLES_TABLE_NAME) && DBConnection.Instance.GetColumnType(ROLES_TABLE_NAME, "sid").StartsWith("varbinary", StringComparison.OrdinalIgnoreCase))
                {
                    if (DBConnection.Instance.PrimaryKeyExists(ROLES_TABLE_NAME))
                    {
                        DBConnection.Instance.DropPrimaryKey(ROLES_TABLE_NAME);
                    }

                    DBConnection.Instance.DropColumn(ROLES_TABLE_NAME, "sid");
                    DBConnection.Instance.ChangeColumn(ROLES_TABLE_NAME, "sidString", "sid", "VARCHAR(184)");
                    DBConnection.Instance.AddPrimaryKey(ROLES_TABLE_NAME, "sid");
                }

                if (DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME))
                {
                    if (DBConnection.Instance.GetColumnType(PRIVILEGES_TABLE_NAME, "sid").StartsWith("varbinary", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "sidString"))
                        {
                            DBConnection.Instance.InsertColumn(PRIVILEGES_TABLE_NAME, "sidString", "VARCHAR(184)");
                        }

                        if (DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "sid"))
                        {
                            // All binary SIDs are read before any update, so the reader is closed
                            // before the UPDATE commands run on the same connection. Empty or NULL
                            // values are skipped and keep a NULL sidString.
                            List<TzSecurityId> sids = new List<TzSecurityId>();
                            using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `sid` FROM {PRIVILEGES_TABLE_NAME}"))
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        byte[] bytes = reader.GetBytesOrDefault("sid");
                                        if (bytes != null && bytes.Length > 0)
                                        {
                                            sids.Add(new TzSecurityId(bytes));
                                        }
                                    }
                                }
                            }

                            foreach (TzSecurityId s in sids)
                            {
                                DBConnection.Instance.ExecuteCommand($"UPDATE {PRIVILEGES_TABLE_NAME} SET `sidString` = @sidString WHERE `sid` = @sid",
                                    new MySqlParameter("@sid", s.GetBytes()),
                                    new MySqlParameter("@sidString", s.UID));
                            }
                        }

                        // Order matters. The key on the binary sid goes first, then the binary
                        // column, then sidString is renamed to sid.
                        if (DBConnection.Instance.PrimaryKeyExists(PRIVILEGES_TABLE_NAME))
                        {
                            DBConnection.Instance.DropPrimaryKey(PRIVILEGES_TABLE_NAME);
                        }

                        DBConnection.Instance.DropColumn(PRIVILEGES_TABLE_NAME, "sid");
                        DBConnection.Instance.ChangeColumn(PRIVILEGES_TABLE_NAME, "sidString", "sid", "VARCHAR(184)");
                    }

                    // Add the groupId column if it doesn't exist. Must follow the sid operations!
                    if (!DBConnection.Instance.ColumnExists(PRIVILEGES_TABLE_NAME, "groupId"))
                    {
                        // This has to follow the sid rename, because the unique key is built on
                        // the final VARCHAR sid. Existing rows become default entries with groupId
                        // 0.
                        DBConnection.Instance.InsertColumn(PRIVILEGES_TABLE_NAME, "groupId", "INT", true, "0", "sid");
                        DBConnection.Instance.AddUniqueKey(PRIVILEGES_TABLE_NAME, string.Empty, new string[] { "sid", "groupId" });
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Inserts or updates the DB with the given settings.
        /// </summary>
        /// <param name="settings">The settings to parse and store.</param>
        public static void InsertOrUpdateSettings(AccessControlSettings settings)
        {
            if (DBConnection.Instance.Connected && settings != null)
            {
                PropertyInfo[] propInfo = settings.GetType().GetProperties();
                if (propInfo != null && propInfo.Length > 0)
                {
                    foreach (PropertyInfo p in propInfo)
                    {
                        // -1 is a placeholder. Every branch below sets a real kind.
                        RegistryValueKind kind = (RegistryValueKind)(-1);

                        string val = null;
                        if (p.PropertyType.Equals(typeof(string)))
                        {
                            kind = RegistryValueKind.String;
                            object o = p.GetValue(settings);
                            if (o != null)
                            {
                                val = o as string;
                            }
                        }
                        else if (p.PropertyType.Equals(typeof(byte)))
                        {
                            kind = RegistryValueKind.Binary;
                            object o = p.GetValue(settings);
                            if (o != null)
                            {
                                // A byte is stored as two lower-case hex digits. For example, 10
                                // is stored as "0a".
                                val = ((byte)o).ToString("x2");
                            }
                        }
                        else if (p.PropertyType.Implements(typeof(IEnumerable<byte>)))
                        {
                            kind = RegistryValueKind.Binary;
                            if (p.GetValue(settings) is IEnumerable<byte> o)
                            {
                                // A byte sequence is stored as hex pairs separated by commas. For
                                // example, {1, 255} becomes "01,ff".
                                val = o.Select(b => b.ToString("x2")).StringJoin(",");
                            }
                        }
                        else if (p.PropertyType.Equals(typeof(bool)) || p.PropertyType.Equals(typeof(int)) || p.PropertyType.Equals(typeof(uint)))
                        {
                            kind = RegistryValueKind.DWord;
                            // bool is stored as 1 or 0. A uint above int.MaxValue throws
                            // OverflowException in Convert.ToInt32.
                            val = Convert.ToInt32(p.GetValue(settings)).ToString();
                        }
                        else if (p.PropertyType.Equals(typeof(long)) || p.PropertyType.Equals(typeof(ulong)))
                        {
                            kind = RegistryValueKind.QWord;
                            val = Convert.ToInt64(p.GetValue(settings)).ToString();
                        }
                        else if (p.PropertyType.Implements(typeof(IEnumerable<string>)))
                        {
                            kind = RegistryValueKind.MultiString;
                            if (p.GetValue(settings) is IEnumerable<string> o)
                            {
                                // A string list is stored joined with ';'.
                                val = o.StringJoin(";");
                            }
                        }
                        else
                        {
                            kind = RegistryValueKind.Unknown;
                            val = p.GetValue(settings).ToString();
                        }

                        // The unique key on name turns this into an upsert. An existing setting
                        // has its type and value overwritten.
                        DBConnection.Instance.ExecuteInsert(
                            $@"
INSERT IGNORE INTO access_settings (`name`, `type`, `value`)
VALUES(@name, @type, @value)
ON DUPLICATE KEY UPDATE `type` = @type, `value` = @value",
                            new MySqlParameter("@name", p.Name),
                            new MySqlParameter("@type", (int)kind),
                            new MySqlParameter("@value", val));
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Role with a specific SID.
        /// </summary>
        /// <param name="sid">The SID of the role.</param>
        /// <returns>The role, if it exists.</returns>
        public static AccessRole GetRole(TzSecurityId sid)
        {
            if (DBConnection.Instance.Connected && sid != null)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      $"SELECT * FROM access_roles WHERE `sid` = @sid",
                                      new MySqlParameter("@sid", sid.UID)))
                {
                    // The returned role carries the SID that was asked for, not the one parsed
                    // from the row.
                    if (reader.HasRows && reader.Read() && TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                    {
                        return new AccessRole(sid.UID,
                                              reader.GetStringOrDefault("domain", null),
                                              reader.GetStringOrDefault("name", null),
                                              reader.GetStringOrDefault("description", null),
                                              reader.GetBooleanOrDefault("isGroup"));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the Role with a specific SID.
        /// </summary>
        /// <param name="sidString">The SID string of the role.</param>
        /// <returns>The role, if it exists.</returns>
        public static AccessRole GetRole(string sidString)
        {
            if (DBConnection.Instance.Connected && TzSecurityId.TryParse(sidString, out TzSecurityId sid))
            {
                return GetRole(sid);
            }

            return null;
        }

        /// <summary>
        /// Gets the Role with the given name.
        /// </summary>
        /// <param name="name">The name of the role (excluding the domain).</param>
        /// <returns>The role, if it exists.</returns>
        public static AccessRole GetRoleByName(string name)
        {
            if (DBConnection.Instance.Connected && !name.IsEmpty())
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      $"SELECT * FROM access_roles WHERE `name` = @name",
                                      new MySqlParameter("@name", name)))
                {
                    // Names are not unique in the table, so only the first matching row is used.
                    // Rows with an unparseable SID give null.
                    if (reader.HasRows && reader.Read() && TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId sid))
                    {
                        return new AccessRole(sid.UID,
                                              reader.GetStringOrDefault("domain", null),
                                              reader.GetStringOrDefault("name", null),
                                              reader.GetStringOrDefault("description", null),
                                              reader.GetBooleanOrDefault("isGroup"));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a list of all of the defined Roles.
        /// </summary>
        /// <returns>The specified list of roles.</returns>
        public static List<AccessRole> GetAllRoles()
        {
            List<AccessRole> roles = new List<AccessRole>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM access_roles"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                        {
                            roles.Add(new AccessRole(roleSid.UID,
                                                     reader.GetStringOrDefault("domain", null),
                                                     reader.GetStringOrDefault("name", null),
                                                     reader.GetStringOrDefault("description", null),
                                                     reader.GetBooleanOrDefault("isGroup")));
                        }
                    }
                }
            }

            return roles;
        }

        /// <summary>
        /// Gets a list of all of the defined Role Security Identifiers.
        /// </summary>
        /// <returns>The specified list of role SIDs.</returns>
        public static List<TzSecurityId> GetAllRoleSids()
        {
            List<TzSecurityId> sids = new List<TzSecurityId>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT DISTINCT `sid` FROM access_roles"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                        {
                            sids.Add(roleSid);
                        }
                    }
                }
            }

            return sids;
        }

        /// <summary>
        /// Gets a list of all of the authorized role groups.
        /// </summary>
        /// <param name="groupId">The group ID for the role group.</param>
        /// <param name="sids">The roles with assigned privileges.</param>
        public static List<TzSecurityId> GetAuthorizedRoleGroupSids(int groupId, params TzSecurityId[] sids)
        {
            List<TzSecurityId> groupSids = new List<TzSecurityId>();
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                // Null SIDs are dropped before binding, so the IN list can be shorter than the
                // array.
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                // One inherited group-role entry with Grant switched off anywhere in the chain
                // vetoes the whole lookup. The method then returns null, which callers must tell
                // apart from an empty list.
                bool privilegeGrant = Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1
    FROM {PRIVILEGES_TABLE_NAME} AS pr
    JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
    JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
    WHERE pr.`sid` IN ({sidList})
    AND ro.`isGroup` = 1
    AND NOT pr.`{Privilege.Grant}`
    LIMIT 1)", sidParams));

                if (privilegeGrant)
                {
                    return null;
                }

                foreach (TzSecurityId s in sids.Where(s => s != null))
                {
                    // For each SID, takes the entry nearest the start group, the one with the
                    // lowest _lvl. SIDs with no group-role entry in the chain add nothing.
                    if (TzSecurityId.TryParse(DBConnection.Instance.ExecuteScalar(
                        $@"
SELECT pr.`sid`
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid
AND ro.`isGroup`
ORDER BY _lvl ASC
LIMIT 1",
                        new MySqlParameter("@sid", s.UID)) as string, out TzSecurityId groupSid))
                    {
                        groupSids.Add(groupSid);
                    }
                }

                // The local administrators group is a last resort. It applies only when no SID
                // resolved through the tables and that group was among the SIDs passed in.
                if (groupSids.IsNullOrEmpty() && sids.Contains(AccessControlTool.LocalAdminGroupSid))
                {
                    return new List<TzSecurityId>() { AccessControlTool.LocalAdminGroupSid };
                }
            }

            return groupSids;
        }

        /// <summary>
        /// Determines if the privileges table exists for the specified SID.
        /// </summary>
        /// <param name="sid">The SID to check for.</param>
        public static bool PrivilegeSetExists(TzSecurityId sid)
        {
            // Looks only at the default entry, the one with groupId 0, not at the hierarchy.
            return DBConnection.Instance.Connected && sid != null &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $"SELECT EXISTS (SELECT 1 FROM {PRIVILEGES_TABLE_NAME} WHERE `sid` = @sid && `groupId` = 0 LIMIT 1)",
                new MySqlParameter("@sid", sid.UID)));
        }

        /// <summary>
        /// Determines if the privileges table exists for the specified SID.
        /// </summary>
        /// <param name="sidString">The SID string to check for.</param>
        public static bool PrivilegeSetExists(string sidString)
        {
            return DBConnection.Instance.Connected && TzSecurityId.TryParse(sidString, out TzSecurityId sid) &&
                PrivilegeSetExists(sid);
        }

        /// <summary>
        /// Determines if the privileges table exists for the specified SIDs.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="sids">The SIDs to check for.</param>
        /// <returns><c>true</c> if a privilege entry exists for <b>any</b> of the given SIDs; otherwise, <c>false</c>.</returns>
        public static bool PrivilegeSetExists(int groupId, params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                // Matches in any group of the chain, including the start group, for any of the
                // SIDs.
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1
    FROM {PRIVILEGES_TABLE_NAME} AS pr
    JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
    JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
    WHERE pr.`sid` IN ({sidList})
    LIMIT 1)", sidParams));
            }

            return false;
        }

        /// <summary>
        /// Determines if the privileges table exists for the specified SIDs.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="sidStrings">The SID strings to check for.</param>
        /// <returns><c>true</c> if a privilege entry exists for <b>any</b> of the given SIDs; otherwise, <c>false</c>.</returns>
        public static bool PrivilegeSetExists(int groupId, params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings != null && sidStrings.Length > 0)
            {
                return PrivilegeSetExists(groupId, sidStrings.Select(s =>
                {
                    // Unparseable strings become null here. The TzSecurityId overload then filters
                    // them out.
                    TzSecurityId.TryParse(s, out TzSecurityId sid); return sid;
                }).ToArray());
            }

            return false;
        }

        /// <summary>
        /// Determines if the privileges table exists for the specified roles.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="roles">The roles to check for.</param>
        /// <returns><c>true</c> if a privilege entry exists for <b>any</b> of the given roles; otherwise, <c>false</c>.</returns>
        public static bool PrivilegeSetExists(int groupId, params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles != null && roles.Length > 0)
            {
                // Roles without a SID string are left out before conversion.
                return PrivilegeSetExists(groupId, roles.Where(r => r != null && !r.SidString.IsEmpty()).Select(r => r.GetSid()).ToArray());
            }
            return false;
        }

        /// <summary>
        /// Determines the existence of a privilege group by SID or group ID.
        /// </summary>
        /// <param name="sid">The security identifier.</param>
        /// <param name="groupId">The group identifier.</param>
        /// <returns><c>true</c> if the specified privilege group exists; otherwise, <c>false</c>.</returns>
        public static bool PrivilegeGroupExists(TzSecurityId sid, int groupId = 0)
        {
            return DBConnection.Instance.Connected && sid != null &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $@"
SELECT EXISTS (SELECT 1
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid
ORDER BY _lvl ASC
LIMIT 1)",
                new MySqlParameter("@sid", sid.UID)));
        }

        /// <summary>
        /// Determines if a group privilege exists for any of the role names given.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        /// <param name="roleNames">The role names.</param>
        /// <returns><c>true</c> if a group privilege is found; otherwise, <c>false</c>.</returns>
        public static bool GroupPrivilegeGroupExists(int groupId, params string[] roleNames)
        {
            if (DBConnection.Instance.Connected && roleNames != null && roleNames.Length > 0)
            {
                // Empty names are filtered out. If none remain, the IN list is empty.
                string nameList = InClauseParameters("inName", roleNames.Where(n => !n.IsEmpty()), out MySqlParameter[] nameParams);
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $@"
SELECT EXISTS (SELECT 1
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
WHERE ro.`isGroup` = 1
AND ro.`name` IN ({nameList})
ORDER BY _lvl ASC
LIMIT 1)", nameParams));
            }
            return false;
        }

        /// <summary>
        /// Reads privilege data from the given MySQL reader into a privilege mask list.
        /// </summary>
        public static bool ReadPrivilegeMaskList(MySqlDataReader reader, ref PrivilegeList privMask, bool closeReaderWhenDone = false)
        {
            try
            {
                if (reader.HasRows)
                {
                    string roleName = reader.GetStringOrDefault("name");
                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Full, "Invalid role name read from database.");
                        return false;
                    }
                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId sid))
                    {
                        Log.LogDebug(Level.Full, $"Unable to parse SID from database for \"{roleName}\".");
                        return false;
                    }

                    // The mask is created on the first valid row, so a caller passing null gets a
                    // new list back by ref.
                    if (privMask == null)
                    {
                        privMask = new PrivilegeList();
                    }

                    privMask.SidString = sid.UID;
                    privMask.GroupId = reader.GetIntOrDefault("groupId");

                    // Privileges are written in enum order before Grant is checked. A row with
                    // Grant off still leaves its earlier privileges in the mask, along with its
                    // SidString and GroupId.
                    foreach (Privilege priv in Enum.GetValues(typeof(Privilege)))
                    {
                        bool access = reader.GetBooleanOrDefault(priv.ToString());
                        privMask[priv] = access;

                        // If the Grant privilege is false, there's no need to continue the loop.
                        if (priv == Privilege.Grant && !access)
                        {
                            Log.LogDebug(Level.Full, $"{roleName} {{{privMask.SidString}}} access denied for group {privMask.GroupId}");
                            return false;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the privilege mask for a specific SID and group combination.
        /// </summary>
        /// <param name="sid">The SID of the user, computer, or group defined in an access role.</param>
        /// <param name="groupId">The group ID which to search. 0 is the default.</param>
        /// <param name="fullHierarchy">If <c>true</c>, all results will be in folder hierarchy order until a match is found.</param>
        /// <returns>The privilege mask, if an entry exists.</returns>
        public static PrivilegeList GetPrivilegeList(TzSecurityId sid, int groupId = 0, bool fullHierarchy = false)
        {
            if (DBConnection.Instance.Connected && sid != null)
            {
                StringBuilder queryBuilder = new StringBuilder(
$@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`");

                // Hierarchy lookup is used only for a positive group ID. Otherwise the exact (sid,
                // groupId) entry is read. @groupId is bound in both cases and is ignored by the
                // hierarchy form.
                if (groupId > 0 && fullHierarchy)
                {
                    queryBuilder.Append(
$@"
JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid");
                }
                else
                {
                    queryBuilder.Append(
$@"
WHERE pr.`sid` = @sid
AND `groupId` = @groupId");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      queryBuilder.ToString(),
                                      new MySqlParameter("@sid", sid.UID),
                                      new MySqlParameter("@groupId", groupId)))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        // Only the first row is used. A row with Grant off makes ReadPrivilegeList
                        // return null.
                        return ReadPrivilegeList(reader);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the privilege mask for a specific SID and group combination.
        /// </summary>
        /// <param name="sidString">The string format of a SID of the user, computer, or group defined in an access role.</param>
        /// <param name="groupId">The group ID which to search. 0 is the default.</param>
        /// <param name="fullHierarchy">If <c>true</c>, all results will be in folder hierarchy order until a match is found.</param>
        /// <returns>The privilege mask, if an entry exists.</returns>
        public static PrivilegeList GetPrivilegeList(string sidString, int groupId = 0, bool fullHierarchy = false)
        {
            if (DBConnection.Instance.Connected && !sidString.IsEmpty())
            {
                // The constructor is used instead of TryParse, so a malformed string is handled by
                // TzSecurityId, not here.
                return GetPrivilegeList(new TzSecurityId(sidString), groupId, fullHierarchy);
            }

            return null;
        }

        /// <summary>
        /// Builds an aggregate privilege list from all matching hierarchy-sorted roles.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="roles">The roles from which to build the aggregate profile.</param>
        /// <returns>An aggregated privilege list from hierarchy-sorted SID results.</returns>
        public static PrivilegeList GetPrivilegeMaskList(int groupId, params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles != null && roles.Length > 0)
            {
                return GetPrivilegeMaskList(groupId, roles.Select(r => r.GetSid()).ToArray());
            }
            return null;
        }

        /// <summary>
        /// Builds an aggregate privilege list from all matching hierarchy-sorted roles.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="sids">The SIDs of the roles from which to build the aggregate profile.</param>
        /// <returns>An aggregated privilege list from hierarchy-sorted SID results.</returns>
        public static PrivilegeList GetPrivilegeMaskList(int groupId, params TzSecurityId[] sids)
        {
            PrivilegeList result = null;
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                AccessControlSettings settings = GetSettings();
                // Settings are read on every call to pick the hierarchy option for the subquery.
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                // Get an aggregate of privileges from the group hierarchy.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
JOIN ({GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly)}) AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` IN ({sidList})
ORDER BY hi._lvl DESC", sidParams))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Rows arrive from the top of the chain down to the start group. Each
                            // row overwrites every privilege, so the entry nearest the group wins.
                            // The first row with Grant off stops the walk, and whatever was
                            // aggregated so far is kept.
                            if (!ReadPrivilegeMaskList(reader, ref result))
                            {
                                break;
                            }
                        }
                    }
                }

                // If there are no results, get the default privilege set. This is in case all privileges for every group is false.
                if (result.IsNullOrEmpty())
                {
                    // Reached only when the hierarchy pass produced no privileges. The groupId 0
                    // entries are the default set. The placeholder list and parameters are rebuilt
                    // for this second command instead of reusing the first set.
                    string defaultSidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] defaultSidParams);
                    // Get the default set of privileges.
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                        $@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
WHERE pr.`groupId` = 0
AND pr.`sid` IN ({defaultSidList})", defaultSidParams))
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!ReadPrivilegeMaskList(reader, ref result))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an aggregate privilege list from all matching hierarchy-sorted roles.
        /// </summary>
        /// <param name="groupId">The group ID being checked.</param>
        /// <param name="roleNames">The roles names from which to build the aggregate profile.</param>
        /// <returns>An aggregated privilege list from hierarchy-sorted SID results.</returns>
        public static PrivilegeList GetPrivilegeMaskList(int groupId, params string[] roleNames)
        {
            PrivilegeList result = null;
            if (DBConnection.Instance.Connected && roleNames != null && roleNames.Length > 0)
            {
                AccessControlSettings settings = GetSettings();
                string nameList = InClauseParameters("inName", roleNames.Where(n => !n.IsEmpty()), out MySqlParameter[] nameParams);
                // Get an aggregate of privileges from the group hierarchy.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
JOIN ({GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly)}) AS hi ON pr.`groupId` = hi._id
WHERE ro.`name` IN ({nameList})
ORDER BY hi._lvl DESC", nameParams))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (!ReadPrivilegeMaskList(reader, ref result))
                            {
                                break;
                            }
                        }
                    }
                }

                // If there are no results, get the default privilege set. This is in case all privileges for every group is false.
                if (result.IsNullOrEmpty())
                {
                    // Same default fallback as the SID overload, keyed by role name instead of
                    // SID.
                    string defaultNameList = InClauseParameters("inName", roleNames.Where(n => !n.IsEmpty()), out MySqlParameter[] defaultNameParams);
                    // Get the default set of privileges.
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                        $@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
WHERE pr.`groupId` = 0
AND ro.`name` IN ({defaultNameList})", defaultNameParams))
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                if (!ReadPrivilegeMaskList(reader, ref result))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the privilege group for a specific SID and group combination.
        /// </summary>
        /// <param name="sid">The SID of the user, computer, or group defined in an access role.</param>
        /// <param name="groupId">The group ID which to search. 0 is the default.</param>
        /// <param name="getParentIfNone">If <c>true</c>, and no results are found, all results will be in folder hierarchy order until a match is found.</param>
        /// <returns>The privilege group, if an entry exists.</returns>
        public static PrivilegeGroup GetPrivilegeGroup(TzSecurityId sid, int groupId = 0, bool getParentIfNone = false)
        {
            if (DBConnection.Instance.Connected && sid != null)
            {
                StringBuilder queryBuilder = new StringBuilder(
$@"
SELECT pr.*, ro.`domain`, ro.`name`, ro.`description`, ro.`isGroup`
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`");

                // Parent lookup is used only for a positive group ID. A group ID of 0 always reads
                // the default entry directly.
                if (groupId > 0 && getParentIfNone)
                {
                    queryBuilder.Append(
$@"
JOIN ({GroupHierarchySubQuery(groupId)}) AS hi ON pr.`groupId` = hi._id
WHERE pr.`sid` = @sid");
                }
                else
                {
                    queryBuilder.Append(
$@"
WHERE pr.`sid` = @sid
AND pr.`groupId` = @groupId");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      queryBuilder.ToString(),
                                      new MySqlParameter("@sid", sid.UID),
                                      new MySqlParameter("@groupId", groupId)))
                {
                    // The role SID comes from the row. The privilege columns are read by enum
                    // name, so every Privilege member must have a matching column.
                    if (reader.HasRows && reader.Read() && TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                    {
                        PrivilegeGroup mask = new PrivilegeGroup() { GroupId = reader.GetIntOrDefault("groupId") };
                        foreach (string priv in Enum.GetNames(typeof(Privilege)))
                        {
                            if (EnumHelper.TryParse(priv, out Privilege result))
                            {
                                mask[result] = reader.GetBooleanOrDefault(priv);
                            }
                        }

                        mask.RolePrincipal = new AccessRole(
                            roleSid.UID,
                            reader.GetStringOrDefault("domain"),
                            reader.GetStringOrDefault("name"),
                            reader.GetStringOrDefault("description"),
                            reader.GetBooleanOrDefault("isGroup"));

                        return mask;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the privilege group for a specific SID and group combination.
        /// </summary>
        /// <param name="sidString">The string format of a SID of the user, computer, or group defined in an access role.</param>
        /// <param name="groupId">The group ID which to search. 0 is the default.</param>
        /// <param name="getParentIfNone">If <c>true</c>, and no results are found, all results will be in folder hierarchy order until a match is found.</param>
        /// <returns>The privilege group, if an entry exists.</returns>
        public static PrivilegeGroup GetPrivilegeGroup(string sidString, int groupId = 0, bool getParentIfNone = false)
        {
            if (DBConnection.Instance.Connected && !sidString.IsEmpty())
            {
                return GetPrivilegeGroup(new TzSecurityId(sidString), groupId, getParentIfNone);
            }

            return null;
        }

        /// <summary>
        /// Gets the privilege list of every role and every group.
        /// </summary>
        /// <param name="groupId">The group ID at which to begin searching.</param>
        /// <param name="fullHierarchy">If <c>true</c>, all results for the group hierarchy will be retrieved.</param>
        /// <returns>A list of privilege groups for each role and group.</returns>
        public static List<PrivilegeGroup> GetAllPrivilegeGroups(int groupId = 0, bool fullHierarchy = false)
        {
            List<PrivilegeGroup> privs = new List<PrivilegeGroup>();
            if (DBConnection.Instance.Connected)
            {
                AccessControlSettings settings = GetSettings();
                StringBuilder queryBuilder = new StringBuilder(
$@"
SELECT pr.*, ro.`domain`, ro.`name`, ro.`description`, ro.`isGroup`
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`");

                // In hierarchy mode the group ID feeds only the subquery, and rows come top-down.
                // Otherwise only entries stored exactly at that group are returned.
                if (fullHierarchy)
                {
                    queryBuilder.Append(
$@"
JOIN ({GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly)}) AS hi ON pr.`groupId` = hi._id
ORDER BY hi._lvl DESC");
                }
                else
                {
                    queryBuilder.Append(
$@"
WHERE pr.`groupId` = @groupId");
                }

                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      queryBuilder.ToString(),
                                      new MySqlParameter("@groupId", groupId)))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            if (TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                            {
                                PrivilegeGroup mask = new PrivilegeGroup() { GroupId = reader.GetIntOrDefault("groupId") };
                                foreach (string priv in Enum.GetNames(typeof(Privilege)))
                                {
                                    if (EnumHelper.TryParse(priv, out Privilege result))
                                    {
                                        mask[result] = reader.GetBooleanOrDefault(priv);
                                    }
                                }

                                mask.RolePrincipal = new AccessRole(
                                    roleSid.UID,
                                    reader.GetStringOrDefault("domain"),
                                    reader.GetStringOrDefault("name"),
                                    reader.GetStringOrDefault("description"),
                                    reader.GetBooleanOrDefault("isGroup"));

                                privs.Add(mask);
                            }
                        }
                    }
                }
            }

            return privs;
        }

        /// <summary>
        /// Reads privilege data from the given MySQL reader into an object.
        /// </summary>
        public static PrivilegeList ReadPrivilegeList(MySqlDataReader reader, bool closeReaderWhenDone = false)
        {
            PrivilegeList result = null;
            try
            {
                if (reader.HasRows)
                {
                    string roleName = reader.GetStringOrDefault("name");
                    if (roleName.IsEmpty())
                    {
                        Log.LogDebug(Level.Full, "Invalid role name read from database.");
                        return null;
                    }
                    if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId sid))
                    {
                        Log.LogDebug(Level.Full, $"Unable to parse SID from database for \"{roleName}\".");
                        return null;
                    }

                    result = new PrivilegeList(
                        sid.UID,
                        reader.GetIntOrDefault("groupId"));

                    // Unlike ReadPrivilegeMaskList, Grant is tested before it is stored. A row
                    // with Grant off yields null rather than a partly filled list.
                    foreach (Privilege priv in Enum.GetValues(typeof(Privilege)))
                    {
                        bool access = reader.GetBooleanOrDefault(priv.ToString());

                        // If the Grant privilege is false, there's no need to continue the loop.
                        if (priv == Privilege.Grant && !access)
                        {
                            Log.LogDebug(Level.Full, $"{roleName} {{{result.SidString}}} access denied for group {result.GroupId}");
                            return null;
                        }

                        result[priv] = access;
                    }
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            finally
            {
                if (closeReaderWhenDone)
                {
                    reader.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the privilege list of every role and every group.
        /// </summary>
        /// <returns>A list of privilege lists for each role and group.</returns>
        public static List<PrivilegeList> GetAllPrivilegeLists()
        {
            List<PrivilegeList> privs = new List<PrivilegeList>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
$@"
SELECT ro.`name`, pr.*
FROM {PRIVILEGES_TABLE_NAME} AS pr
JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`"))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Entries with Grant off, an empty role name or an unparseable SID are
                            // left out of the list.
                            PrivilegeList priv = ReadPrivilegeList(reader);
                            if (priv != null)
                            {
                                privs.Add(priv);
                            }
                        }
                    }
                }
            }
            else
            {
                // Null means no connection. An empty list means there are no entries.
                return null;
            }

            return privs;
        }

        /// <summary>
        /// Determines if the roles table exists for the specified SID.
        /// </summary>
        /// <param name="sids">The SIDs to check for.</param>
        /// <returns><c>true</c> if a role entry exists for <b>any</b> of the given SIDs; otherwise, <c>false</c>.</returns>
        public static bool RoleExists(params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (SELECT 1 FROM {ROLES_TABLE_NAME}
WHERE `sid` IN ({sidList}) LIMIT 1)", sidParams));
            }

            return false;
        }

        /// <summary>
        /// Determines if the roles table exists for the specified SID.
        /// </summary>
        /// <param name="sidStrings">The SIDs strings to check for.</param>
        /// <returns><c>true</c> if a role entry exists for <b>any</b> of the given SIDs; otherwise, <c>false</c>.</returns>
        public static bool RoleExists(params string[] sidStrings)
        {
            if (DBConnection.Instance.Connected && sidStrings != null && sidStrings.Length > 0)
            {
                return RoleExists(sidStrings.Select(s =>
                {
                    TzSecurityId.TryParse(s, out TzSecurityId sid); return sid;
                }).ToArray());
            }

            return false;
        }

        /// <summary>
        /// Determines if the roles table exists for the specified roles.
        /// </summary>
        /// <param name="roles">The roles to check for.</param>
        /// <returns><c>true</c> if a role entry exists for <b>any</b> of the given roles; otherwise, <c>false</c>.</returns>
        public static bool RoleExists(params AccessRole[] roles)
        {
            if (DBConnection.Instance.Connected && roles != null && roles.Length > 0)
            {
                return RoleExists(roles.Where(r => r != null).Select(r => r.GetSid()).ToArray());
            }
            return false;
        }

        /// <summary>
        /// Determines if the roles table has a matching role.
        /// </summary>
        /// <param name="domain">The domain name of the role.</param>
        /// <param name="name">The name of the role.</param>
        /// <param name="groupRole">If <c>true</c>, the role will be checked for group properties too.</param>
        public static bool RoleExists(string domain, string name, bool groupRole = true)
        {
            if (DBConnection.Instance.Connected && !name.IsEmpty())
            {
                StringBuilder queryBuilder = new StringBuilder(
$@"
SELECT EXISTS (
    SELECT 1 FROM access_roles
    WHERE `domain` = @domain
    AND `name` = @name");
                if (groupRole)
                {
                    queryBuilder.Append(@"
    AND `isGroup` = @isGroup");
                }
                queryBuilder.Append($@"
    LIMIT 1)");

                // When groupRole is false, isGroup is not filtered at all. A NULL domain never
                // equals @domain in SQL.
                return System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(queryBuilder.ToString(),
                    new MySqlParameter("@domain", domain),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@isGroup", groupRole)
                    ));
            }
            return false;
        }

        /// <summary>
        /// Determines if Access Control is configured in the database.
        /// </summary>
        /// <returns><c>true</c> if Access Control is configured; otherwise, <c>false</c>.</returns>
        public static bool TablesExist()
        {
            return DBConnection.Instance.TableExists(PRIVILEGES_TABLE_NAME) && DBConnection.Instance.TableExists(ROLES_TABLE_NAME);
        }

        /// <summary>
        /// Determines if the Access Control tables have data.
        /// </summary>
        public static bool IsPopulated()
        {
            // True only when both tables have at least one row.
            return System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $"SELECT EXISTS (SELECT 1 FROM {ROLES_TABLE_NAME} LIMIT 1) AND EXISTS (SELECT 1 FROM {PRIVILEGES_TABLE_NAME} LIMIT 1)"));
        }

        /// <summary>
        /// Attempts to remove all tables relative to Access Control.
        /// </summary>
        /// <returns><c>true</c> if the tables are removed; otherwise, <c>false</c>.</returns>
        public static bool DropTables()
        {
            try
            {
                // Evaluation stops early. The privileges table is dropped only when dropping the
                // roles table reports success.
                return DBConnection.Instance.DropTable(ROLES_TABLE_NAME) && DBConnection.Instance.DropTable(PRIVILEGES_TABLE_NAME);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
                throw ex;
            }
        }

        /// <summary>
        /// Determines if Access Control settings are present in the database.
        /// </summary>
        /// <returns><c>true</c> if settings are present; otherwise, <c>false</c>.</returns>
        public static bool HasSettings()
        {
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $"SELECT EXISTS (SELECT 1 FROM {SETTINGS_TABLE_NAME} LIMIT 1)"));
        }

        /// <summary>
        /// Gets the settings stored in the database.
        /// </summary>
        /// <returns>The settings as an object, if found.</returns>
        public static AccessControlSettings GetSettings()
        {
            AccessControlSettings settings = new AccessControlSettings();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                                      $"SELECT * FROM {SETTINGS_TABLE_NAME}"))
                {
                    if (reader.HasRows)
                    {
                        List<PropertyInfo> propInfo = settings.GetType().GetProperties().ToList();
                        while (reader.Read())
                        {
                            string valName = reader.GetStringOrDefault("name");
                            if (!valName.IsEmpty())
                            {
                                // Names match case-insensitively. Stored names with no matching
                                // property are ignored.
                                PropertyInfo p = propInfo.Find(prop => prop.Name.Equals(valName, StringComparison.OrdinalIgnoreCase));
                                if (p != null)
                                {
                                    string pVal = reader.GetStringOrDefault("value");
                                    if (p.PropertyType == typeof(string))
                                    {
                                        p.SetValue(settings, pVal);
                                    }
                                    else if (p.PropertyType.Implements(typeof(IEnumerable<string>)))
                                    {
                                        // Values that fail to parse leave the property at its
                                        // default. For bool, a numeric value counts as true when
                                        // it is above 0. For example, "1" is true and "0" is
                                        // false.
                                        p.SetValue(settings, pVal.CsvStringToStringList());
                                    }
                                    else if (p.PropertyType == typeof(int))
                                    {
                                        if (int.TryParse(pVal, out var i))
                                        {
                                            p.SetValue(settings, i);
                                        }
                                    }
                                    else if (p.PropertyType == typeof(uint))
                                    {
                                        if (uint.TryParse(pVal, out var i))
                                        {
                                            p.SetValue(settings, i);
                                        }
                                    }
                                    else if (p.PropertyType == typeof(long))
                                    {
                                        if (long.TryParse(pVal, out var i))
                                        {
                                            p.SetValue(settings, i);
                                        }
                                    }
                                    else if (p.PropertyType == typeof(ulong))
                                    {
                                        if (ulong.TryParse(pVal, out var i))
                                        {
                                            p.SetValue(settings, i);
                                        }
                                    }
                                    else if (p.PropertyType == typeof(bool))
                                    {
                                        if (pVal.IsNumeric())
                                        {
                                            if (int.TryParse(pVal, out var i))
                                            {
                                                p.SetValue(settings, i > 0);
                                            }
                                        }
                                        else if (bool.TryParse(pVal, out var b))
                                        {
                                            p.SetValue(settings, b);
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
        /// Determines if a SID has system administrator access.
        /// </summary>
        /// <param name="sids">The SIDs to check access against.</param>
        /// <returns><c>true</c> if one of the SIDs represents an administrator; otherwise, <c>false</c>.</returns>
        public static bool IsMgrAdministrator(params TzSecurityId[] sids)
        {
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                // Membership is by the fixed SID or by the fixed role name. LIKE without wildcards
                // matches the name exactly, under the column's collation.
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS (
    SELECT 1
    FROM (
        SELECT *
        FROM {ROLES_TABLE_NAME}
        WHERE `sid` = 'S-1-5-32-544'
        OR `name` LIKE 'telveNia Manager Administrators') AS ro
    WHERE ro.`sid` IN ({sidList})
    LIMIT 1)", sidParams));
            }
            return false;
        }

        /// <summary>
        /// Determines if one of the given SIDs has the highest privileges in the given group hierarchy.
        /// </summary>
        /// <param name="groupId">The group ID which to search. 0 is the default.</param>
        /// <param name="sids">The SIDs of the user, computer, or group defined in an access role.</param>
        /// <returns><c>true</c> if the <see cref="Privilege.Grant"/> is permitted; otherwise, <c>false</c>.</returns>
        public static bool HasAccess(int groupId, params TzSecurityId[] sids)
        {
            bool grant = false;
            if (DBConnection.Instance.Connected && sids != null && sids.Length > 0)
            {
                AccessControlSettings settings = GetSettings();
                // An administrator changes only the hierarchy argument, not the sort order. That
                // argument is not used by GroupHierarchySubQuery.
                bool isAdmin = IsMgrAdministrator(sids);
                string sidList = InClauseParameters("inSid", sids.Where(s => s != null).Select(s => s.UID), out MySqlParameter[] sidParams);
                // The hierarchy is LEFT JOINed, so every level of the chain appears even without a
                // privilege row. The walk runs nearest-group-first by default and top-down when
                // ExplicitAccessOnly is set. The first readable row with Grant off returns false
                // at once. Otherwise the last row read decides the result.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT hi._id AS `groupId`, pr.`sid`, ro.`name`, pr.`{Privilege.Grant}`
FROM ({GroupHierarchySubQuery(groupId, settings.ExplicitAccessOnly && !isAdmin)}) AS hi
LEFT JOIN {PRIVILEGES_TABLE_NAME} AS pr ON hi._id = pr.groupId
LEFT JOIN {ROLES_TABLE_NAME} AS ro ON pr.`sid` = ro.`sid`
WHERE ro.`sid` IS NULL OR ro.`sid` IN ({sidList})
ORDER BY _lvl {(settings.ExplicitAccessOnly ? "DESC" : "ASC")}", sidParams))
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            // Rows whose second column, the privilege SID, is NULL are
                            // skipped.
                            if (!reader.IsDBNull(1))
                            {
                                // A row with an unparseable SID or an empty role name ends the
                                // walk and denies access. Such a row is not skipped.
                                if (!TzSecurityId.TryParse(reader.GetStringOrDefault("sid"), out TzSecurityId roleSid))
                                {
                                    Log.LogDebug(Level.Full, "Unable to parse SID from database.");
                                    grant = false;
                                    break;
                                }
                                else if (reader.GetStringOrDefault("name").IsEmpty())
                                {
                                    Log.LogDebug(Level.Full, "Invalid role name read from database.");
                                    grant = false;
                                    break;
                                }

                                grant = reader.GetBooleanOrDefault(Privilege.Grant.ToString());

                                // If the Grant privilege is false, there's no need to continue the loop.
                                if (!grant)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // If there are no results, fall back to whether any of the roles exist.
                if (groupId == 0 && !grant && !settings.ExplicitAccessOnly)
                {
                    return RoleExists(sids);
                }
            }

            return grant;
        }

        /// <summary>
        /// Gets a list of entries for the access control audit log.
        /// </summary>
        public static List<AclAuditLogEntry> GetAclAuditLog()
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT * FROM {AUDIT_LOG_TABLE_NAME}
ORDER BY `dml_timestamp` ASC"))
                {
                    // Returns null, not an empty list, when the log has no rows or there is no
                    // connection.
                    if (reader.HasRows)
                    {
                        List<AclAuditLogEntry> result = new List<AclAuditLogEntry>();
                        while (reader.Read())
                        {
                            AclAuditLogEntry e = new AclAuditLogEntry
                            {
                                TimeStamp = reader.GetDateTime("dml_timestamp"),
                                RoleSid = reader.GetStringOrDefault("role_sid"),
                                Action = (AclAuditAction)Enum.Parse(typeof(AclAuditAction), reader.GetStringOrDefault("dml_type")),
                                Actor = reader.GetStringOrDefault("dml_created_by"),
                                DataDiffJsonString = reader.GetStringOrDefault("data_diff")
                            };

                            if (!string.IsNullOrWhiteSpace(reader.GetStringOrDefault("tname")))
                            {
                                string type = reader.GetStringOrDefault("tname");
                                // Any other table name maps to Invalid. A blank name leaves
                                // ObjectType at its default.
                                e.ObjectType = (type.Equals(ROLES_TABLE_NAME)) ? AclAuditObjectType.Role :
                                                             (type.Equals(PRIVILEGES_TABLE_NAME)) ? AclAuditObjectType.Privilege :
                                                                              AclAuditObjectType.Invalid;
                            }

                            try
                            {
                                // Privilege diffs carry role_name. Role diffs carry name and
                                // domain, but an update diff holds only the changed fields and may
                                // lack them. JSON that is missing or fails to parse leaves
                                // RoleName unset instead of dropping the entry.
                                JObject obj = JObject.Parse(e.DataDiffJsonString);
                                var roleNameJson = obj.GetValue("role_name");
                                if (roleNameJson != null)
                                {
                                    e.RoleName = roleNameJson.Value<string>();
                                }
                                else
                                {
                                    var roleName = obj.GetValue("name")?.Value<string>() ?? "";
                                    var domain = obj.GetValue("domain")?.Value<string>() ?? "";
                                    if (!string.IsNullOrWhiteSpace(roleName))
                                    {
                                        e.RoleName = (!string.IsNullOrWhiteSpace(domain) ? domain + "\\" : "") + roleName;
                                    }
                                }
                            }
                            catch { }

                            result.Add(e);
                        }

                        return result;
                    }
                }
            }
            return null;
        }
    }
}
