/*
 * Stores and fetches XML configuration values in the MySQL table xmlregdata, one row per value,
 * keyed by a config object id and a path. Init has to succeed first: it creates or upgrades the
 * table, rewrites paths into full form, moves rows from the legacy xmlregkey hierarchy onto config
 * object ids, and sets the Initialized flag and size limit that the read, write and delete methods
 * check. Reads find a row either by exact path or by a key path plus value name split out by
 * XmlConfigRegKey.RxKeyPath. Writes use REPLACE on the (keyid, path) unique key. The sync methods
 * compare stored MD5 hashes with a client's manifest so they return only values the client lacks.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    public class DAOXmlRegistry
    {
        /// <summary>
        /// Size limit for the `value` column as reported by GetColumnMaxLength. It starts at -1
        /// (unknown), is set by Init, and is fetched again lazily by SetValue while it is zero or
        /// below. When it stays at zero or below, no size check is applied.
        /// </summary>
        public static long MAX_VALUE_LENGTH = -1;

        private const string REG_KEY_TABLE_NAME = "xmlregkey";
        private const string REG_VALUE_TABLE_NAME = "xmlregdata";
        /// <summary>
        /// Value name used whenever a lookup or write has an empty name, so "a/b/" with no value
        /// name matches a row named config.xml.
        /// </summary>
        private const string DEFAULT_VALUE_NAME = "config.xml";
        private const string XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME = "GetXmlRegKeyDescendants";
        private const string XML_REG_KEY_PATH_SQL_FUNC_NAME = "GetXmlRegKeyPath";

        /// <summary>
        /// Set to true only at the end of a successful Init. Until then the lookups return null,
        /// false or an empty list, and the writes do nothing.
        /// </summary>
        public static bool Initialized { get; private set; }
        public static string KeyPathHierarchySubQuery(int keyId, bool includeRoot = false, bool descending = true)
        {
            var queryBuilder = new StringBuilder($@"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM {REG_KEY_TABLE_NAME} WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {keyId}, @l := 0) AS vars,
        {REG_KEY_TABLE_NAME}");

            // When the root is excluded, rows are kept only while @r is non-zero, which cuts off
            // the walk once it reaches a parent id of 0.
            if (!includeRoot)
            {
                queryBuilder.Append(@"
    WHERE @r <> 0");
            }

            // GROUP BY _pid collapses the repeated rows produced after the walk runs out of
            // parents. DESC puts the highest level, nearest the root, first.
            queryBuilder.Append(@"
    GROUP BY _pid
    ORDER BY _lvl "+ (descending ? "DESC" : "ASC") +@"
");

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Returns false after logging any exception thrown by the schema or migration steps.
        /// Initialized then stays false, so the rest of the class stays inactive.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // A fresh table already has the full-path layout and the (keyid, path) key, so
                // only an existing table needs the upgrade steps in the else branch.
                if (!DBConnection.Instance.TableExists(REG_VALUE_TABLE_NAME))
                {
                    ServerLog.LogDebug("Creating `xmlregdata` database table...");
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `xmlregdata` (
    `keyid` INT NOT NULL,
    `name` VARCHAR(260) NOT NULL DEFAULT '',
    `path` VARCHAR(512) NOT NULL DEFAULT '',
    `md5` VARCHAR(50) NULL DEFAULT NULL,
    `value` MEDIUMTEXT NOT NULL,
    UNIQUE KEY `keyid_path` (`keyid`, `path`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;");
                    Brimelio.Manager.Logging.ServerLog.LogMessage("Successfully create `xmlregdata` database table.");
                }
                else
                {
                    // Brings each column of an existing table in line with the types, nullability
                    // and defaults of the CREATE TABLE statement above.
                    DBConnection.Instance.VerifyColumn(REG_VALUE_TABLE_NAME, "keyid", "INT", true);
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "name", "VARCHAR(260)", true, "''", "keyid");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "path", "VARCHAR(512)", true, "''", "name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "md5", "VARCHAR(50)", false, "NULL", "path");
                    DBConnection.Instance.VerifyColumn(REG_VALUE_TABLE_NAME, "value", "MEDIUMTEXT", true, "md5");
                    // The old uniqueness on (keyid, name) is replaced by (keyid, path), so one key
                    // can hold several values with the same name under different paths.
                    if (DBConnection.Instance.KeyExists(REG_VALUE_TABLE_NAME, "keyid_name"))
                    {
                        DBConnection.Instance.DropKey(REG_VALUE_TABLE_NAME, "keyid_name");
                    }

                    if (!DBConnection.Instance.KeyExists(REG_VALUE_TABLE_NAME, "keyid_path"))
                    {
                        DBConnection.Instance.AddUniqueKey(REG_VALUE_TABLE_NAME, "keyid_path", new string[] { "keyid", "path" });
                    }

                    // Runs after the new key exists and rewrites short paths into "path/name"
                    // form, which the path-based lookups and REPLACE rely on.
                    UpdateFullPathValues();
                }

                // Read only after the table is known to exist. SetValue compares this limit
                // against the UTF-16 byte count of a value.
                MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");
                ServerLog.LogDebug($"MAX_VALUE_LENGTH: {MAX_VALUE_LENGTH}");

                // The legacy key table is only ever migrated and dropped here. A missing
                // descendants function leaves it in place (see MigrateAndDropXmlRegKeyTable).
                if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME))
                {
                    MigrateAndDropXmlRegKeyTable();
                }

                // Both stored functions read xmlregkey, so they are dropped after the migration
                // step rather than before it.
                DBConnection.Instance.DropFunction(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME);
                DBConnection.Instance.DropFunction(XML_REG_KEY_PATH_SQL_FUNC_NAME);

                Initialized = true;
                return true;
            }
            catch(Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        /// <summary>
        /// Runs only when both the legacy table and GetXmlRegKeyDescendants exist, because the
        /// descendant walk depends on that function. Without the function the table is neither
        /// migrated nor dropped. Paths are left as they are; only keyid changes.
        /// </summary>
        public static void MigrateAndDropXmlRegKeyTable()
        {
            if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME) &&
                DBConnection.Instance.FunctionExists(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME))
            {
                // For each config object, finds its legacy key by the name "{id}" or by its UID.
                // Only the first matching row is used.
                foreach (var obj in DAOXmlConfigObject.GetAllObjects())
                {
                    int oldXmlRegKeyId = -1;
                    var migrationKeyReader = DBConnection.Instance.ExecuteReader(@"SELECT `id` FROM xmlregkey WHERE `name` = @objid OR `name` = @uid",
                        new MySqlParameter("@objid", "{" + obj.Id + "}"), new MySqlParameter("@uid", obj.UID));
                    using (migrationKeyReader)
                    {
                        if (migrationKeyReader.HasRows && migrationKeyReader.Read())
                        {
                            oldXmlRegKeyId = migrationKeyReader.GetIntOrDefault(0);
                        }
                    }

                    // Gathers the old key and all of its descendants, then moves their values onto
                    // the object id. For example, old key 12 named "{5}" with children 13 and 14
                    // gives UPDATE ... SET `keyid` = 5 WHERE `keyid` IN (12,13,14).
                    if (oldXmlRegKeyId > 0)
                    {
                        var subKeyIdList = new List<int>() { oldXmlRegKeyId };
                        // Each scanned xmlregkey row calls the function once, and the function
                        // returns the next descendant in depth-first order. @start_with marks the
                        // root so the walk stops there, and @id becoming NULL ends the WHERE
                        // condition. The number of results is bounded by the row count of
                        // xmlregkey.
                        using (var reader = DBConnection.Instance.ExecuteReader($@"
SELECT GetXmlRegKeyDescendants(`id`) AS keyid
FROM (SELECT  @start_with := @rootid,
              @id := @start_with,
              @lvl := 0) AS vars, xmlregkey
WHERE @id IS NOT NULL", new MySqlParameter("@rootid", oldXmlRegKeyId)))
                        {
                            if (reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    var keyId = reader.GetIntOrDefault(0);
                                    // The function can return NULL once the walk is done. Only
                                    // positive ids are kept, so ending rows are not added to the
                                    // IN list.
                                    if (keyId > 0)
                                    {
                                        subKeyIdList.Add(keyId);
                                    }
                                }
                            }
                        }

                        DBConnection.Instance.ExecuteCommand($"UPDATE {REG_VALUE_TABLE_NAME} SET `keyid` = {obj.Id} WHERE `keyid` IN ({subKeyIdList.StringJoin(",")})");
                    }
                }

                // The table is dropped only after every config object has been processed.
                DBConnection.Instance.DropTable(REG_KEY_TABLE_NAME);
            }
        }

        public static void CreateXmlRegKeyDescendantsSqlFunc()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME))
                {
                    ServerLog.LogDebug("Creating `GetXmlRegKeyDescendants` stored procedure...");
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS `GetXmlRegKeyDescendants`;

CREATE FUNCTION `GetXmlRegKeyDescendants` (value INT) RETURNS INT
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
		FROM xmlregkey
		WHERE `pid` = _pid
		AND `id` > _id;

        IF @id IS NOT NULL OR _pid = @start_with THEN
            SET @lvl = @lvl + 1;
            RETURN @id;
        END IF;

        SET @lvl := @lvl - 1;

        SELECT `id`, `pid`
		INTO _id, _pid
		FROM xmlregkey
		WHERE `id` = _pid;
	END LOOP;
END");
                    ServerLog.LogMessage("Successfully create `GetXmlRegKeyDescendants` stored procedure.");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Installs a function that builds a key's path by walking parent links upward and
        /// prefixing each name with "/". A key whose parent is not positive contributes no name, so
        /// for root 1, child 2 "settings" and grandchild 3 "ui", the result for 3 is
        /// "settings/ui/". A NULL parent becomes -1, which ends the loop. Errors are logged, not
        /// thrown.
        /// </summary>
        public static void CreateXmlRegKeyPathSqlFunc()
        {
            try
            {
                if (!DBConnection.Instance.FunctionExists(XML_REG_KEY_PATH_SQL_FUNC_NAME))
                {
                    ServerLog.LogDebug("Creating `GetXmlRegKeyPath` stored procedure...");
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS `GetXmlRegKeyPath`;

CREATE FUNCTION `GetXmlRegKeyPath` (keyID INT) RETURNS VARCHAR(1024)
DETERMINISTIC
READS SQL DATA
BEGIN
	DECLARE _ret VARCHAR(1024);
	DECLARE _name VARCHAR(255);
	DECLARE _sep CHAR(1);
	DECLARE _id INT;

	SET _ret = '';
	SET _name = '';
	SET _sep = '/';
	SET _id = keyID;
	WHILE _id > 0 DO
		SELECT IFNULL(`pid`,-1), `name`
		INTO _id, _name
		FROM (SELECT `pid`, `name` FROM xmlregkey WHERE `id` = _id) A;

		IF _id > 0 THEN
			SET _ret = CONCAT(_name,_sep,_ret);
		END IF;
	END WHILE;
	RETURN _ret;
END");
                    ServerLog.LogMessage("Successfully create `GetXmlRegKeyPath` stored procedure.");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
        }

        /// <summary>
        /// Fills empty paths from the legacy hierarchy through GetXmlRegKeyPath. It can only run
        /// while xmlregkey and that function still exist, and Init drops both.
        /// </summary>
        public static void UpdateEmptyPathValues()
        {
            if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME) &&
                DBConnection.Instance.StoredProcedureExists(XML_REG_KEY_PATH_SQL_FUNC_NAME))
            {
                // The cheap EXISTS probe avoids running a full-table UPDATE when there is nothing
                // to fill.
                var existsScalar = DBConnection.Instance.ExecuteScalar(@"SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `path` IS NULL OR `path` = '' LIMIT 1)");
                if (!Convert.DBNull.Equals(existsScalar) && Convert.ToBoolean(existsScalar))
                {
                    var rowsAffected = DBConnection.Instance.ExecuteCommand(@"
UPDATE xmlregdata
SET `path` = (SELECT GetXmlRegKeyPath(`keyid`))
WHERE `path` IS NULL OR `path` = ''");
                    ServerLog.LogDebug(Logging.Level.Debug4, $"Updated {rowsAffected} rows from {REG_VALUE_TABLE_NAME} where path values were empty.");
                }
            }
        }

        public static void UpdateFullPathValues()
        {
            if (DBConnection.Instance.TableExists(REG_VALUE_TABLE_NAME))
            {
                // Rows whose path already ends in ".xml", or in "/" followed by the name, count as
                // migrated. For example, a path
                // "a/b" with the name "config.xml" becomes "a/b/config.xml".
                var existsScalar = DBConnection.Instance.ExecuteScalar(@"SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `path` NOT LIKE '%.xml' AND RIGHT(`path`, CHAR_LENGTH(`name`) + 1) <> CONCAT('/', `name`) LIMIT 1)");
                if (!Convert.DBNull.Equals(existsScalar) && Convert.ToBoolean(existsScalar))
                {
                    // Copies the rows to change into a temporary table first, so the UPDATE joins
                    // against the old keyid, name and path values instead of reading xmlregdata
                    // while it rewrites it. Rows with a NULL path are skipped because `path` IS
                    // NOT NULL is required, and an empty result of CONCAT is never written.
                    var rowsAffected = DBConnection.Instance.ExecuteCommand(@"
DROP TEMPORARY TABLE IF EXISTS tmp;
CREATE TEMPORARY TABLE tmp
	SELECT `keyid`, `name`, `path`, CONCAT(`path`,'/',`name`) AS fullpath
	FROM xmlregdata
	WHERE `path` IS NOT NULL && `path` NOT LIKE '%.xml' && RIGHT(`path`, CHAR_LENGTH(`name`) + 1) <> CONCAT('/', `name`);

UPDATE xmlregdata AS og
JOIN tmp ON og.`keyid` = tmp.`keyid` AND og.`name` = tmp.`name` AND og.`path` = tmp.`path`
SET og.`path` = tmp.`fullpath`
WHERE tmp.`fullpath` IS NOT NULL AND tmp.`fullpath` != '';

DROP TEMPORARY TABLE IF EXISTS tmp;");
                    ServerLog.LogDebug(Logging.Level.Debug4, $"Updated {rowsAffected} rows from {REG_VALUE_TABLE_NAME} where path values were empty.");
                }
            }
        }

        /// <summary>
        /// Fills missing hashes with MySQL's MD5 of the stored value. The manifest comparisons in
        /// GetAllValues cannot match rows whose hash is NULL.
        /// </summary>
        public static void UpdateEmptyMd5Values()
        {
            var existsScalar = DBConnection.Instance.ExecuteScalar(@"SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `md5` IS NULL OR `md5` = '' LIMIT 1)");
            if (!Convert.DBNull.Equals(existsScalar) && Convert.ToBoolean(existsScalar))
            {
                var rowsAffected = DBConnection.Instance.ExecuteCommand(@"
UPDATE xmlregdata
SET `md5` = (SELECT MD5(`value`))
WHERE `md5` IS NULL OR `md5` = ''");
                ServerLog.LogDebug(Logging.Level.Debug4, $"Updated {rowsAffected} rows from {REG_VALUE_TABLE_NAME} where MD5 values were empty.");
            }
        }

        /// <summary>
        /// Checks only for an exact path match, unlike GetXmlRegValue, which also accepts the key
        /// path plus value name form. A null or empty path returns false without a query.
        /// </summary>
        public static bool ValueExists(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected && !path.IsEmpty())
            {
                var existsScalar = DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `keyid` = @keyid AND `path` = @path LIMIT 1)",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@path", path));
                if (!Convert.DBNull.Equals(existsScalar))
                {
                    return Convert.ToBoolean(existsScalar);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the class is not initialized or not connected, when the path fails
        /// RxKeyPath, when keyid is not positive, or when no row matches. The WHERE clause accepts
        /// either the full path or a row stored with the key path and value name. There is no ORDER
        /// BY, so if both forms exist, which one is read is not defined.
        /// </summary>
        public static XmlConfigRegKey GetXmlRegValue(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                Match keyMatch = XmlConfigRegKey.RxKeyPath.Match(path);
                if (keyMatch.Success)
                {
                    string keyPath = keyMatch.Groups["keyPath"].Value;
                    string valueName = keyMatch.Groups["valueName"].Value;
                    if (keyid > 0)
                    {
                        var regValueReader = DBConnection.Instance.ExecuteReader(@"
SELECT * FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", valueName.IsEmpty() ? DEFAULT_VALUE_NAME : valueName));
                        using (regValueReader)
                        {
                            if (regValueReader.HasRows && regValueReader.Read())
                            {
                                return new XmlConfigRegKey(keyid,
                                        regValueReader.GetStringOrDefault("path", ""),
                                        regValueReader.GetStringOrDefault("name", ""),
                                        regValueReader.GetStringOrDefault("value", ""),
                                        regValueReader.GetStringOrDefault("md5", ""));
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same two-form match as GetXmlRegValue but selects only `value`, a NOT NULL
        /// column, so GetString(0) reads it directly.
        /// </summary>
        public static string GetXmlRegValueString(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                Match keyMatch = XmlConfigRegKey.RxKeyPath.Match(path);
                if (keyMatch.Success)
                {
                    string keyPath = keyMatch.Groups["keyPath"].Value;
                    string valueName = keyMatch.Groups["valueName"].Value;
                    if (keyid > 0)
                    {
                        var regValueReader = DBConnection.Instance.ExecuteReader(@"
SELECT `value` FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", valueName.IsEmpty() ? DEFAULT_VALUE_NAME : valueName));
                        using (regValueReader)
                        {
                            if (regValueReader.HasRows && regValueReader.Read())
                            {
                                return regValueReader.GetString(0);
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Makes one query per path. Missing or empty values are left out, so the result's
        /// positions do not line up with keyPaths. The method returns null for a null or empty
        /// keyPaths array but an empty list when nothing is found.
        /// </summary>
        public static List<string> GetXmlRegValueStrings(int keyid, params string[] keyPaths)
        {
            if (Initialized && DBConnection.Instance.Connected && keyPaths != null && keyPaths.Length > 0)
            {
                List<string> regValueList = new List<string>();
                for (int i = 0; i < keyPaths.Length; ++i)
                {
                    string regValue = GetXmlRegValueString(keyid, keyPaths[i]);
                    if (!regValue.IsEmpty())
                    {
                        regValueList.Add(regValue);
                    }
                }
                return regValueList;
            }
            return null;
        }

        /// <summary>
        /// Uses the same lookup rules as GetXmlRegValue. It returns "" when the row exists with a
        /// NULL md5, and null when no row matches.
        /// </summary>
        public static string GetMd5Hash(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                Match keyMatch = XmlConfigRegKey.RxKeyPath.Match(path);
                if (keyMatch.Success)
                {
                    string keyPath = keyMatch.Groups["keyPath"].Value;
                    string valueName = keyMatch.Groups["valueName"].Value;
                    if (keyid > 0)
                    {
                        var regValueReader = DBConnection.Instance.ExecuteReader(@"
SELECT `md5` FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", valueName.IsEmpty() ? DEFAULT_VALUE_NAME : valueName));
                        using (regValueReader)
                        {
                            if (regValueReader.HasRows && regValueReader.Read())
                            {
                                return regValueReader.GetStringOrDefault("md5", "");
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// REPLACE deletes any row with the same (keyid, path) before inserting, so a second write
        /// to a path overwrites the whole row, including its name. The path comes from
        /// obj.FullPath.
        /// </summary>
        public static void SetValue(XmlConfigRegKey obj)
        {
            if (Initialized && DBConnection.Instance.Connected && obj != null && obj.KeyId > 0)
            {
                if (MAX_VALUE_LENGTH <= 0)
                {
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");
                }

                // The limit is checked against the UTF-16 byte count, two bytes per character for
                // most text, so a 10-character value counts as 20. A value whose count reaches the
                // limit is logged and skipped.
                var byteCount = Encoding.Unicode.GetByteCount(obj.Value);
                if (MAX_VALUE_LENGTH > 0 && byteCount >= MAX_VALUE_LENGTH)
                {
                    ServerLog.LogError($"Unable to store RegValue \"{obj.ValueName}\". Byte count {byteCount} is too large for field ({MAX_VALUE_LENGTH}).");
                    return;
                }

                DBConnection.Instance.ExecuteCommand(@"REPLACE INTO xmlregdata SET `keyid` = @keyid, `name` = @name, `path` = @path, `value` = @value, `md5` = @md5",
                    new MySqlParameter("@keyid", obj.KeyId),
                    new MySqlParameter("@name", obj.ValueName.IsEmpty() ? DEFAULT_VALUE_NAME : obj.ValueName),
                    new MySqlParameter("@path", obj.FullPath),
                    new MySqlParameter("@value", obj.Value),
                    new MySqlParameter("@md5",  obj.Md5Hash.IsEmpty() ? obj.UpdateMd5() : obj.Md5Hash));
            }
        }

        /// <summary>
        /// Unlike the object overload, this one removes every carriage return first, so "a\r\nb" is
        /// stored as "a\nb". The size check and the computed hash then both use the stripped text.
        /// A null value is stored as an empty string.
        /// </summary>
        public static void SetValue(int keyid, string name, string path, string value, string md5 = null)
        {
            if (Initialized && DBConnection.Instance.Connected && keyid > 0)
            {
                if (value != null)
                {
                    value = value.Replace("\r", string.Empty);
                }

                if (MAX_VALUE_LENGTH <= 0)
                {
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");
                }

                value = value ?? string.Empty;
                var byteCount = Encoding.Unicode.GetByteCount(value);
                if (MAX_VALUE_LENGTH > 0 && byteCount >= MAX_VALUE_LENGTH)
                {
                    ServerLog.LogError($"Unable to store RegValue \"{name}\". Byte count {byteCount} is too large for field ({MAX_VALUE_LENGTH}).");
                    return;
                }

                DBConnection.Instance.ExecuteCommand(@"REPLACE INTO xmlregdata SET `keyid` = @keyid, `name` = @name, `path` = @path, `value` = @value, `md5` = @md5",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@name", name.IsEmpty() ? DEFAULT_VALUE_NAME : name),
                    new MySqlParameter("@path", path),
                    new MySqlParameter("@value", value),
                    new MySqlParameter("@md5", md5.IsEmpty() ? MD5Helper.CalcMD5Hash(value) : md5));
            }
        }

        /// <summary>
        /// Removes every value of the key. keyid is inserted as an integer literal, and there is no
        /// positive-id check here.
        /// </summary>
        public static void DeleteValues(int keyid)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid}");
            }
        }

        public static void DeleteValue(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                // "*" means all values of the key. It is checked before the pattern match and the
                // keyid > 0 test, so it deletes even for a non-positive keyid.
                if (path.Equals("*"))
                {
                    DeleteValues(keyid);
                    return;
                }

                Match keyMatch = XmlConfigRegKey.RxKeyPath.Match(path);
                if (keyMatch.Success)
                {
                    string keyPath = keyMatch.Groups["keyPath"].Value;
                    string valueName = keyMatch.Groups["valueName"].Value;
                    if (keyid > 0)
                    {
                        // Uses the same two-form match as the lookups, so either the full-path row
                        // or the key path and name row is removed.
                        DBConnection.Instance.ExecuteCommand(@"
DELETE FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", valueName.IsEmpty() ? DEFAULT_VALUE_NAME : valueName));
                    }
                }
            }
        }

        public static bool HasValues(int keyid)
        {
            // Short-circuits to false without a query when the class is not initialized or not
            // connected.
            return Initialized && DBConnection.Instance.Connected && Convert.ToBoolean(
                DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid} LIMIT 1)"));
        }

        public static List<string> EnumerateValues(int keyid)
        {
            var subKeys = new List<string>();
            if (Initialized && DBConnection.Instance.Connected)
            {
                var reader = DBConnection.Instance.ExecuteReader($"SELECT `path` FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid} ORDER BY `path`");
                using (reader)
                {
                    if (reader.HasRows)
                    {
                        // Reading stops at the first NULL path, so no later rows are added after
                        // one.
                        while (reader.Read() && !reader.IsDBNull(0))
                        {
                            subKeys.Add(reader.GetString(0));
                        }
                    }
                }
            }
            return subKeys;
        }

        /// <summary>
        /// Returns the key's values, each tagged with its parent object's type and name through an
        /// inner join with xmlconfigobject. A key with no matching object returns nothing. With a
        /// manifest, rows whose hash the client already lists are excluded in SQL. Only rows whose
        /// path matches a manifest key are then kept. For example, manifest {"a/config.xml": "abc"}
        /// returns a/config.xml if its stored hash is "def", not if it is "abc".
        /// </summary>
        public static List<XmlConfigRegKey> GetAllValues(int keyId, Dictionary<string, string> md5Manifest = null)
        {
            var xmlRegKeyList = new List<XmlConfigRegKey>();

            if (Initialized && DBConnection.Instance.Connected && keyId > 0)
            {
                // The '' placeholder keeps NOT IN valid SQL when no hashes are supplied. Rows with
                // an empty md5 are then excluded. Rows with a NULL md5 are never returned, because
                // NULL NOT IN (...) is not true.
                string md5HashList = "''";
                var queryParams = new List<MySqlParameter> { new MySqlParameter("@keyid", keyId) };
                if (md5Manifest != null && md5Manifest.Count > 0)
                {
                    // Empty hashes are dropped, and each remaining one becomes its own parameter
                    // @md5_0, @md5_1 and so on, so the IN list is never built from raw text.
                    var md5Values = md5Manifest.Values
                        .Where(s => !s.IsEmpty())
                        .ToList();
                    for (int i = 0; i < md5Values.Count; ++i)
                    {
                        queryParams.Add(new MySqlParameter("@md5_" + i, md5Values[i]));
                    }
                    md5HashList = md5Values.Select((s, i) => "@md5_" + i).StringJoin(",");
                    if (md5HashList.IsEmpty())
                        md5HashList = "''";
                }

                var regValueReader = DBConnection.Instance.ExecuteReader(@"
SELECT rg.*, og.`type` AS objType, og.`name` AS objName FROM xmlregdata AS rg
JOIN xmlconfigobject AS og
ON rg.`keyid` = og.`id`
WHERE rg.`keyid` = @keyid
AND rg.`md5` NOT IN (" + md5HashList +@")
ORDER BY `path`",
                    queryParams.ToArray());
                using (regValueReader)
                {
                    if (regValueReader.HasRows)
                    {
                        while (regValueReader.Read())
                        {
                            var regKeyValue = new XmlConfigRegKey(keyId,
                                regValueReader.GetStringOrDefault("path", ""),
                                regValueReader.GetStringOrDefault("name", ""),
                                regValueReader.GetStringOrDefault("value", ""),
                                regValueReader.GetStringOrDefault("md5", ""))
                            {
                                ParentType = (XmlConfigObjectType)regValueReader.GetIntOrDefault("objType"),
                                ParentName = regValueReader.GetStringOrDefault("objName", "")
                            };

                            // A non-null but empty manifest leaves no keys to match, so the result
                            // is an empty list.
                            if (md5Manifest == null)
                            {
                                xmlRegKeyList.Add(regKeyValue);
                            }
                            else if (md5Manifest.Keys.Any(k => k.EqualsIgnoreCase(regKeyValue.FullPath) ||
                                // If the manifest key contains the path or parent path (such as the UID being appended to it)
                                (regKeyValue.IsConn && k.StartsWith(regKeyValue.ConnParentKeyPath, StringComparison.OrdinalIgnoreCase))))
                            {
                                xmlRegKeyList.Add(regKeyValue);
                            }
                        }
                    }
                }
            }

            return xmlRegKeyList;
        }

        /// <summary>
        /// Resolves tcid to a config object id and returns the values the client needs, judged
        /// against its manifest. When the manifest lists any "/connections/" entry, all values are
        /// fetched unfiltered so the full connection set is available. Otherwise GetAllValues
        /// applies the manifest directly. clearConns is false unless that branch below sets it.
        /// </summary>
        public static List<XmlConfigRegKey> GetClientConfigValues(string tcid, out bool clearConns, Dictionary<string, string> md5Manifest = null)
        {
            clearConns = false;
            var xmlRegKeyList = new List<XmlConfigRegKey>();
            if (Initialized && DBConnection.Instance.Connected && !tcid.IsEmpty())
            {
                bool manContainsConns = md5Manifest != null && md5Manifest.Keys.Any(k => k.Contains("/connections/"));
                var rootId = DAOXmlConfigObject.FindConfigObjectId(tcid);
                if (rootId > 0)
                {
                    xmlRegKeyList = GetAllValues(rootId, manContainsConns ? null : md5Manifest);

                    if (md5Manifest != null)
                    {
                        // If any connection entry in the manifest has a hash that no server value
                        // carries, for example the client lists "x/connections/c1.xml" with "h1"
                        // while the server holds "h2", the client's connections are out of date.
                        // clearConns is set, and connection and connectionmanager values are kept
                        // even when their hash is known.
                        if (md5Manifest.Any(kvp => kvp.Key.Contains("/connections/") &&
                            !xmlRegKeyList.Any(v => v.Md5Hash.Equals(kvp.Value))))
                        {
                            clearConns = true;
                            xmlRegKeyList.RemoveAll(v => md5Manifest.Values.Contains(v.Md5Hash) && !v.IsConn && !v.FullPath.Contains("/connectionmanager/"));
                        }
                        else
                        {
                            // No stale connection was found, so everything the client already has
                            // by hash is removed.
                            xmlRegKeyList.RemoveAll(v => md5Manifest.Values.Contains(v.Md5Hash));
                        }
                    }
                }
            }
            return xmlRegKeyList;
        }

        /// <summary>
        /// Merges the values of several config objects into one set keyed by FullPath. A later uid
        /// in the list replaces an earlier one's value for the same exact path. The manifest
        /// filtering follows the same connection rules as GetClientConfigValues, applied after the
        /// merge.
        /// </summary>
        public static List<XmlConfigRegKey> GetAggregateConfigValues(List<string> uidList, out bool clearConns, Dictionary<string, string> md5Manifest = null)
        {
            clearConns = false;
            var valueMap = new Dictionary<string, XmlConfigRegKey>();
            if (Initialized && DBConnection.Instance.Connected && uidList != null && uidList.Count > 0)
            {
                bool manContainsConns = md5Manifest != null && md5Manifest.Keys.Any(k => k.Contains("/connections/"));
                foreach (var uid in uidList)
                {
                    var id = DAOXmlConfigObject.FindConfigObjectId(uid);
                    if (id > 0)
                    {
                        // Inside this loop uidList.Count is above zero, so GetAllValues always
                        // receives a null manifest and every value is fetched. Hash filtering
                        // happens only after the merge.
                        var configValues = GetAllValues(id, manContainsConns || uidList.Count > 0 ? null : md5Manifest);
                        foreach (var v in configValues)
                        {
                            valueMap[v.FullPath] = v;
                        }
                    }
                }

                if (md5Manifest != null)
                {
                    if (md5Manifest.Any(kvp => kvp.Key.Contains("/connections/") &&
                            !valueMap.Values.Any(v => v.Md5Hash.Equals(kvp.Value))))
                    {
                        clearConns = true;
                        // Keeps values whose hash the client lacks, plus every connection and
                        // connectionmanager value, so the client can rebuild its connections after
                        // clearing them.
                        return valueMap.Values.Where(v => v != null && (!md5Manifest.Values.Contains(v.Md5Hash) || v.IsConn ||
                            v.FullPath.Contains("/connectionmanager/"))).ToList() ?? new List<XmlConfigRegKey>();
                    }
                    else
                    {
                        return valueMap.Values.Where(v => v != null && !md5Manifest.Values.Contains(v.Md5Hash)).ToList() ?? new List<XmlConfigRegKey>();
                    }
                }
            }
            // With no manifest, every merged value is returned.
            return valueMap.Values.Where(v => v != null).ToList();
        }

        /// <summary>
        /// Copies all of srcRootId's values onto dstRootId. It stages them in a temporary table,
        /// rewrites keyid there, and writes them back with REPLACE. Destination rows with the same
        /// path are overwritten, and other destination rows remain. The method returns true when
        /// ExecuteCommand reports more than zero affected rows.
        /// </summary>
        public static bool DuplicateValues(int srcRootId, int dstRootId, params string[] pathExclusions)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                if (pathExclusions != null && pathExclusions.Length > 0)
                {
                    var exclusionParams = new List<MySqlParameter>
                    {
                        new MySqlParameter("@srcRootId", srcRootId),
                        new MySqlParameter("@dstRootId", dstRootId)
                    };
                    for (int i = 0; i < pathExclusions.Length; ++i)
                    {
                        // Each excluded path becomes its own parameter, and a null entry is
                        // matched as an empty string, so excluded paths are compared exactly.
                        exclusionParams.Add(new MySqlParameter("@exclPath" + i, pathExclusions[i] ?? string.Empty));
                    }

                    return DBConnection.Instance.ExecuteCommand($@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
    SELECT * FROM xmlregdata
    WHERE `keyid` = @srcRootId
    AND `path` NOT IN ({pathExclusions.Select((p, i) => "@exclPath" + i).StringJoin(",")});

UPDATE tmp SET `keyid` = @dstRootId WHERE `keyid` = @srcRootId;

REPLACE INTO xmlregdata
    SELECT * FROM tmp
    WHERE `keyid` = @dstRootId;

DROP TEMPORARY TABLE IF EXISTS tmp;",
                    exclusionParams.ToArray()) > 0;
                }

                // Without exclusions, every row of the source key is copied.
                return DBConnection.Instance.ExecuteCommand(@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
    SELECT * FROM xmlregdata
    WHERE `keyid` = @srcRootId;

UPDATE tmp SET `keyid` = @dstRootId WHERE `keyid` = @srcRootId;

REPLACE INTO xmlregdata
    SELECT * FROM tmp
    WHERE `keyid` = @dstRootId;

DROP TEMPORARY TABLE IF EXISTS tmp;",
                    new MySqlParameter("@srcRootId", srcRootId),
                    new MySqlParameter("@dstRootId", dstRootId)) > 0;
            }
            return false;
        }
    }
}
