/*
 * Reads and writes configuration objects in the MySQL table `xmlconfigobject`, where `pid` links a
 * row to its parent row and `binding_list` holds a `;`-joined list of other rows' uids. Init must
 * run first. It creates the table or migrates an older one, and only its success sets Initialized.
 * Most methods check that flag together with DBConnection.Instance.Connected, and return -1, null,
 * false or an empty list when either is false. Rows become objects through ReadObject or an
 * identical inline block, which loads bound objects via GetConfigBindingList and so back through
 * ReadObject. Most writes turn blank strings into NULL and stamp dates from DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Text;
using MySql.Data.MySqlClient;

using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// All members are static, so the only state shared between callers is the Initialized flag and
    /// the DBConnection.Instance singleton that every query goes through.
    /// </summary>
    public class DAOXmlConfigObject
    {
        /// <summary>
        /// Most queries build the table name from this constant. GetAllObjects, GetExistingUidList,
        /// GetSubGroupList and GetConfigBindingList spell `xmlconfigobject` literally, so a rename
        /// must also change those strings.
        /// </summary>
        public const string TABLE_NAME = "xmlconfigobject";
        /// <summary>
        /// Placeholder description text. The row readers replace a stored description equal to it,
        /// ignoring case, with null.
        /// </summary>
        protected const string CONFIG_TEMPLATE_DESC = "Configuration Template";

        #region Properties
        /// <summary>
        /// Set to true only by a successful Init and never reset in this class, so it stays true
        /// even if a later Init call fails and returns false.
        /// </summary>
        public static bool Initialized { get; protected set; } = false;
        #endregion // Properties


        #region Public XmlConfigObject Methods
        /// <summary>
        /// Parses a security id string and reports false instead of throwing. An empty input skips
        /// parsing, and any exception from the TzSecurityId constructor is swallowed.
        /// </summary>
        public static bool TryParseSid(string sidString, out TzSecurityId sid)
        {
            if (!sidString.IsEmpty())
            {
                try
                {
                    sid = new TzSecurityId(sidString);
                    // An object created with new is never null, so this returns true whenever the
                    // constructor did not throw.
                    return (sid != null);
                }
                catch { }
            }

            // Reached for empty input and for a failed parse; the out value has to be assigned on
            // every path.
            sid = null;
            return false;
        }

        /// <summary>
        /// Brings the table to the current schema and sets Initialized. A missing table is created.
        /// An existing one is first migrated by MigrateToStringUid, because the checks below expect
        /// the `uid` column that migration adds. Auto-increment is reset on both paths. Any
        /// exception escaping these steps is logged and false is returned, leaving Initialized as
        /// it was.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    // CreateDatabaseTable logs its own failures and does not rethrow. A failed
                    // creation therefore never reaches the catch below, and this method still goes
                    // on to reset auto-increment.
                    CreateDatabaseTable();
                }
                else
                {
                    // Perform database maintenance and migration
                    MigrateToStringUid();

                    // Each call gives the column, its type, a flag, a default and the column it
                    // should follow. Compared with CREATE TABLE, the flag is true exactly for the
                    // NOT NULL columns, and the last argument is the column that precedes it
                    // there. The list runs in table order, each entry anchored on the one handled
                    // just before it.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "uid", "VARCHAR(36)", true, "''", "id");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "pid", "INT(11)", false, "NULL", "uid");
                    // These three NOT NULL columns have no default in CREATE TABLE, so they are
                    // checked with VerifyColumn, which takes no default argument.
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "platform", "TINYINT", true, "pid");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "type", "TINYINT", true, "platform");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "name", "VARCHAR(255)", true, "type");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "desc", "TEXT", false, "NULL", "name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "from_scratch", "TINYINT(1)", false, "0", "desc");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "model", "VARCHAR(255)", false, "NULL", "from_scratch");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "fw_version", "VARCHAR(50)", false, "NULL", "model");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "xmlconfig_version", "VARCHAR(50)", false, "NULL", "fw_version");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "htmlgui_version", "VARCHAR(50)", false, "NULL", "xmlconfig_version");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "user_created_sid", "VARCHAR(255)", false, "NULL", "htmlgui_version");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "user_created", "VARCHAR(260)", false, "NULL", "user_created_sid");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "date_created", "DATETIME", false, "NULL", "user_created");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "user_modified_sid", "VARCHAR(255)", false, "NULL", "date_created");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "user_modified", "VARCHAR(260)", false, "NULL", "user_modified_sid");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "date_modified", "DATETIME", false, "NULL", "user_modified");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "binding_list", "TEXT", false, "NULL", "date_modified");

                    // Arrange Key Representation
                    if (!DBConnection.Instance.KeyExists(TABLE_NAME, "uid"))
                    {
                        // Migration drops the old `ruid` key, so the unique key on `uid` is added
                        // here when absent. CREATE TABLE already declares it for new tables.
                        DBConnection.Instance.AddUniqueKey(TABLE_NAME, "uid", "uid");
                    }

                    if (!DBConnection.Instance.KeyExists(TABLE_NAME, "name"))
                    {
                        // With this key at most one row can hold a given name, which the
                        // uid-or-name lookups and NameExists depend on.
                        DBConnection.Instance.AddUniqueKey(TABLE_NAME, "name", "name");
                    }
                }

                // Always reset auto-increment
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME);

                // The assignment yields the new value, so this both records success and returns
                // true.
                return Initialized = true;
            }
            catch (Exception ex) { ServerLog.LogException(ex); }

            return false;
        }

        /// <summary>
        /// Creates the table when it is absent. Calling it when the table exists does nothing,
        /// since both the existence check and IF NOT EXISTS skip it.
        /// </summary>
        public static void CreateDatabaseTable()
        {
            try
            {
                // `id` is the auto-increment primary key, `uid` and `name` are each UNIQUE, and
                // `platform`, `type` and `name` are NOT NULL without defaults. This column order
                // and these types are what Init verifies on later starts.
                if (!DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    // Create the table
                    DBConnection.Instance.ExecSQL(
                    "CREATE TABLE IF NOT EXISTS `" + TABLE_NAME + "` (\n" +
                    "	`id` INT(11) NOT NULL AUTO_INCREMENT PRIMARY KEY,\n" +
                    "	`uid` VARCHAR(36) NOT NULL UNIQUE,\n" +
                    "	`pid` INT(11) DEFAULT NULL,\n" +
                    "	`platform` TINYINT NOT NULL,\n" +
                    "	`type` TINYINT NOT NULL,\n" +
                    "	`name` VARCHAR(255) NOT NULL UNIQUE,\n" +
                    "	`desc` TEXT DEFAULT NULL,\n" +
                    "	`from_scratch` TINYINT(1) NOT NULL DEFAULT 0,\n" +
                    "    `model` VARCHAR(255) DEFAULT NULL,\n" +
                    "    `fw_version` VARCHAR(50) DEFAULT NULL,\n" +
                    "    `xmlconfig_version` VARCHAR(50) DEFAULT NULL,\n" +
                    "    `htmlgui_version` VARCHAR(50) DEFAULT NULL,\n" +
                    "    `user_created_sid` VARCHAR(255) DEFAULT NULL,\n" +
                    "    `user_created` VARCHAR(260) DEFAULT NULL,\n" +
                    "    `date_created` DATETIME DEFAULT NULL,\n" +
                    "    `user_modified_sid` VARCHAR(255) DEFAULT NULL,\n" +
                    "    `user_modified` VARCHAR(260) DEFAULT NULL,\n" +
                    "    `date_modified` DATETIME DEFAULT NULL,\n" +
                    "    `binding_list` TEXT NULL DEFAULT NULL\n" +
                    ") ENGINE = MyISAM DEFAULT CHARSET = latin1;");

                    // Logged only after ExecSQL returns. An exception from it is logged by the
                    // catch below instead.
                    ServerLog.LogMessage("Successfully created `" + TABLE_NAME + "` database table.");
                }
            }
            catch (Exception ex) { ServerLog.LogException(ex); }
        }

        /// <summary>
        /// Converts older layouts of the table to the one with a string `uid` column. It does
        /// nothing unless connected and the table exists, and it ignores Initialized because Init
        /// calls it before that flag is set. In a successful run at most one of its three blocks
        /// changes the table: the first drops `ruid` and `display`, and the second drops `display`,
        /// which are the columns the later blocks test for. Exceptions are logged and not rethrown,
        /// so Init goes on to its column checks.
        /// </summary>
        public static void MigrateToStringUid()
        {
            try
            {
                // Each of three layouts first copies `id`, its source columns, `name` and
                // `display` into temporary table tmp, since the ALTER drops them before the
                // UPDATEs join back on `id`. With `ruid_string`, `ruid`, `ruid_string` and
                // `display` are dropped, and `uid` VARCHAR(36) NOT NULL DEFAULT '' is added after
                // `id` and filled from `ruid_string`. With a VARCHAR `ruid`, the same uses `ruid`.
                // With only `display`, that column alone is dropped. For type 1 rows with non-null
                // `name` and `display`, all three set `uid` from `name` and `name` from `display`:
                // name 'A', display 'B' gives uid 'A', name 'B'.
                if (DBConnection.Instance.Connected &&
                    DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    // UID column exists
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid_string"))
                    {
                        // Prepare for dropping UID key if exists
                        if (DBConnection.Instance.KeyExists(TABLE_NAME, "ruid"))
                            DBConnection.Instance.DropKey(TABLE_NAME, "ruid");

                        // Proceed to drop UID column and migrate data...
                        DBConnection.Instance.ExecuteCommand(
                            "DROP TEMPORARY TABLE IF EXISTS tmp;\n\n" +
                            "CREATE TEMPORARY TABLE tmp\n" +
                            "SELECT `id`, `ruid_string`, `name`, `display`\n" +
                            "FROM " + TABLE_NAME + ";\n\n" +
                            "ALTER TABLE " + TABLE_NAME + "\n" +
                            "DROP COLUMN `ruid`,\n" +
                            "DROP COLUMN `ruid_string`,\n" +
                            "DROP COLUMN `display`,\n" +
                            "ADD COLUMN `uid` VARCHAR(36) NOT NULL DEFAULT '' AFTER `id`;\n\n" +
                            "UPDATE " + TABLE_NAME + " AS og\n" +
                            "JOIN tmp ON og.`id` = tmp.`id`\n" +
                            "SET og.`uid` = tmp.`ruid_string`\n" +
                            "WHERE tmp.`ruid_string` IS NOT NULL;\n\n" +
                            "UPDATE " + TABLE_NAME + " AS og\n" +
                            "JOIN tmp ON og.`id` = tmp.`id`\n" +
                            "SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`\n" +
                            "WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;\n\n" +
                            "DROP TEMPORARY TABLE IF EXISTS tmp;");
                    }

                    // UID column exists
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid") &&
                        DBConnection.Instance.GetColumnType(TABLE_NAME, "ruid").Contains("VARCHAR", StringComparison.OrdinalIgnoreCase))
                    {
                        // Perform string uid migration
                        // Prepare for dropping UID key if exists
                        if (DBConnection.Instance.KeyExists(TABLE_NAME, "ruid"))
                            DBConnection.Instance.DropKey(TABLE_NAME, "ruid");

                        // Proceed to drop UID column and migrate data...
                        DBConnection.Instance.ExecuteCommand(
                            "DROP TEMPORARY TABLE IF EXISTS tmp;\n\n" +
                            "CREATE TEMPORARY TABLE tmp\n" +
                            "SELECT `id`, `ruid`, `name`, `display`\n" +
                            "FROM " + TABLE_NAME + ";\n\n" +
                            "ALTER TABLE " + TABLE_NAME + "\n" +
                            "DROP COLUMN `ruid`,\n" +
                            "DROP COLUMN `display`,\n" +
                            "ADD COLUMN `uid` VARCHAR(36) NOT NULL DEFAULT '' AFTER `id`;\n\n" +
                            "UPDATE " + TABLE_NAME + " AS og\n" +
                            "JOIN tmp ON og.`id` = tmp.`id`\n" +
                            "SET og.`uid` = tmp.`ruid`\n" +
                            "WHERE tmp.`ruid` IS NOT NULL;\n\n" +
                            "UPDATE " + TABLE_NAME + " AS og\n" +
                            "JOIN tmp ON og.`id` = tmp.`id`\n" +
                            "SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`\n" +
                            "WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;\n\n" +
                            "DROP TEMPORARY TABLE IF EXISTS tmp;\n");
                    }

                    // Remove unused display column
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "display"))
                    {
                        // Proceed to drop DISPLAY column and migrate data...
                        DBConnection.Instance.ExecuteCommand(
                            "DROP TEMPORARY TABLE IF EXISTS tmp;\n\n" +
                            "CREATE TEMPORARY TABLE tmp\n" +
                            "SELECT `id`, `name`, `display`\n" +
                            "FROM " + TABLE_NAME + ";\n\n" +
                            "ALTER TABLE " + TABLE_NAME + "\n" +
                            "DROP COLUMN `display`;\n\n" +
                            "UPDATE " + TABLE_NAME + " AS og\n" +
                            "JOIN tmp ON og.`id` = tmp.`id`\n" +
                            "SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`\n" +
                            "WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;\n\n" +
                            "DROP TEMPORARY TABLE IF EXISTS tmp;");
                    }
                }
            }
            catch (Exception ex) { ServerLog.LogException(ex); }
        }
        #endregion // Public XmlConfigObject Methods

        #region Public General Data Access Methods
        /// <summary>
        /// Maps the reader's current row to an XmlConfigObject; the caller positions the reader
        /// with Read first. Nullable columns fall back to "" or -1, while `name`, being NOT NULL,
        /// is read without a default. Returns null only for a null reader.
        /// </summary>
        private static XmlConfigObject ReadObject(MySqlDataReader reader)
        {
            if (reader != null)
            {
                // A NULL `pid` becomes ParentId -1, the same value Insert and Update turn back
                // into NULL. `binding_list` is the `;`-joined text written by Insert and
                // UpdateUidBindingList, split back by CsvStringToStringList.
                XmlConfigObject configObj = new XmlConfigObject(reader.GetInt32("id"))
                {
                    UID = reader.GetStringOrDefault("uid", ""),
                    ParentId = reader.GetIntOrDefault("pid", -1),
                    Platform = (XmlConfigPlatform)reader.GetIntOrDefault("platform", 0),
                    Type = (XmlConfigObjectType)reader.GetIntOrDefault("type", 0),
                    Name = reader.GetString("name"),
                    Description = reader.GetStringOrDefault("desc", ""),
                    FromScratch = reader.GetBooleanOrDefault("from_scratch", false),
                    Model = reader.GetStringOrDefault("model", ""),
                    FirmwareVersion = reader.GetStringOrDefault("fw_version", ""),
                    XmlConfigVersion = reader.GetStringOrDefault("xmlconfig_version", ""),
                    HtmlGuiVersion = reader.GetStringOrDefault("htmlgui_version", ""),
                    UserCreatedSid = reader.GetStringOrDefault("user_created_sid", ""),
                    UserCreated = reader.GetStringOrDefault("user_created", ""),
                    DateCreated = reader.GetDateTimeOrDefault("date_created"),
                    UserModifiedSid = reader.GetStringOrDefault("user_modified_sid", ""),
                    UserModified = reader.GetStringOrDefault("user_modified", ""),
                    DateModified = reader.GetDateTimeOrDefault("date_modified"),
                    UidBindingList = reader.GetStringOrDefault("binding_list")
                                           .CsvStringToStringList()
                };

                // Description is "" rather than null when the column is NULL, so Equals is never
                // called on null here. Update(XmlConfigObject) skips `desc` when Description is
                // null, so saving an object read this way leaves the stored placeholder untouched.
                if (configObj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                    configObj.Description = null;

                // The `clientName` column exists only in Get's queries, which LEFT JOIN `client`
                // on this row's `name`. When a client row matched, its name replaces Name.
                // GetAllObjects, GetTemplates and GetConfigBindingList select * without the join,
                // so there Name keeps the stored column value.
                if (reader.HasColumnAndNotNull("clientName"))
                    configObj.Name = reader.GetString("clientName");

                // Bound objects are read with this same method, so their own bindings are loaded
                // in turn. The nested query runs while this reader is still open.
                if (configObj.HasBindings)
                    configObj.ConfigBindingList = GetConfigBindingList(configObj.UidBindingList);

                return configObj;
            }

            return null;
        }

        /// <summary>
        /// Loads one object by `id` with the client join described in ReadObject. Returns null when
        /// not initialized, not connected or no row matches. objId is an int and is written into
        /// the SQL text directly.
        /// </summary>
        public static XmlConfigObject Get(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                // The LEFT JOIN keeps rows with no matching client; `clientName` is then NULL and
                // Name is not replaced.
                var query = $"SELECT t1.*, t2.`name` AS `clientName`\n" +
                            $"FROM {TABLE_NAME} AS t1\n" +
                            $"LEFT JOIN client as t2 ON t1.`name` = t2.`id`\n" +
                            $"WHERE t1.`id` = {objId}";
                using (var reader = DBConnection.Instance.ExecuteReader(query))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads one object whose `uid` or `name` equals the argument. An empty argument throws
        /// ArgumentException before the Initialized check. There is no ORDER BY, so if one row's
        /// uid equals another row's name, the server decides which of them is returned.
        /// </summary>
        public static XmlConfigObject Get(string uidOrName)
        {
            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or name specified.", nameof(uidOrName));

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                var query =
                "SELECT t1.*, t2.`name` AS `clientName`\n" +
                "FROM " + TABLE_NAME + " AS t1\n" +
                "LEFT JOIN client as t2 ON t1.`name` = t2.`id`\n" +
                "WHERE t1.`uid` = @uid OR t1.`name` = @uid";
                // One parameter serves both comparisons in the WHERE clause.
                var odbcParams = new MySqlParameter("@uid", uidOrName);

                using (var reader = DBConnection.Instance.ExecuteReader(query, odbcParams))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }

            return null;
        }
        #endregion // Public General Data Access Methods

        #region Public Query Methods
        /// <summary>
        /// Sets the row's `pid` to nPid and returns whether a row was affected. Only a direct
        /// self-reference is refused. nPid is written as given, so unlike Insert and Update a
        /// negative value is stored as that number rather than NULL.
        /// </summary>
        public static bool ChangeParent(int objId, int nPid)
        {
            int updated = 0;

            if (Initialized &&
                DBConnection.Instance.Connected &&
                objId != nPid)
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE " + TABLE_NAME + " SET `pid` = @pid WHERE `id` = @id",
                    new MySqlParameter("@id", objId), 
                    new MySqlParameter("@pid", nPid));
            }

            return updated > 0;
        }

        /// <summary>
        /// Inserts obj and writes back its new Id and, through GetUid, the UID the row received. A
        /// Client object must bring its own UID, which becomes `uid`. Every other type gets a
        /// server-generated UUID(), and the UID on obj is ignored until it is reloaded. A null obj
        /// throws ArgumentNullException before the Initialized check.
        /// </summary>
        public static int Insert(XmlConfigObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (obj.Type == XmlConfigObjectType.Client && string.IsNullOrWhiteSpace(obj.UID))
                throw new ArgumentException("Client ID cannot be empty when inserting client configuration object.", "XmlConfigObject.UID");

            // The three modified columns are filled from the same parameters as the created ones,
            // so a new row starts with equal created and modified user and time. INSERT IGNORE
            // makes the server skip, without an error, a row whose `uid` or `name` repeats an
            // existing one. A negative ParentId becomes NULL and blank strings become NULL. An
            // empty UidBindingList is stored as NULL; otherwise the list is joined with ';'.
            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userCreatedSid = null;
                // A blank or unparsable UserCreatedSid leaves the sid column NULL. A parsed one is
                // stored as the parsed object's UID, not the input text.
                if (String.IsNullOrWhiteSpace(obj.UserCreatedSid) ||
                    !TzSecurityId.TryParse(obj.UserCreatedSid, out userCreatedSid))
                    userCreatedSid = null;

                // Note: Do not insert into primary key column [id]
                obj.Id = DBConnection.Instance.ExecuteInsert(String.Concat(
                    "INSERT IGNORE INTO `" + TABLE_NAME + "` (\n" +
                    "    `uid`, `pid`, `platform`, `type`, `name`, `desc`,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, `date_created`,\n" +
                    "    `user_modified_sid`, `user_modified`, `date_modified`, `binding_list`)\n" +

                    "VALUES(\n" +

                    "   ", (obj.Type == XmlConfigObjectType.Client ? "@uid" : "UUID()"), ", @pid, @platform, @type, @name, @desc,\n" +
                    "    @from_scratch, @model, @fw_version, @xmlconfig_version, @htmlgui_version,\n" +
                    "    @user_created_sid, @user_created, @date_created,\n" +
                    "    @user_created_sid, @user_created, @date_created, @binding_list)\n"),

                    (obj.ParentId >= 0 ? new MySqlParameter("@pid", obj.ParentId) : new MySqlParameter("@pid", null)),
                    new MySqlParameter("@platform", (int)obj.Platform),
                    new MySqlParameter("@type", (int)obj.Type),
                    new MySqlParameter("@uid", obj.UID),
                    new MySqlParameter("@name", obj.Name),
                    new MySqlParameter("@desc", (!String.IsNullOrWhiteSpace(obj.Description) ? obj.Description : null)),
                    new MySqlParameter("@from_scratch", obj.FromScratch),
                    new MySqlParameter("@model", (!String.IsNullOrWhiteSpace(obj.Model) ? obj.Model : null)),
                    new MySqlParameter("@fw_version", (!String.IsNullOrWhiteSpace(obj.FirmwareVersion) ? obj.FirmwareVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!String.IsNullOrWhiteSpace(obj.XmlConfigVersion) ? obj.XmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!String.IsNullOrWhiteSpace(obj.HtmlGuiVersion) ? obj.HtmlGuiVersion : null)),
                    new MySqlParameter("@user_created_sid", (userCreatedSid != null ? userCreatedSid.UID : null)),
                    new MySqlParameter("@user_created", (!String.IsNullOrWhiteSpace(obj.UserCreated) ? obj.UserCreated : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()),
                    new MySqlParameter("@binding_list", (obj.UidBindingList.IsNullOrEmpty() ? null : obj.UidBindingList.StringJoin(";"))));

                // Update the object's UID
                obj.UID = GetUid(obj.Id);

                // Return the object's unique ID
                return obj.Id;
            }

            // When not initialized or not connected, nothing is written and obj keeps its Id and
            // UID.
            return -1;
        }

        /// <summary>
        /// Same insert as Insert(XmlConfigObject) built from separate values, except that
        /// `binding_list` is left NULL. Only the id returned by ExecuteInsert comes back, so a
        /// server-generated uid has to be fetched with GetUid. A pid below zero stores NULL.
        /// </summary>
        public static int Insert(int pid,
                                  XmlConfigPlatform platform,
                           XmlConfigObjectType type,
                                        string clientId,
                                        string name,
                                        string desc = null,
                                  bool fromScratch = false,
                                        string model = null,
                                        string fwVersion = null,
                                        string xmlConfigVersion = null,
                                        string htmlGuiVersion = null,
                                        string userCreatedSid = null,
                                        string userCreated = null)
        {
            // The Client check runs before Initialized is tested, so it throws even when the
            // database is unavailable.
            if (type == XmlConfigObjectType.Client && String.IsNullOrWhiteSpace(clientId))
                throw new ArgumentException("Client ID cannot be empty when inserting client configuration object.", nameof(clientId));

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userCreatedSidObj = null;
                // Same sid handling as the object overload: blank or unparsable input stores NULL.
                if (userCreatedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userCreatedSid, out userCreatedSidObj))
                    userCreatedSidObj = null;

                // Note: Do not insert into primary key column [id]
                return DBConnection.Instance.ExecuteInsert(String.Concat(
                    "INSERT IGNORE INTO `" + TABLE_NAME + "` (\n" +
                    "    `uid`, `pid`, `platform`, `type`, `name`, `desc`,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, `date_created`,\n" +
                    "    `user_modified_sid`, `user_modified`, `date_modified`)\n" +

                    "VALUES(\n" +

                    "   ", (type == XmlConfigObjectType.Client ? "@uid" : "UUID()"), ", @pid, @platform, @type, @name, @desc,\n" +
                    "    @from_scratch, @model, @fw_version, @xmlconfig_version, @htmlgui_version,\n" +
                    "    @user_created_sid, @user_created, @date_created,\n" +
                    "    @user_created_sid, @user_created, @date_created)\n"),

                    (pid >= 0 ? new MySqlParameter("@pid", pid) : new MySqlParameter("@pid", null)),
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@uid", clientId),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@desc", (!desc.IsEmpty() ? desc : null)),
                    new MySqlParameter("@from_scratch", fromScratch),
                    new MySqlParameter("@model", (!model.IsEmpty() ? model : null)),
                    new MySqlParameter("@fw_version", (!fwVersion.IsEmpty() ? fwVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!xmlConfigVersion.IsEmpty() ? xmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!htmlGuiVersion.IsEmpty() ? htmlGuiVersion : null)),
                    new MySqlParameter("@user_created_sid", (userCreatedSidObj != null ? userCreatedSidObj.UID : null)),
                    new MySqlParameter("@user_created", (!userCreated.IsEmpty() ? userCreated : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }

            // -1 signals that the database was not used.
            return -1;
        }

        /// <summary>
        /// Shortcut for a root object: pid -1 (stored as NULL), fromScratch false, and no HTML GUI
        /// version or creating user.
        /// </summary>
        public static int Insert(XmlConfigPlatform platform,
                           XmlConfigObjectType type,
                                        string clientId,
                                        string name,
                                        string desc = null,
                                        string model = null,
                                        string fwVersion = null,
                                        string xmlConfigVersion = null)
        {
            return Insert(-1,
                          platform,
                          type,
                          clientId,
                          name,
                          desc,
                          false,
                          model,
                          fwVersion,
                          xmlConfigVersion);
        }

        /// <summary>
        /// Writes selected columns of the row with `id` objId and returns whether a row was
        /// affected. `pid`, `platform` and `date_modified` are always set; the other columns only
        /// when their argument is not null. An empty string still passes that test and is then sent
        /// as NULL, so desc "" clears `desc`, while desc null leaves it alone.
        /// </summary>
        public static bool Update(int objId,
                                   int pid,
                                   XmlConfigPlatform platform,
                            XmlConfigObjectType? type,
                                         string name,
                                         string desc = null,
                                   bool fromScratch = false,
                                         string model = null,
                                         string fwVersion = null,
                                         string xmlConfigVersion = null,
                                         string htmlGuiVersion = null,
                                         string userModifiedSid = null,
                                         string userModified = null)
        {
            int updated = 0;

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (userModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                // A pid below zero is sent as NULL, so passing -1 detaches the object from its
                // parent rather than leaving `pid` unchanged.
                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `pid` = @pid, `platform` = @platform");
                // Without a type, `type` keeps its stored value. The @type parameter of 0 is then
                // sent but not referenced.
                if (type.HasValue)
                    sb.Append(", `type` = @type");
                if (name != null)
                    sb.Append(", `name` = @name");
                if (desc != null)
                    sb.Append(",\n" +
                    "    `desc` = @desc");
                if (model != null)
                    sb.Append(",\n" +
                    "    `model` = @model");
                if (fwVersion != null)
                    sb.Append(",\n" +
                    "    `fw_version` = @fw_version");
                if (xmlConfigVersion != null)
                    sb.Append(",\n" +
                    "    `xmlconfig_version` = @xmlconfig_version");
                if (htmlGuiVersion != null)
                    sb.Append(",\n" +
                    "    `htmlgui_version` = @htmlgui_version");
                // This is a lifted comparison on the nullable type. It is false when type is null,
                // so `from_scratch` and the user-modified columns are then left as they are. Only
                // types ordered above Client in the enum have them written.
                if (type > XmlConfigObjectType.Client)
                {
                    sb.Append(",\n" +
                    "    `from_scratch` = @from_scratch");
                    // Only a sid that parsed is written; otherwise the stored sid stays.
                    if (userModifiedSidObj != null)
                        sb.Append(",\n" +
                    "    `user_modified_sid` = @user_modified_sid");
                    // Tested against null, so "" passes and is written as NULL by the parameter
                    // below.
                    if (userModified != null)
                        sb.Append(",\n" +
                    "    `user_modified` = @user_modified");
                }
                // Every optional fragment starts with a comma after the always-present `pid` and
                // `platform` pair, so any subset forms a valid SET list. `date_modified` always
                // gets the current time.
                sb.Append(",\n" +
                    "    `date_modified` = @date_modified\n" +
                    "WHERE `id` = @id");

                // The full parameter set is passed whichever subset of columns the built SQL
                // names.
                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),

                    new MySqlParameter("@id", objId),
                    (pid >= 0 ? new MySqlParameter("@pid", pid) : new MySqlParameter("@pid", null)),
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@type", (type.HasValue ? (int)type.Value : 0)),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@desc", (!desc.IsEmpty() ? desc : null)),
                    new MySqlParameter("@from_scratch", fromScratch),
                    new MySqlParameter("@model", (!model.IsEmpty() ? model : null)),
                    new MySqlParameter("@fw_version", (!fwVersion.IsEmpty() ? fwVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!xmlConfigVersion.IsEmpty() ? xmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!htmlGuiVersion.IsEmpty() ? htmlGuiVersion : null)),
                    new MySqlParameter("@user_modified_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }

            return updated > 0;
        }

        /// <summary>
        /// Shortcut that passes pid -1, so it also sets `pid` to NULL. fromScratch is passed as
        /// false, but it is only written for types above Client. Example: Update(7, platform) sets
        /// row 7's `pid` to NULL and its `date_modified` to now.
        /// </summary>
        public static bool Update(int objId,
                            XmlConfigPlatform platform,
                     XmlConfigObjectType? type = null,
                                   string name = null,
                                   string desc = null,
                                   string model = null,
                                   string fwVersion = null,
                                   string xmlConfigVersion = null)
        {
            return Update(objId,
                          -1,
                          platform,
                          type,
                          name,
                          desc,
                          false,
                          model,
                          fwVersion,
                          xmlConfigVersion);
        }

        /// <summary>
        /// Update an existing XML configuration object.
        /// </summary>
        /// <param name="obj">XmlConfigObject to be updated in the database</param>
        public static bool Update(XmlConfigObject obj)
        {
            // Writes obj back to the row with `id` obj.Id by the rules of the parameter overload,
            // except that `type` is always written. obj is dereferenced without a null check.
            int updated = 0;

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (obj.UserModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(obj.UserModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                // Objects read by ReadObject hold "" for NULL string columns, so those columns
                // pass the null tests and are written back as NULL. Only the template placeholder
                // description, nulled on read, is skipped.
                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `pid` = @pid, `platform` = @platform, `type` = @type");
                if (obj.Name != null)
                    sb.Append(",\n" +
                    "    `name` = @name");
                if (obj.Description != null)
                    sb.Append(",\n" +
                    "    `desc` = @desc");
                if (obj.Model != null)
                    sb.Append(",\n" +
                    "    `model` = @model");
                if (obj.FirmwareVersion != null)
                    sb.Append(",\n" +
                    "    `fw_version` = @fw_version");
                if (obj.XmlConfigVersion != null)
                    sb.Append(",\n" +
                    "    `xmlconfig_version` = @xmlconfig_version");
                if (obj.HtmlGuiVersion != null)
                    sb.Append(",\n" +
                    "    `htmlgui_version` = @htmlgui_version");
                // `from_scratch` and the user-modified columns are written only for types above
                // Client.
                if (obj.Type > XmlConfigObjectType.Client)
                {
                    sb.Append(",\n" +
                    "    `from_scratch` = @from_scratch");
                    if (userModifiedSidObj != null)
                        sb.Append(",\n" +
                    "    `user_modified_sid` = @user_modified_sid");
                    if (obj.UserModified != null)
                        sb.Append(",\n" +
                    "    `user_modified` = @user_modified");
                }
                // `date_modified` always gets the current time, and a ParentId below zero stores
                // NULL in `pid`.
                sb.Append(",\n" +
                    "    `date_modified` = @date_modified\n" +
                    "WHERE `id` = @id");
                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),

                    new MySqlParameter("@id", obj.Id),
                    (obj.ParentId >= 0 ? new MySqlParameter("@pid", obj.ParentId) : new MySqlParameter("@pid", null)),
                    new MySqlParameter("@platform", (int)obj.Platform),
                    new MySqlParameter("@type", (int)obj.Type),
                    new MySqlParameter("@name", obj.Name),
                    new MySqlParameter("@desc", (!obj.Description.IsEmpty() ? obj.Description : null)),
                    new MySqlParameter("@from_scratch", obj.FromScratch),
                    new MySqlParameter("@model", (!obj.Model.IsEmpty() ? obj.Model : null)),
                    new MySqlParameter("@fw_version", (!obj.FirmwareVersion.IsEmpty() ? obj.FirmwareVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!obj.XmlConfigVersion.IsEmpty() ? obj.XmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!obj.HtmlGuiVersion.IsEmpty() ? obj.HtmlGuiVersion : null)),
                    new MySqlParameter("@user_modified_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_modified", (!obj.UserModified.IsEmpty() ? obj.UserModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }

            // Also false when not initialized or not connected.
            return updated > 0;
        }

        /// <summary>
        /// Deletes the row's descendants depth-first, then the row itself. GetIdList(objId) lists
        /// the children with `type` &gt; 0, and each is deleted by this method before the row.
        /// Children whose type is 0 or below are not visited. The result reports only this row's
        /// delete; the children's results are ignored.
        /// </summary>
        public static bool Delete(int objId)
        {
            int deleted = 0;

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                // Delete all the children, if any exists
                var children = GetIdList(objId);
                foreach (var childId in children)
                {
                    Delete(childId);
                }

                // objId is an int and is placed in the SQL text directly.
                deleted = DBConnection.Instance.ExecuteCommand("DELETE FROM " + TABLE_NAME + " WHERE `id` = " + objId);
            }

            return deleted > 0;
        }

        /// <summary>
        /// Resolves uidOrName to an id with FindConfigObjectId, which returns -1 for empty input or
        /// no match, then deletes like Delete(int). Only that first matching row and its subtree
        /// are removed, even when a uid and another row's name both match.
        /// </summary>
        public static bool Delete(string uidOrName)
        {
            int deleted = 0;

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                var objId = FindConfigObjectId(uidOrName);
                if (objId > 0)
                {
                    // Delete all the children, if any exists
                    var children = GetIdList(objId);
                    foreach (var childId in children)
                    {
                        Delete(childId);
                    }

                    deleted = DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {objId}");
                }
            }

            return deleted > 0;
        }

        /// <summary>
        /// Returns every row with `type` &gt; 0, mapped by ReadObject without the client join, so
        /// Name is the stored column value. Returns an empty list, never null, when nothing is
        /// found or the database is unavailable.
        /// </summary>
        public static List<XmlConfigObject> GetAllObjects()
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM `xmlconfigobject` WHERE `type` > 0"))
                {
                    if (reader.HasRows)
                    {
                        var list = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = ReadObject(reader);
                            if (obj != null)
                            {
                                list.Add(obj);
                            }
                        }

                        return list;
                    }
                }
            }

            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Returns the entries of uidList that exist as a `uid`, in uidList's order. Empty entries
        /// are dropped before the query. Intersect removes duplicates and compares ordinally, so
        /// only exact matches of the returned values survive. Example: ["a", "", "b", "a"] with
        /// only "a" stored gives ["a"].
        /// </summary>
        public static List<string> GetExistingUidList(List<string> uidList)
        {
            if (Initialized &&
                uidList != null)
            {
                // The index is taken after Where, so the parameter names run @uid0, @uid1 and so
                // on, with no gaps over the non-empty entries.
                var uidParams = uidList.Where(t => !t.IsEmpty())
                    .Select((t, i) => new MySqlParameter("@uid" + i, t))
                    .ToArray();
                string input = uidParams.Select(p => p.ParameterName)
                    .StringJoin(",");
                // If every entry was empty, input is "" and the query is skipped, returning an
                // empty list.
                if (!input.IsEmpty() &&
                    Initialized &&
                    DBConnection.Instance.Connected)
                {
                    var existingUids = new List<string>();
                    using ( var reader = DBConnection.Instance.ExecuteReader("SELECT `uid` FROM `xmlconfigobject` WHERE `uid` IN (" + input + ")", uidParams) )
                    {
                        while (reader.HasRows && reader.Read())
                        {
                            existingUids.Add(reader.GetString(0));
                        }
                    }

                    return uidList.Intersect(existingUids).ToList();
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns the children of pid with `type` &gt; 0, mapped by an inline copy of ReadObject
        /// without the `clientName` step. A NULL `pid` never satisfies `pid` = n, so root rows are
        /// not returned for any argument, including -1.
        /// </summary>
        public static List<XmlConfigObject> GetList(int pid)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                // pid is an int and is concatenated into the SQL directly.
                using (var reader = DBConnection.Instance.ExecuteReader(String.Concat("SELECT * FROM `", TABLE_NAME, "` WHERE `type` > 0 AND `pid` = ", pid)))
                {
                    if (reader.HasRows)
                    {
                        var list = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            // Same mapping as ReadObject, minus the `clientName` override.
                            var configObj = new XmlConfigObject(reader.GetInt32("id"))
                            {
                                UID = reader.GetStringOrDefault("uid", ""),
                                ParentId = reader.GetIntOrDefault("pid", -1),
                                Platform = (XmlConfigPlatform)reader.GetIntOrDefault("platform", 0),
                                Type = (XmlConfigObjectType)reader.GetIntOrDefault("type", 0),
                                Name = reader.GetString("name"),
                                Description = reader.GetStringOrDefault("desc", ""),
                                FromScratch = reader.GetBooleanOrDefault("from_scratch", false),
                                Model = reader.GetStringOrDefault("model", ""),
                                FirmwareVersion = reader.GetStringOrDefault("fw_version", ""),
                                XmlConfigVersion = reader.GetStringOrDefault("xmlconfig_version", ""),
                                HtmlGuiVersion = reader.GetStringOrDefault("htmlgui_version", ""),
                                UserCreatedSid = reader.GetStringOrDefault("user_created_sid", ""),
                                UserCreated = reader.GetStringOrDefault("user_created", ""),
                                DateCreated = reader.GetDateTimeOrDefault("date_created"),
                                UserModifiedSid = reader.GetStringOrDefault("user_modified_sid", ""),
                                UserModified = reader.GetStringOrDefault("user_modified", ""),
                                DateModified = reader.GetDateTimeOrDefault("date_modified"),
                                UidBindingList = reader.GetStringOrDefault("binding_list")
                                                       .CsvStringToStringList()
                            };

                            if (configObj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                                configObj.Description = null;

                            if (configObj.HasBindings)
                                configObj.ConfigBindingList = GetConfigBindingList(configObj.UidBindingList);

                            list.Add(configObj);
                        }

                        return list;
                    }
                }
            }

            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Like GetList but with `type` &gt; 1, so children of type 1 are left out as well.
        /// </summary>
        public static List<XmlConfigObject> GetSubGroupList(int pid)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                var query = "SELECT * FROM `xmlconfigobject` WHERE `type` > 1 AND `pid` = " + pid;

                using (var reader = DBConnection.Instance.ExecuteReader(query))
                {
                    if (reader.HasRows)
                    {
                        var list = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            // Same mapping as ReadObject, minus the `clientName` override.
                            var configObj = new XmlConfigObject(reader.GetInt32("id"))
                            {
                                UID = reader.GetStringOrDefault("uid", ""),
                                ParentId = reader.GetIntOrDefault("pid", -1),
                                Platform = (XmlConfigPlatform)reader.GetIntOrDefault("platform", 0),
                                Type = (XmlConfigObjectType)reader.GetIntOrDefault("type", 0),
                                Name = reader.GetString("name"),
                                Description = reader.GetStringOrDefault("desc", ""),
                                FromScratch = reader.GetBooleanOrDefault("from_scratch", false),
                                Model = reader.GetStringOrDefault("model", ""),
                                FirmwareVersion = reader.GetStringOrDefault("fw_version", ""),
                                XmlConfigVersion = reader.GetStringOrDefault("xmlconfig_version", ""),
                                HtmlGuiVersion = reader.GetStringOrDefault("htmlgui_version", ""),
                                UserCreatedSid = reader.GetStringOrDefault("user_created_sid", ""),
                                UserCreated = reader.GetStringOrDefault("user_created", ""),
                                DateCreated = reader.GetDateTimeOrDefault("date_created"),
                                UserModifiedSid = reader.GetStringOrDefault("user_modified_sid", ""),
                                UserModified = reader.GetStringOrDefault("user_modified", ""),
                                DateModified = reader.GetDateTimeOrDefault("date_modified"),
                                UidBindingList = reader.GetStringOrDefault("binding_list")
                                                       .CsvStringToStringList()
                            };

                            if (configObj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                                configObj.Description = null;

                            if (configObj.HasBindings)
                                configObj.ConfigBindingList = GetConfigBindingList(configObj.UidBindingList);

                            list.Add(configObj);
                        }

                        return list;
                    }
                }
            }

            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Stamps the row with `id` objId as just created: `date_created` and `date_modified` get
        /// the same current time. When given, the user sid and name go into both the created and
        /// the modified columns, so the two pairs end up equal.
        /// </summary>
        public static bool SetCreated(int objId,
                                string userModifiedSid = null,
                                      string userModified = null)
        {
            int updated = 0;
            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (userModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `date_created` = @date_created, `date_modified` = @date_created");
                // Only a sid that parses is written; otherwise both sid columns keep their values.
                if (userModifiedSidObj != null)
                    sb.Append(",\n" +
                    "    `user_created_sid` = @user_created_sid, `user_modified_sid` = @user_created_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\n" +
                    "    `user_created` = @user_created, `user_modified` = @user_created");
                // Unlike the uid-or-name overload, no argument check is made; objId is only
                // matched.
                sb.Append("\nWHERE `id` = @id");

                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),

                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@user_created_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_created", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }

            return updated > 0;
        }

        /// <summary>
        /// Same as SetCreated(int) for the rows whose `uid` or `name` equals uidOrName. Every such
        /// row is updated, which can be two when one row's uid equals another's name. Empty input
        /// throws ArgumentException before the Initialized check.
        /// </summary>
        public static bool SetCreated(string uidOrName,
                                string userModifiedSid = null,
                                      string userModified = null)
        {
            int updated = 0;
            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or name specified.", nameof(uidOrName));

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (userModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `date_created` = @date_created, `date_modified` = @date_created");
                if (userModifiedSidObj != null)
                    sb.Append(",\n" +
                    "    `user_created_sid` = @user_created_sid, `user_modified_sid` = @user_created_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\n" +
                    "    `user_created` = @user_created, `user_modified` = @user_created");
                sb.Append("\n" +
                    "WHERE `uid` = @uid OR `name` = @uid");
                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),

                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@user_created_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_created", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }

            return updated > 0;
        }

        /// <summary>
        /// Stamps `date_modified` with the current time on every row whose `uid` or `name` matches.
        /// When given, it also writes the modifying user sid and name; a sid that does not parse is
        /// left out. Empty input throws ArgumentException.
        /// </summary>
        public static bool SetModified(string uidOrName,
                                string userModifiedSid = null,
                                       string userModified = null)
        {
            int updated = 0;

            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or name specified.", nameof(uidOrName));

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (userModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `date_modified` = @date_modified");
                if (userModifiedSidObj != null)
                    sb.Append(",\n" +
                    "    `user_modified_sid` = @user_modified_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\n" +
                    "    `user_modified` = @user_modified");
                sb.Append("\n" +
                    "WHERE `uid` = @uid OR `name` = @uid");
                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),

                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@user_modified_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }

            return updated > 0;
        }

        /// <summary>
        /// Same update for the row with `id` objId, without an argument check.
        /// </summary>
        public static bool SetModified(int objId,
                                string userModifiedSid = null,
                                       string userModified = null)
        {
            int updated = 0;
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidObj = null;
                if (userModifiedSid.IsEmpty() ||
                    !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidObj))
                    userModifiedSidObj = null;

                var sb = new StringBuilder(
                    "UPDATE `" + TABLE_NAME + "` SET\n" +
                    "    `date_modified` = @date_modified");
                if (userModifiedSidObj != null)
                    sb.Append(",\n" +
                    "    `user_modified_sid` = @user_modified_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\n" +
                    "    `user_modified` = @user_modified");
                sb.Append("\n" +
                    "WHERE `id` = @id");
                updated = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@user_modified_sid", (userModifiedSidObj != null ? userModifiedSidObj.UID : null)),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }

            return updated > 0;
        }

        /// <summary>
        /// Reads `date_modified` of one row. Returns null when not initialized, not connected or
        /// the row is missing; otherwise whatever GetDateTimeOrDefault yields for the column.
        /// </summary>
        public static DateTime? GetModifiedDateTime(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT `date_modified` FROM " + TABLE_NAME + " WHERE `id` = " + objId))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        return reader.GetDateTimeOrDefault("date_modified");
                    }
                }
            }

            return default(DateTime?);
        }

        /// <summary>
        /// Sets `desc` of the row with `id` objId. Non-positive ids return false without touching
        /// the database, and an empty description is stored as NULL.
        /// </summary>
        public static bool SetDescription(int objId, string description)
        {
            int updated = 0;
            if (objId <= 0) return false;

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE `" + TABLE_NAME + "` SET `desc` = @desc WHERE `id` = @id",
                    new MySqlParameter("@id", objId), 
                    new MySqlParameter("@desc", (!description.IsEmpty() ? description : null)));
            }

            return updated > 0;
        }

        /// <summary>
        /// Sets `desc` on every row whose `uid` or `name` matches. Empty uidOrName throws, and an
        /// empty description stores NULL.
        /// </summary>
        public static bool SetDescription(string uidOrName, string description)
        {
            int updated = 0;
            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or client ID specified.", nameof(uidOrName));

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE `" + TABLE_NAME + "` SET `desc` = @desc WHERE `uid` = @uid OR `name` = @uid",
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@desc", (!description.IsEmpty() ? description : null)));
            }

            return updated > 0;
        }

        /// <summary>
        /// Returns the stored `type` of the row. Returns XmlConfigObjectType.None when objId is not
        /// positive, nothing matches or the database is unavailable.
        /// </summary>
        public static XmlConfigObjectType GetType(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected &&
                objId > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT `type` FROM " + TABLE_NAME + " WHERE `id` = " + objId))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return (XmlConfigObjectType)reader.GetInt16(0);
                    }
                }
            }

            return XmlConfigObjectType.None;
        }

        /// <summary>
        /// Renames the row with `id` objId and optionally sets its description; when newName is
        /// null, only a non-null newDescription is written. NameExists checks every row, the target
        /// included, so renaming an object to the name it already has throws ApplicationException.
        /// newDescription is stored as given, so "" is written as an empty string, not NULL.
        /// </summary>
        public static bool RenameTemplate(int objId, string newName, string newDescription = null)
        {
            int updated = 0;

            // Non-positive ids return false before any argument check.
            if (objId <= 0) return false;

            if (newName != null)
            {
                if (newName.IsEmpty())
                    throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));

                // NameExists is false when the database is unavailable, so the check passes then,
                // but the update below is skipped as well.
                if (NameExists(newName))
                    throw new ApplicationException("An XmlConfigObject with the name '" + newName + "' already exists.");

                if (Initialized && 
                    DBConnection.Instance.Connected)
                {
                    // @desc is always passed but only referenced when newDescription is not null.
                    updated = DBConnection.Instance.ExecuteCommand(
                        "UPDATE `" + TABLE_NAME + "` SET `name` = @name\n" +
                        (newDescription != null ? ", `desc` = @desc" : "") + "\n" +
                        "WHERE `id` = @id",
                        new MySqlParameter("@id", objId),
                        new MySqlParameter("@name", newName),
                        new MySqlParameter("@desc", newDescription));
                }
            }
            else if (newDescription != null &&
                     Initialized &&
                     DBConnection.Instance.Connected)
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE `" + TABLE_NAME + "` SET `desc` = @desc WHERE `id` = @id",
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@desc", newDescription));
            }

            return updated > 0;
        }

        /// <summary>
        /// Same as RenameTemplate(int) for every row whose `uid` or `name` equals uidOrName. Empty
        /// uidOrName throws ArgumentException first.
        /// </summary>
        public static bool RenameTemplate(string uidOrName, string newName, string newDescription = null)
        {
            int updated = 0;

            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or name specified.", nameof(uidOrName));

            if (newName != null)
            {
                if (newName.IsEmpty())
                    throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));

                if (NameExists(newName))
                    throw new ApplicationException("An XmlConfigObject with the name '" + newName + "' already exists.");

                if (Initialized &&
                    DBConnection.Instance.Connected)
                {
                    updated = DBConnection.Instance.ExecuteCommand(
                        "UPDATE `" + TABLE_NAME + "` SET `name` = @name\n" +
                        (newDescription != null ? ", `desc` = @desc" : "") + "\n" +
                        "WHERE `uid` = @uid OR `name` = @uid",
                        new MySqlParameter("@uid", uidOrName),
                        new MySqlParameter("@name", newName),
                        new MySqlParameter("@desc", newDescription));
                }
            }
            else if (newDescription != null &&
                     Initialized &&
                     DBConnection.Instance.Connected)
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE `" + TABLE_NAME + "` SET `desc` = @desc WHERE `uid` = @uid OR `name` = @uid",
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@desc", newDescription));
            }

            return updated > 0;
        }

        /// <summary>
        /// Copies the row with `id` objId into a new row via INSERT … SELECT and returns what
        /// ExecuteInsert yields. The copy gets a fresh UUID(), newName, and the current time for
        /// both dates. `pid`, `type`, versions, users and `binding_list` come from the source. The
        /// source description is not carried over, so an empty newDescription stores NULL. Rows of
        /// any type can be copied, and a non-positive id returns -1 before any argument check.
        /// </summary>
        public static int CopyTemplate(int objId, string newName, string newDescription = null)
        {
            if (objId <= 0) return -1;

            if (newName == null)
                throw new ArgumentNullException(nameof(newName));

            if (newName.IsEmpty())
                throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));

            // `name` is unique, so without this check the INSERT IGNORE would drop the copy
            // silently.
            if (NameExists(newName))
                throw new ApplicationException("A XmlConfigObject with the name '" + newName + "' already exists.");

            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                // Note: Do not insert into primary key column [id]
                return DBConnection.Instance.ExecuteInsert(
                    "INSERT IGNORE INTO `" + TABLE_NAME + "` (\n" +
                    "    `uid`, `pid`, `platform`, `type`, `name`, `desc`,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, `date_created`,\n" +
                    "    `user_modified_sid`, `user_modified`, `date_modified`,\n" +
                    "    `binding_list`)\n" +
                    "SELECT\n" +
                    "    UUID(), `pid`, `platform`, `type`, @name, @desc,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, @date_created,\n" +
                    "    `user_modified_sid`, `user_modified`, @date_created,\n" +
                    "    `binding_list`\n" +
                    "FROM " + TABLE_NAME + "\n" +
                    "WHERE `id` = @id",
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@name", newName),
                    new MySqlParameter("@desc", (!newDescription.IsEmpty() ? newDescription : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }

            return -1;
        }

        /// <summary>
        /// Same copy, with the source row found by uid or name. The column is chosen by the input's
        /// form: a GUID-format value is matched only against `uid`, and anything else only against
        /// `name`.
        /// </summary>
        public static int CopyTemplate(string uidOrName, string newName, string newDescription = null)
        {
            if (uidOrName.IsEmpty())
                throw new ArgumentException("Invalid UID or name specified.", nameof(uidOrName));

            if (newName == null)
                throw new ArgumentNullException(nameof(newName));

            if (newName.IsEmpty())
                throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));

            if (NameExists(newName))
                throw new ApplicationException("A XmlConfigObject with the name '" + newName + "' already exists.");

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                // Note: Do not insert into primary key column [id]
                return DBConnection.Instance.ExecuteInsert(String.Concat(
                    "INSERT IGNORE INTO `" + TABLE_NAME + "` (\n" +
                    "    `uid`, `pid`, `platform`, `type`, `name`, `desc`,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, `date_created`,\n" +
                    "    `user_modified_sid`, `user_modified`, `date_modified`,\n" +
                    "    `binding_list`)\n" +
                    "SELECT\n" +
                    "    UUID(), `pid`, `platform`, `type`, @name, @desc,\n" +
                    "    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,\n" +
                    "    `user_created_sid`, `user_created`, @date_created,\n" +
                    "    `user_modified_sid`, `user_modified`, @date_created,\n" +
                    "    `binding_list`\n" +
                    "FROM " + TABLE_NAME + "\n",
                    (uidOrName.IsGuidFormat() ? "WHERE `uid` = @uid" : "WHERE `name` = @uid")),
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@name", newName),
                    new MySqlParameter("@desc", (!newDescription.IsEmpty() ? newDescription : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }

            return -1;
        }

        /// <summary>
        /// Maps uid to name for every row of type ConfigTemplate, skipping rows whose uid or name
        /// is empty. Returns an empty dictionary when the database is unavailable.
        /// </summary>
        public static Dictionary<string, string> EnumerateTemplates()
        {
            var list = new Dictionary<string, string>();

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                string query = $"SELECT `uid`, `name` FROM {TABLE_NAME} WHERE `type` = {(int)XmlConfigObjectType.ConfigTemplate}";
                using (var reader = DBConnection.Instance.ExecuteReader(query))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        var uid = reader.GetStringOrDefault("uid", "");
                        var name = reader.GetStringOrDefault("name", "");
                        if (!uid.IsEmpty() && !name.IsEmpty())
                        {
                            list.Add(uid, name);
                        }
                    }
                }
            }

            return list; 
        }

        /// <summary>
        /// Returns ConfigTemplate rows. With no uids, all templates come back; otherwise only the
        /// listed ones, in the order given, through FIELD(). Empty entries are dropped first, and
        /// if none remain the filter is left off and every template is returned. Example:
        /// GetTemplates("b", "a") returns b then a, while GetTemplates("") returns all templates.
        /// </summary>
        public static List<XmlConfigObject> GetTemplates(params string[] uids)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                StringBuilder queryString = new StringBuilder($"SELECT * FROM {TABLE_NAME}\nWHERE `type` = {(int)XmlConfigObjectType.ConfigTemplate}");
                // An empty array lets the same ExecuteReader call run when no uid filter is
                // applied.
                MySqlParameter[] uidParams = new MySqlParameter[0];
                if (uids != null && uids.Length > 0)
                {
                    uidParams = uids.Where(t => !t.IsEmpty())
                        .Select((t, i) => new MySqlParameter("@uid" + i, t))
                        .ToArray();
                    string input = uidParams.Select(p => p.ParameterName)
                        .StringJoin(",");
                    if (!input.IsEmpty())
                    {
                        // The same parameter names are reused inside FIELD, so the result order
                        // follows the argument order. Listed uids that are not found are simply
                        // absent.
                        queryString.Append($"\nAND `uid` IN ({input}) ORDER BY FIELD(`uid`, {input})");
                    }
                }

                using (var reader = DBConnection.Instance.ExecuteReader(queryString.ToString(), uidParams))
                {
                    if (reader.HasRows)
                    {
                        var list = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = ReadObject(reader);
                            if (obj != null)
                            {
                                list.Add(obj);
                            }
                        }

                        return list;
                    }
                }
            }

            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// True when any row of any type has this name under the server's string comparison. False
        /// when the database is unavailable.
        /// </summary>
        public static bool NameExists(string name)
        {
            return (Initialized && DBConnection.Instance.Connected
                   && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM `" + TABLE_NAME + "` WHERE `name` = @name LIMIT 1)",
                        new MySqlParameter("@name", name))));
        }

        /// <summary>
        /// Returns the id of the first row whose `type` equals the numeric value of the given
        /// ConfigGroupType, or -1.
        /// </summary>
        public static int GetRootId(ConfigGroupType type)
        {
            return FindObjectIdWhere("`type` = " + (int)type);
        }

        /// <summary>
        /// Returns the `uid` of the row, or null for a non-positive id, a missing row or an
        /// unavailable database. Insert uses it to learn the UUID the server generated.
        /// </summary>
        public static string GetUid(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected &&
                objId > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT `uid` FROM " + TABLE_NAME + " WHERE `id` = " + objId))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return reader.GetString(0);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the id of the first row whose `uid` or `name` matches. Returns -1 for empty
        /// input, no match or an unavailable database.
        /// </summary>
        public static int FindConfigObjectId(string uidOrName)
        {
            if (Initialized &&
                DBConnection.Instance.Connected &&
                !uidOrName.IsEmpty())
            {
                return FindObjectIdWhere("`uid` = @uid OR `name` = @uid", new MySqlParameter("@uid", uidOrName));
            }

            return -1;
        }

        /// <summary>
        /// criteria is appended verbatim as the WHERE clause and must be valid SQL. Returns the
        /// first matching id, or -1. The overload below binds parameters for values named in
        /// criteria.
        /// </summary>
        public static int FindObjectIdWhere(string criteria)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                string query = "SELECT `id` FROM " + TABLE_NAME + " WHERE " + criteria;
                using (var reader = DBConnection.Instance.ExecuteReader(query))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return reader.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Same lookup, with the named parameters in criteria bound from odbcParams.
        /// </summary>
        public static int FindObjectIdWhere(string criteria, params MySqlParameter[] odbcParams)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                string query = "SELECT `id` FROM " + TABLE_NAME + " WHERE " + criteria;
                using (var reader = DBConnection.Instance.ExecuteReader(query, odbcParams))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return reader.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the id of the row with the given type and name, or -1.
        /// </summary>
        public static int FindConfigObjectIdByName(XmlConfigObjectType type, string name)
        {
            if (Initialized && 
                DBConnection.Instance.Connected)
            {
                string criteria = "`type` = @type AND `name` = @name";
                return FindObjectIdWhere(criteria, 
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        /// <summary>
        /// Returns `pid`, or -1. A NULL `pid` and a missing row both give -1, so the result cannot
        /// tell a root from an absent object.
        /// </summary>
        public static int GetParentId(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected &&
                objId > 0)
            {
                string query = "SELECT `pid` FROM " + TABLE_NAME + " WHERE `id` = " + objId;
                using (var reader = DBConnection.Instance.ExecuteReader(query))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Counts every row whose `pid` is objId, whatever its type, while GetIdList(pid) and
        /// Delete only see children with `type` &gt; 0. HasChild can therefore be true for an
        /// object whose Delete finds nothing to recurse into. Returns 0 when the database is
        /// unavailable.
        /// </summary>
        public static int GetChildCount(int objId)
        {
            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                var nRes = DBConnection.Instance.ExecuteScalar("SELECT COUNT(*) FROM " + TABLE_NAME + " WHERE `pid` = " + objId);
                // Only a non-DBNull result is converted; otherwise the count falls back to 0.
                if (!DBNull.Value.Equals(nRes))
                {
                    return Convert.ToInt32(nRes);
                }
            }

            return 0;
        }

        public static bool HasChild(int objId)
        {
            return (GetChildCount(objId) > 0);
        }

        /// <summary>
        /// True when a row has this id; false also when the database is unavailable.
        /// </summary>
        public static bool Exists(int objId)
        {
            return (Initialized && DBConnection.Instance.Connected
                   && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM `" + TABLE_NAME + "` WHERE `id` = " + objId + " LIMIT 1)")));
        }

        /// <summary>
        /// True when any row's `uid` or `name` equals the argument.
        /// </summary>
        public static bool Exists(string uidOrName)
        {
            return (Initialized && DBConnection.Instance.Connected
                   && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM `" + TABLE_NAME + "` WHERE `uid` = @uid OR `name` = @uid LIMIT 1)",
                        new MySqlParameter("@uid", uidOrName))));
        }

        /// <summary>
        /// Returns the ids of rows matching the raw SQL criteria, ordered by `name`. Returns an
        /// empty list when nothing matches or the database is unavailable.
        /// </summary>
        public static List<int> GetIdList(string criteria)
        {
            var idList = new List<int>();

            if (Initialized &&
                DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT `id` FROM " + TABLE_NAME + " WHERE " + criteria + " ORDER BY `name`"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        idList.Add(reader.GetInt32(0));
                    }
                }
            }

            return idList;
        }

        /// <summary>
        /// Returns the children of pid with `type` &gt; 0; Delete recurses over this list.
        /// </summary>
        public static List<int> GetIdList(int pid)
        {
            return GetIdList($"`type` > 0 AND `pid` = {pid}");
        }

        /// <summary>
        /// Returns every row with `type` &gt; 0.
        /// </summary>
        public static List<int> GetIdList()
        {
            return GetIdList("`type` > 0");
        }

        /// <summary>
        /// Reads the stored binding list of the first row whose `uid` or `name` matches. Returns
        /// null for empty input, no row or an unavailable database.
        /// </summary>
        public static List<string> GetUidBindingList(string ownerUidOrName)
        {
            if (Initialized && 
                DBConnection.Instance.Connected && 
                !ownerUidOrName.IsEmpty())
            {
                var query = "SELECT `binding_list` FROM `" + TABLE_NAME + "` WHERE `uid` = @uid OR `name` = @uid";
                var odbcParams = new MySqlParameter("@uid", ownerUidOrName);
                using (var reader = DBConnection.Instance.ExecuteReader(query, odbcParams))
                {
                    if (reader.HasRows &&
                        reader.Read())
                    {
                        return reader.GetStringOrDefault("binding_list")
                                     .CsvStringToStringList();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the objects whose uids are listed, in the listed order through FIELD(). Empty
        /// entries are dropped and uids not found are absent. A uid listed twice yields one object
        /// at its first position, so ["b", "a", "b"] gives b, a. Returns null, not an empty list,
        /// when there is nothing to look up or no row matches.
        /// </summary>
        public static List<XmlConfigObject> GetConfigBindingList(IEnumerable<string> uidBindingList)
        {
            if (Initialized &&
                DBConnection.Instance.Connected &&
                uidBindingList != null)
            {
                // Parameters are named @uid0, @uid1 and so on over the non-empty entries, as in
                // GetExistingUidList.
                var uidParams = uidBindingList.Where(t => !t.IsEmpty())
                    .Select((t, i) => new MySqlParameter("@uid" + i, t))
                    .ToArray();
                string input = uidParams.Select(p => p.ParameterName)
                    .StringJoin(",");

                if (!input.IsEmpty())
                {
                    string query = "SELECT * FROM xmlconfigobject WHERE `uid` IN (" + input + ") ORDER BY FIELD(`uid`, " + input + ")";
                    using (var reader = DBConnection.Instance.ExecuteReader(query, uidParams))
                    {
                        if (reader.HasRows)
                        {
                            var list = new List<XmlConfigObject>();
                            while (reader.Read())
                            {
                                var obj = ReadObject(reader);
                                if (obj != null)
                                {
                                    list.Add(obj);
                                }
                            }

                            return list;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves the owner's stored uid list and loads those objects. Returns null when the
        /// owner row is not found, since GetUidBindingList then returns null.
        /// </summary>
        public static List<XmlConfigObject> GetConfigBindingList(string ownerUidOrName)
        {
            return GetConfigBindingList(GetUidBindingList(ownerUidOrName));
        }

        /// <summary>
        /// Replaces `binding_list` on every row whose `uid` or `name` matches with the given uids
        /// joined by ';', the form ReadObject splits. Entries are not filtered, so ["a", "", "b"]
        /// is stored as "a;;b". An empty owner returns false without a query rather than throwing.
        /// </summary>
        public static bool UpdateUidBindingList(string ownerUidOrName, params string[] uidBindingList)
        {
            int updated = 0;

            if (Initialized && 
                DBConnection.Instance.Connected &&
                !ownerUidOrName.IsEmpty())
            {
                updated = DBConnection.Instance.ExecuteCommand(
                    "UPDATE " + TABLE_NAME + " SET `binding_list` = @binding_list WHERE `uid` = @uid OR `name` = @uid",
                    new MySqlParameter("@uid", ownerUidOrName),
                    new MySqlParameter("@binding_list", uidBindingList.StringJoin(";")));
            }

            return updated > 0;
        }
        #endregion // Public Query Methods
    }
}
