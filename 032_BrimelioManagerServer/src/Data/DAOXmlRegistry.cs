/*
 * Keeps XML configuration values in the MySQL table `xmlregdata`, one row per key id and
 * slash-separated path, with each value's MD5 hash stored beside it. Init creates or checks that
 * table's schema and reads the value column's size limit. It then moves rows from the older
 * `xmlregkey` hierarchy onto config object ids and drops that table and its two helper SQL
 * functions, and only on success does it set Initialized, which the read, write and delete methods
 * check first. Lookups split a path with XmlConfigRegKey.RxKeyPath and match either the full path
 * or a key path plus value name. The client and aggregate queries compare rows against a caller's
 * manifest of path-to-hash entries, so only values whose hash the caller lacks come back.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Every member is static, so Initialized and MAX_VALUE_LENGTH are shared by all callers in the
    /// process, and every query goes through DBConnection.Instance.
    /// </summary>
    public class DAOXmlRegistry
    {
        /// <summary>
        /// A value of -1 or 0 means the `value` column's limit is not yet known; Init reads it, and
        /// both SetValue overloads read it again while it is still not positive, comparing it with
        /// a UTF-16 byte count.
        /// </summary>
        public static long MAX_VALUE_LENGTH = -1;

        /// <summary>
        /// The legacy hierarchy table, whose `id`, `pid` and `name` columns are read by the
        /// migration and the two SQL functions below; Init drops it once its rows are moved.
        /// </summary>
        private const string REG_KEY_TABLE_NAME = "xmlregkey";
        private const string REG_VALUE_TABLE_NAME = "xmlregdata";

        /// <summary>
        /// Used as the row name whenever a caller or a parsed path gives no value name, both when
        /// writing and when matching rows by key path and name.
        /// </summary>
        private const string DEFAULT_VALUE_NAME = "config.xml";

        /// <summary>
        /// Init drops both functions after migration, so the Create methods only matter for code
        /// that runs before that point.
        /// </summary>
        private const string XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME = "GetXmlRegKeyDescendants";
        private const string XML_REG_KEY_PATH_SQL_FUNC_NAME = "GetXmlRegKeyPath";

        /// <summary>
        /// Set only by a successful Init; while false, the lookup and write methods return null,
        /// false, empty results or do nothing.
        /// </summary>
        public static bool Initialized { get; private set; }

        public static string KeyPathHierarchySubQuery(int keyId, bool includeRoot = false, bool descending = true)
        {
            // Each produced row reports the current @r as _id, then moves @r to that key's `pid`
            // and raises @l by one, so _lvl 1 is the starting key and higher levels are its
            // ancestors.
            StringBuilder bld = new StringBuilder($@"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM {REG_KEY_TABLE_NAME} WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {keyId}, @l := 0) AS vars,
        {REG_KEY_TABLE_NAME}");

            // Without the root, rows stop once @r has reached the 0 parent id that marks the top
            // of the hierarchy.
            if (!includeRoot)
                bld.Append(@"
    WHERE @r <> 0");

            // Grouping on _pid merges the repeated rows left after the walk stops advancing;
            // ordering by _lvl descending lists the topmost ancestor first, and ascending lists
            // the starting key first.
            bld.Append(@"
    GROUP BY _pid
    ORDER BY _lvl " + (descending ? "DESC" : "ASC") + @"
");

            return bld.ToString();
        }

        /// <summary>
        /// Any exception is logged and turns into a false return, leaving Initialized as it was.
        /// The order matters: migration needs GetXmlRegKeyDescendants, so the functions are dropped
        /// only after it. If that function is already missing, migration is skipped and `xmlregkey`
        /// stays.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // A new table gets the composite primary key (keyid, path), which is what lets the
                // REPLACE statements in SetValue and DuplicateValues overwrite one row per path.
                if (!DBConnection.Instance.TableExists(REG_VALUE_TABLE_NAME))
                {
                    ServerLog.LogDebug(@"Creating `xmlregdata` database table...");

                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `xmlregdata` (
	`keyid` INT NOT NULL,
	`name` VARCHAR(260) NOT NULL DEFAULT '',
	`path` VARCHAR(512) NOT NULL DEFAULT '',
	`md5` VARCHAR(50) NULL DEFAULT NULL,
	`value` MEDIUMTEXT NOT NULL,
    PRIMARY KEY `keyid_path` (`keyid`, `path`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");

                    ServerLog.LogMessage(@"Successfully create `xmlregdata` database table.");
                }
                else
                {
                    // An existing table is checked column by column in table order, each with its
                    // type, nullability, default and preceding column.
                    DBConnection.Instance.VerifyTableEngine(REG_VALUE_TABLE_NAME, "InnoDB");
                    DBConnection.Instance.VerifyColumn(REG_VALUE_TABLE_NAME, "keyid", "INT", notNull: true);
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "name", "VARCHAR(260)", notNull: true, defaultValue: "''", precedingColumn: "keyid");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "path", "VARCHAR(512)", notNull: true, defaultValue: "''", precedingColumn: "name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(REG_VALUE_TABLE_NAME, "md5", "VARCHAR(50)", notNull: false, defaultValue: "NULL", precedingColumn: "path");
                    DBConnection.Instance.VerifyColumn(REG_VALUE_TABLE_NAME, "value", "MEDIUMTEXT", notNull: true, precedingColumn: "md5");

                    // Secondary indexes named keyid_name or keyid_path are dropped before the
                    // primary key on (keyid, path) is checked, so only that key governs
                    // uniqueness.
                    if (DBConnection.Instance.IndexExists(REG_VALUE_TABLE_NAME, "keyid_name"))
                        DBConnection.Instance.DropIndex(REG_VALUE_TABLE_NAME, "keyid_name");

                    if (DBConnection.Instance.IndexExists(REG_VALUE_TABLE_NAME, "keyid_path"))
                        DBConnection.Instance.DropIndex(REG_VALUE_TABLE_NAME, "keyid_path");
                    
                    DBConnection.Instance.VerifyPrimaryKey(REG_VALUE_TABLE_NAME, new[] { "keyid", "path" });
                }

                // verify
                MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");
                ServerLog.LogDebug($"MAX_VALUE_LENGTH: {MAX_VALUE_LENGTH}");

                // migrate `xmlregkey` and drop
                if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME))
                    MigrateAndDropXmlRegKeyTable();

                // drop functions
                DBConnection.Instance.DropFunction(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME);
                // Dropped on every successful Init, after the migration above has had its chance
                // to use them.
                DBConnection.Instance.DropFunction(XML_REG_KEY_PATH_SQL_FUNC_NAME);

                // The assignment yields true, so Initialized and the return value are set
                // together.
                return Initialized = true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// For each config object it finds the `xmlregkey` row named after the object's id in
        /// braces or its UID. It collects that key and all its descendants and reassigns their
        /// `xmlregdata` rows to the object's id. It then drops `xmlregkey`, and does nothing at all
        /// unless both the table and the descendants function exist.
        /// </summary>
        public static void MigrateAndDropXmlRegKeyTable()
        {
            /* Migrate rows from `xmlregdata` using `keyid` values from `xmlregkey` to `xmlconfigobject` */

            if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME) &&
                DBConnection.Instance.FunctionExists(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME))
            {
                // The whole object list is loaded up front, and each object then costs one or two
                // queries plus one UPDATE.
                var objects = DAOXmlConfigObject.GetAllObjects();

                foreach (var obj in objects)
                {
                    // -1 marks "no matching key"; an object with id 42 is looked up under the name
                    // "{42}" or under its UID.
                    int rootKeyId = -1;

                    using (var reader = DBConnection.Instance.ExecuteReader(
                        @"SELECT `id` FROM xmlregkey WHERE `name` = @objid OR `name` = @uid",
                        new MySqlParameter("@objid", "{" + obj.Id.ToString() + "}"),
                        new MySqlParameter("@uid", obj.UID)))
                    {
                        // Only the first matching row is used if both name forms match different
                        // keys.
                        if (reader != null && reader.HasRows && reader.Read())
                        {
                            rootKeyId = reader.GetIntOrDefault(0, -1);
                        }
                    }

                    // Objects with no legacy key are skipped, and rows under unmatched keys keep
                    // their old keyid when the key table is dropped.
                    if (rootKeyId > 0)
                    {
                        // The root is put in the list first so rows stored directly on the root
                        // key are moved as well as those on its descendants.
                        List<int> keyChildIds = new List<int>() { rootKeyId };

                        // The derived table seeds @start_with and @id with the root and @lvl with
                        // 0, and each scanned row of `xmlregkey` calls the function once to
                        // advance @id to the next descendant. Once it is exhausted, the remaining
                        // calls return NULL.
                        using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT GetXmlRegKeyDescendants(`id`) AS keyid
FROM (SELECT  @start_with := @rootid,
              @id := @start_with,
              @lvl := 0) AS vars, xmlregkey
WHERE @id IS NOT NULL",
                            new MySqlParameter("@rootid", rootKeyId)))
                        {
                            if (reader != null && reader.HasRows)
                            {
                                while (reader.Read())
                                {
                                    // NULL results after the walk ends read as -1 and are dropped
                                    // by the check below; the ints are then joined into the IN
                                    // list of the UPDATE.
                                    int childKeyId = reader.GetIntOrDefault(0, -1);

                                    if (childKeyId > 0)
                                        keyChildIds.Add(childKeyId);
                                }
                            }
                        }

                        // migrate
                        DBConnection.Instance.ExecuteCommand($@"UPDATE {REG_VALUE_TABLE_NAME} SET `keyid` = {obj.Id} WHERE `keyid` IN ({keyChildIds.StringJoin(",")})");
                    }
                }

                // drop
                DBConnection.Instance.DropTable(REG_KEY_TABLE_NAME);
            }
        }

        public static void CreateXmlRegKeyDescendantsSqlFunc()
        {
            // When modifying this function remember to also DROP and CREATE 'GetXmlRegKeyDescendants'
            // so that the newer function code overwrites the older.

            try
            {
                if (!DBConnection.Instance.FunctionExists(XML_REG_KEY_DESCENDANTS_SQL_FUNC_NAME))
                {
                    ServerLog.LogDebug($@"Creating `GetXmlRegKeyDescendants` stored procedure...");

                    // The DROP and CREATE are sent as one multi-statement command; the CONTINUE
                    // HANDLER sets @id to NULL when a SELECT finds no row, which ends the walk
                    // instead of raising an error.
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

                    ServerLog.LogMessage(@"Successfully create `GetXmlRegKeyDescendants` stored procedure.");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Creates the function only when absent and logs and swallows errors. The function climbs
        /// `pid` links from keyID and puts each key's name and a slash in front of the text built
        /// so far, excluding the topmost key. Example: key 3 "c" under 2 "b" under 1 "a" (pid 0)
        /// gives "b/c/".
        /// </summary>
        public static void CreateXmlRegKeyPathSqlFunc()
        {
            // When modifying this function remember to also DROP and CREATE 'GetXmlRegKeyPath'
            // so that the newer function code overwrites the older.

            try
            {
                if (!DBConnection.Instance.FunctionExists(XML_REG_KEY_PATH_SQL_FUNC_NAME))
                {
                    ServerLog.LogDebug($@"Creating `GetXmlRegKeyPath` stored procedure...");

                    // IFNULL turns a NULL `pid` into -1, so a key without a parent ends the loop
                    // just like a 0 parent does.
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

                    ServerLog.LogMessage(@"Successfully create `GetXmlRegKeyPath` stored procedure.");
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Fills empty or NULL `path` values from the legacy key hierarchy. It runs only while
        /// `xmlregkey` and the path function both exist, so it does nothing once Init has dropped
        /// them.
        /// </summary>
        public static void UpdateEmptyPathValues()
        {
            /* Verify empty `path`s and update them */

            if (DBConnection.Instance.TableExists(REG_KEY_TABLE_NAME) &&
                DBConnection.Instance.StoredProcedureExists(XML_REG_KEY_PATH_SQL_FUNC_NAME))
            {
                object val = DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `path` IS NULL OR `path` = '' LIMIT 1)");

                // EXISTS yields 1 or 0, so the UPDATE runs only when at least one row needs it.
                if (!DBNull.Value.Equals(val) && Convert.ToBoolean(val))
                {
                    int c = DBConnection.Instance.ExecuteCommand(@"
UPDATE xmlregdata
SET `path` = (SELECT GetXmlRegKeyPath(`keyid`))
WHERE `path` IS NULL OR `path` = ''");

                    ServerLog.LogDebug(Level.ECHO, $"Updated {c} rows from {REG_VALUE_TABLE_NAME} where path values were empty.");
                }
            }
        }

        /// <summary>
        /// Turns stored paths that do not yet end in ".xml" into full paths by appending "/" and
        /// the row's name. Example: path "a/b" with name "config.xml" becomes "a/b/config.xml", and
        /// an empty path becomes "/config.xml".
        /// </summary>
        public static void UpdateFullPathValues()
        {
            /* Verify not-empty `path`s and update them to include file `name` */

            if (DBConnection.Instance.TableExists(REG_VALUE_TABLE_NAME))
            {
                object val = DBConnection.Instance.ExecuteScalar_ST(
                    "SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `path` NOT LIKE '%.xml' LIMIT 1)");

                if (!DBNull.Value.Equals(val) && Convert.ToBoolean(val))
                {
                    // The temporary table snapshots the old (keyid, name, path) of every affected
                    // row, and the UPDATE joins back on all three, so each row receives the full
                    // path computed from its own old values.
                    int c = DBConnection.Instance.ExecuteCommand_ST(@"
DROP TEMPORARY TABLE IF EXISTS tmp;
CREATE TEMPORARY TABLE tmp
	SELECT `keyid`, `name`, `path`, CONCAT(`path`,'/',`name`) AS fullpath
	FROM xmlregdata
	WHERE `path` IS NOT NULL && `path` NOT LIKE '%.xml';

UPDATE xmlregdata AS og
JOIN tmp ON og.`keyid` = tmp.`keyid` AND og.`name` = tmp.`name` AND og.`path` = tmp.`path`
SET og.`path` = tmp.`fullpath`
WHERE tmp.`fullpath` IS NOT NULL AND tmp.`fullpath` != '';

DROP TEMPORARY TABLE IF EXISTS tmp;");

                    ServerLog.LogDebug(Level.ECHO, $"Updated {c} rows from {REG_VALUE_TABLE_NAME} where path values were empty.");
                }
            }
        }

        /// <summary>
        /// Fills missing hashes with MySQL's MD5 of the stored value. Unlike the lookups, it does
        /// not check Initialized.
        /// </summary>
        public static void UpdateEmptyMd5Values()
        {
            /* Verify empty `md5`s and calculate them */

            object val = DBConnection.Instance.ExecuteScalar(
                "SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `md5` IS NULL OR `md5` = '' LIMIT 1)");

            if (!DBNull.Value.Equals(val) && Convert.ToBoolean(val))
            {
                int c = DBConnection.Instance.ExecuteCommand(@"
UPDATE xmlregdata
SET `md5` = (SELECT MD5(`value`))
WHERE `md5` IS NULL OR `md5` = ''");

                ServerLog.LogDebug(Level.ECHO, $"Updated {c} rows from {REG_VALUE_TABLE_NAME} where MD5 values were empty.");
            }
        }

        /// <summary>
        /// Matches only the exact stored path, without the key-path-and-name alternative used by
        /// GetXmlRegValue, and returns false when not initialized, when the path is empty or when
        /// the scalar is NULL.
        /// </summary>
        public static bool ValueExists(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected && !path.IsEmpty())
            {
                object val = DBConnection.Instance.ExecuteScalar(
                    @"SELECT EXISTS (SELECT 1 FROM xmlregdata WHERE `keyid` = @keyid AND `path` = @path LIMIT 1)",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@path", path));

                if (!DBNull.Value.Equals(val))
                {
                    return Convert.ToBoolean(val);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first row whose path equals the given path, or whose path is the parsed key
        /// path and whose name is the parsed value name. It returns null if the regex fails, keyid
        /// is not positive or no row matches.
        /// </summary>
        public static XmlConfigRegKey GetXmlRegValue(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                // Example: if the groups give keyPath "a/b" and an empty valueName, the second
                // branch looks for path "a/b" with name "config.xml".
                Match m = XmlConfigRegKey.RxKeyPath.Match(path);

                if (m.Success)
                {
                    string keyPath = m.Groups["keyPath"].Value;
                    string valueName = m.Groups["valueName"].Value;

                    // The regex runs even when keyid is invalid; a keyid of 0 or less still ends
                    // in a null return.
                    if (keyid > 0)
                    {
                        using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(@"
SELECT * FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", !valueName.IsEmpty() ? valueName : DEFAULT_VALUE_NAME)))
                        {
                            if (reader != null && reader.HasRows && reader.Read())
                            {
                                return new XmlConfigRegKey(
                                    keyid,
                                    reader.GetStringOrDefault("path"),
                                    reader.GetStringOrDefault("name"),
                                    reader.GetStringOrDefault("value"),
                                    reader.GetStringOrDefault("md5"));
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same matching as GetXmlRegValue but reads only the `value` column, returning
        /// null on any miss.
        /// </summary>
        public static string GetXmlRegValueString(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                Match m = XmlConfigRegKey.RxKeyPath.Match(path);

                if (m.Success)
                {
                    string keyPath = m.Groups["keyPath"].Value;
                    string valueName = m.Groups["valueName"].Value;

                    if (keyid > 0)
                    {
                        using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(@"
SELECT `value` FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", !valueName.IsEmpty() ? valueName : DEFAULT_VALUE_NAME)))
                        {
                            if (reader != null && reader.HasRows && reader.Read())
                            {
                                return reader.GetString(0);
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up each path in turn and keeps the non-empty values in the order given. It returns
        /// null when there are no paths or when not initialized, and an empty list when no path
        /// yields a value.
        /// </summary>
        public static List<string> GetXmlRegValueStrings(int keyid, params string[] keyPaths)
        {
            if (Initialized && DBConnection.Instance.Connected &&
                keyPaths != null && keyPaths.Length > 0)
            {
                List<string> retList = new List<string>();

                for (int i = 0; i < keyPaths.Length; i++)
                {
                    string val = GetXmlRegValueString(keyid, keyPaths[i]);

                    // Paths that are missing or stored with an empty value are both skipped, so
                    // list positions do not line up with keyPaths.
                    if (!val.IsEmpty())
                    {
                        retList.Add(val);
                    }
                }

                return retList;
            }

            return null;
        }

        /// <summary>
        /// Uses the same matching as GetXmlRegValue and returns the stored hash, which may itself
        /// be null.
        /// </summary>
        public static string GetMd5Hash(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                Match m = XmlConfigRegKey.RxKeyPath.Match(path);

                if (m.Success)
                {
                    string keyPath = m.Groups["keyPath"].Value;
                    string valueName = m.Groups["valueName"].Value;

                    if (keyid > 0)
                    {
                        using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(@"
SELECT `md5` FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", !valueName.IsEmpty() ? valueName : DEFAULT_VALUE_NAME)))
                        {
                            if (reader != null && reader.HasRows && reader.Read())
                            {
                                return reader.GetStringOrDefault("md5");
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Writes one value for obj.KeyId at obj.FullPath, replacing any row with the same (keyid,
        /// path) primary key. A keyid of 0 or less, a null object, or a missing initialization
        /// makes it do nothing.
        /// </summary>
        public static void SetValue(XmlConfigRegKey obj)
        {
            if (Initialized && DBConnection.Instance.Connected && obj != null && obj.KeyId > 0)
            {
                // verify `value` field length
                if (MAX_VALUE_LENGTH <= 0)
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");

                // Size is measured in UTF-16 bytes, two per ordinary character. With a limit of
                // 1000, a 500-character value counts 1000 and is rejected because the test is
                // greater-or-equal.
                int count = Encoding.Unicode.GetByteCount(obj.Value);

                // A limit that is still not positive after the reload disables the check; a
                // rejected value is only logged, and nothing is written.
                if (MAX_VALUE_LENGTH > 0 && count >= MAX_VALUE_LENGTH)
                {
                    ServerLog.LogError($"Unable to store RegValue \"{obj.ValueName}\". Byte count {count} is too large for field ({MAX_VALUE_LENGTH}).");
                    return;
                }

                // When the object carries no hash, obj.UpdateMd5() supplies the one stored.
                DBConnection.Instance.ExecuteCommand(
                    @"REPLACE INTO xmlregdata SET `keyid` = @keyid, `name` = @name, `path` = @path, `value` = @value, `md5` = @md5",
                    new MySqlParameter("@keyid", obj.KeyId),
                    new MySqlParameter("@name", !obj.ValueName.IsEmpty() ? obj.ValueName : DEFAULT_VALUE_NAME),
                    new MySqlParameter("@path", obj.FullPath),
                    new MySqlParameter("@value", obj.Value),
                    new MySqlParameter("@md5", !obj.Md5Hash.IsEmpty() ? obj.Md5Hash : obj.UpdateMd5()));
            }
        }

        /// <summary>
        /// Same write as the object overload, but it strips carriage returns first, so "a\r\nb" is
        /// stored, measured and hashed as "a\nb". A null value is stored as an empty string.
        /// </summary>
        public static void SetValue(int keyid, string name, string path, string value, string md5 = null)
        {
            if (Initialized && DBConnection.Instance.Connected && keyid > 0)
            {
                if (value != null)
                {
                    value = value.Replace("\r", String.Empty);
                }

                // verify `value` field length
                if (MAX_VALUE_LENGTH <= 0)
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(REG_VALUE_TABLE_NAME, "value");

                // The null-to-empty step comes before the byte count and the hash, so both work on
                // the exact text stored.
                value = value ?? String.Empty;
                int count = Encoding.Unicode.GetByteCount(value);

                if (MAX_VALUE_LENGTH > 0 && count >= MAX_VALUE_LENGTH)
                {
                    ServerLog.LogError($"Unable to store RegValue \"{name}\". Byte count {count} is too large for field ({MAX_VALUE_LENGTH}).");
                    return;
                }

                DBConnection.Instance.ExecuteCommand(
                    @"REPLACE INTO xmlregdata SET `keyid` = @keyid, `name` = @name, `path` = @path, `value` = @value, `md5` = @md5",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@name", !name.IsEmpty() ? name : DEFAULT_VALUE_NAME),
                    new MySqlParameter("@path", path),
                    new MySqlParameter("@value", value),
                    new MySqlParameter("@md5", !md5.IsEmpty() ? md5 : MD5Helper.CalcMD5Hash(value)));
            }
        }

        /// <summary>
        /// Removes every row under the key with no keyid range check; the int is interpolated
        /// directly into the statement.
        /// </summary>
        public static void DeleteValues(int keyid)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                // delete for keyid
                DBConnection.Instance.ExecuteCommand($@"DELETE FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid}");
            }
        }

        /// <summary>
        /// The path "*" deletes every value under the key. Otherwise it deletes the rows
        /// GetXmlRegValue would match, which can be both a full-path row and a key-path-and-name
        /// row in one statement.
        /// </summary>
        public static void DeleteValue(int keyid, string path)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                if (path.Equals("*"))
                {
                    DeleteValues(keyid);
                    return;
                }

                Match m = XmlConfigRegKey.RxKeyPath.Match(path);

                if (m.Success)
                {
                    string keyPath = m.Groups["keyPath"].Value;
                    string valueName = m.Groups["valueName"].Value;

                    if (keyid > 0)
                    {
                        DBConnection.Instance.ExecuteCommand(@"
DELETE FROM xmlregdata
WHERE `keyid` = @keyid
AND (`path` = @path OR (`path` = @keyPath AND `name` = @valueName))",
                            new MySqlParameter("@keyid", keyid),
                            new MySqlParameter("@path", path),
                            new MySqlParameter("@keyPath", keyPath),
                            new MySqlParameter("@valueName", !valueName.IsEmpty() ? valueName : DEFAULT_VALUE_NAME));
                    }
                }
            }
        }

        /// <summary>
        /// Short-circuits to false before querying when not initialized or not connected.
        /// </summary>
        public static bool HasValues(int keyid)
        {
            return Initialized && DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $"SELECT EXISTS (SELECT 1 FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid})"));
        }

        /// <summary>
        /// True only when some row under the key has "/override/" inside its path and a non-empty
        /// value.
        /// </summary>
        public static bool HasOverrideValues(int keyid)
        {
            return Initialized && DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $@"
SELECT EXISTS
    (SELECT 1 FROM {REG_VALUE_TABLE_NAME}
     WHERE `keyid` = {keyid}
     AND `path` LIKE '%/override/%'
     AND `value` <> '')"));
        }

        /// <summary>
        /// Returns the key's stored paths in sorted order, or an empty list; reading stops at the
        /// first NULL path.
        /// </summary>
        public static List<string> EnumerateValues(int keyid)
        {
            List<string> pathList = new List<string>();

            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader($@"
SELECT `path` FROM {REG_VALUE_TABLE_NAME} WHERE `keyid` = {keyid} ORDER BY `path`"))
                {
                    if (reader != null && reader.HasRows)
                    {
                        while (reader.Read() && !reader.IsDBNull(0))
                        {
                            pathList.Add(reader.GetString(0));
                        }
                    }
                }
            }

            return pathList;
        }

        /// <summary>
        /// Returns a key's rows with the owning config object's uid, type and name attached.
        /// Without a manifest it returns every row. With one, the SQL drops rows whose hash the
        /// manifest holds, except paths containing "override". Example: manifest {a/x.xml: h1,
        /// a/y.xml: h2} and rows x (h1), y (h3), z (h4) yield only y, since x is filtered by hash
        /// and z is not a manifest path.
        /// </summary>
        public static List<XmlConfigRegKey> GetAllValues(int keyId,
            Dictionary<string, string> md5Manifest = null)
        {
            List<XmlConfigRegKey> regList = new List<XmlConfigRegKey>();

            if (Initialized && DBConnection.Instance.Connected && keyId > 0)
            {
                // "''" keeps the NOT IN list valid when no usable hashes are supplied, so nothing
                // is excluded by hash.
                string md5Csv = "''";
                List<MySqlParameter> parameters = new List<MySqlParameter> { new MySqlParameter("@keyid", keyId) };

                if (md5Manifest != null && md5Manifest.Count > 0)
                {
                    // Empty hashes are dropped, and the rest are bound as @md5_0, @md5_1 and so
                    // on, so only placeholder names reach the SQL text.
                    var md5Values = md5Manifest.Values.Where(s => !s.IsEmpty()).ToList();
                    md5Csv = md5Values.Select((s, i) => $"@md5_{i}").StringJoin(",");
                    parameters.AddRange(md5Values.Select((s, i) => new MySqlParameter($"@md5_{i}", s)));

                    if (md5Csv.IsEmpty())
                        md5Csv = "''";
                }

                using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT rg.*, og.uid AS objUid, og.`type` AS objType, og.`name` AS objName FROM xmlregdata AS rg
JOIN xmlconfigobject AS og
ON rg.`keyid` = og.`id`
WHERE rg.`keyid` = @keyid
AND (rg.`md5` NOT IN (" + md5Csv + @") OR rg.`path` LIKE '%override%')
ORDER BY `path`",
                    parameters.ToArray()))
                {
                    if (reader != null && reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var regKeyValue = new XmlConfigRegKey(
                                keyId,
                                reader.GetStringOrDefault("path"),
                                reader.GetStringOrDefault("name"),
                                reader.GetStringOrDefault("value"),
                                reader.GetStringOrDefault("md5"))
                            {
                                ParentUid = reader.GetStringOrDefault("objUid"),
                                ParentType = (XmlConfigObjectType)reader.GetIntOrDefault("objType"),
                                ParentName = reader.GetStringOrDefault("objName"),
                            };

                            // With a manifest, a row is kept only if its full path matches a
                            // manifest key ignoring case, or it is a connection value whose parent
                            // key path begins some manifest key, or its path contains "override".
                            if (md5Manifest == null)
                            {
                                regList.Add(regKeyValue);
                            }
                            else if (md5Manifest.Keys.Any(k =>
                                k.EqualsIgnoreCase(regKeyValue.FullPath) ||
                                (regKeyValue.IsConn &&
                                 k.StartsWith(regKeyValue.ConnParentKeyPath, StringComparison.OrdinalIgnoreCase))) ||
                                regKeyValue.FullPath.Contains("override"))
                            {
                                regList.Add(regKeyValue);
                            }
                        }
                    }
                }
            }

            return regList;
        }

        /// <summary>
        /// Resolves tcid to a config object and returns the values that object's client lacks.
        /// clearConns is set when the client holds a "/connections/" entry whose hash matches no
        /// server value. In that case unchanged connection and connection-manager values are also
        /// sent. It returns an empty list for an empty tcid or an unknown config.
        /// </summary>
        public static List<XmlConfigRegKey> GetClientConfigValues(string tcid,
            out bool clearConns,
            Dictionary<string, string> md5Manifest = null)
        {
            clearConns = false;
            List<XmlConfigRegKey> values = new List<XmlConfigRegKey>();

            if (Initialized && DBConnection.Instance.Connected &&
                !tcid.IsEmpty())
            {
                // Manifest paths under "/connections/" make GetAllValues run without a manifest,
                // so every row comes back and all filtering happens below by hash only.
                bool hasConns = md5Manifest != null && md5Manifest.Keys.Any(k => k.Contains("/connections/"));
                int configId = DAOXmlConfigObject.FindConfigObjectId(tcid);

                if (configId > 0)
                {
                    // If the manifest has no connection paths, GetAllValues already filtered it by
                    // path and hash, and the hash filter below runs again on its result.
                    values = GetAllValues(configId, hasConns ? null : md5Manifest);

                    if (md5Manifest != null)
                    {
                        // A client connection hash that no server value has means its connection
                        // set is stale, so unchanged non-connection values are removed but every
                        // connection and "/connectionmanager/" value stays.
                        if (md5Manifest.Any(kvp => kvp.Key.Contains("/connections/") &&
                                                   !values.Any(v => v.Md5Hash.Equals(kvp.Value))))
                        {
                            clearConns = true;

                            values.RemoveAll(v => md5Manifest.Values.Contains(v.Md5Hash) &&
                                                  !v.IsConn && !v.FullPath.Contains("/connectionmanager/"));
                        }
                        else
                        {
                            // Otherwise every value whose hash the client already holds is
                            // removed.
                            values.RemoveAll(v => md5Manifest.Values.Contains(v.Md5Hash));
                        }
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Merges the values of several config objects into one map keyed by full path, so for a
        /// path found under several UIDs the later UID in the list wins. It then filters the merged
        /// set by the manifest with the same clearConns rule as GetClientConfigValues.
        /// </summary>
        public static List<XmlConfigRegKey> GetAggregateConfigValues(List<String> uidList,
            out bool clearConns,
            Dictionary<string, string> md5Manifest = null)
        {
            clearConns = false;
            Dictionary<string, XmlConfigRegKey> valueMap = new Dictionary<string, XmlConfigRegKey>();

            if (Initialized && DBConnection.Instance.Connected &&
                uidList != null && uidList.Count > 0)
            {
                bool hasConns = md5Manifest != null && md5Manifest.Keys.Any(k => k.Contains("/connections/"));

                foreach (var uid in uidList)
                {
                    int configId = DAOXmlConfigObject.FindConfigObjectId(uid);

                    if (configId > 0)
                    {
                        // uidList.Count is always positive here, so GetAllValues always gets null
                        // and returns each object's full set; all manifest filtering happens after
                        // the merge.
                        var values = GetAllValues(configId, hasConns || uidList.Count > 0 ? null : md5Manifest);

                        foreach (var value in values)
                        {
                            // Later UIDs overwrite earlier ones with the same full path.
                            valueMap[value.FullPath] = value;
                        }
                    }
                }

                if (md5Manifest != null)
                {
                    // Same stale-connections test as the single-client method, run on the merged
                    // values; the result keeps changed values plus every connection and
                    // "/connectionmanager/" value.
                    if (md5Manifest.Any(kvp => kvp.Key.Contains("/connections/") &&
                                               !valueMap.Values.Any(v => v.Md5Hash.Equals(kvp.Value))))
                    {
                        clearConns = true;

                        var removeValues = valueMap.Values
                            .Where(v =>
                                v != null &&
                                (!md5Manifest.Values.Contains(v.Md5Hash) || v.IsConn || v.FullPath.Contains("/connectionmanager/")));

                        return removeValues?.ToList() ?? new List<XmlConfigRegKey>();
                    }

                    // Without stale connections, only merged values whose hash is not in the
                    // manifest are returned.
                    return valueMap.Values
                        .Where(v => v != null && !md5Manifest.Values.Contains(v.Md5Hash))
                        .ToList() ?? new List<XmlConfigRegKey>();
                }
            }

            // With no manifest, every merged value is returned.
            return valueMap.Values
                .Where(v => v != null)
                .ToList();
        }

        /// <summary>
        /// Copies every row of srcRootId to dstRootId through a temporary table, overwriting
        /// destination rows that share a path and keeping destination rows the source lacks. It
        /// returns false when not initialized, otherwise whether the command reports a positive
        /// count.
        /// </summary>
        public static bool DuplicateValues(int srcRootId, int dstRootId, params string[] pathExclusions)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                if (pathExclusions != null && pathExclusions.Length > 0)
                {
                    List<MySqlParameter> parameters = new List<MySqlParameter>
                    {
                        new MySqlParameter("@srcRootId", srcRootId),
                        new MySqlParameter("@dstRootId", dstRootId)
                    };
                    // Each exclusion becomes a parameter @exclPath0, @exclPath1 and so on, with
                    // null sent as an empty string; only exact path matches are skipped.
                    parameters.AddRange(pathExclusions.Select((p, i) => new MySqlParameter($"@exclPath{i}", p ?? string.Empty)));

                    return DBConnection.Instance.ExecuteCommand(@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
    SELECT * FROM xmlregdata
    WHERE `keyid` = @srcRootId
    AND `path` NOT IN (" + pathExclusions.Select((p, i) => $"@exclPath{i}").StringJoin(",") + @");

UPDATE tmp SET `keyid` = @dstRootId WHERE `keyid` = @srcRootId;

REPLACE INTO xmlregdata
    SELECT * FROM tmp
    WHERE `keyid` = @dstRootId;

DROP TEMPORARY TABLE IF EXISTS tmp;",
                        parameters.ToArray()) > 0;
                }
                else
                {
                    // With no exclusions the whole row set of the source key is copied, using the
                    // same temporary-table sequence.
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
            }

            return false;
        }
    }
}
