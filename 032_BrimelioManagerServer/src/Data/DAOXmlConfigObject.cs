/*
 * Stores, migrates and queries rows of the `xmlconfigobject` MySQL table, where each row is a
 * configuration object that can sit under a parent row through `pid` and list other objects it is
 * bound to in `binding_list`. Init has to run first: it creates the table or migrates and verifies
 * an existing one, then sets Initialized, and most other methods return null, -1, false or an
 * empty list until Initialized is true and DBConnection.Instance is connected. Rows are mapped to
 * XmlConfigObject by ReadObject, or by the same mapping written out again in GetList and
 * GetSubGroupList, and the mapping loads the bound objects as well. Callers can address an object
 * by its numeric `id` or by a string that is matched against either `uid` or `name`. Write methods
 * build UPDATE statements with optional SET clauses so only supplied values change, and they stamp
 * created and modified times with the local DateTime.Now.
 */
using System;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Security;
using System.Data.Common;
using MySqlConnector;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Brimelio.Manager.Toolkit.CollectionsExtensions;
using static Brimelio.Manager.Toolkit.StringExtensions;
using static Brimelio.Manager.Toolkit.DateTimeExtensions;

namespace Brimelio.Manager.Server.Data
{

    /// <summary>
    /// Has only static members and is never instantiated in the code shown; every database call
    /// goes through the shared DBConnection.Instance.
    /// </summary>
    public class DAOXmlConfigObject
    {

        /// <summary>
        /// Only the interpolated queries and the DBConnection helper calls use this constant; many
        /// statements below spell `xmlconfigobject` directly, so renaming the table means editing
        /// those literals as well.
        /// </summary>
        public const string TABLE_NAME = "xmlconfigobject";

        /// <summary>
        /// When a stored description equals this text, ignoring case, ReadObject, GetList and
        /// GetSubGroupList replace it with null, so callers never see it as a real description.
        /// </summary>
        protected const string CONFIG_TEMPLATE_DESC = "Configuration Template";

        #region Static Code

        /// <summary>
        /// Init sets this to true after a successful run and nothing shown sets it back; it is the
        /// first guard on nearly every query method, so those methods do nothing until Init has
        /// succeeded.
        /// </summary>
        public static bool Initialized { get; protected set; } = false;

        /// <summary>
        /// Returns true with a parsed sid when the string is not empty and the TzSecurityId
        /// constructor does not throw; any exception is swallowed and reported as false with sid
        /// set to null.
        /// </summary>
        public static bool TryParseSid(string sidString, out TzSecurityId sid)
        {
            if (!sidString.IsEmpty())
            {
                try
                {
                    sid = new TzSecurityId(sidString);
                    return sid != null;
                }
                catch { }
            }
            sid = null;
            return false;
        }

        /// <summary>
        /// Brings the table to the expected schema and returns whether that worked. A missing table
        /// is created; an existing one is first migrated off the legacy `ruid`/`display` layout,
        /// then checked for engine, columns, unique keys and primary key. Any exception is logged
        /// and yields false, and Initialized keeps its earlier value.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    CreateDatabaseTable();
                }
                else
                {
                    // Runs before the column checks so that the legacy `ruid`, `ruid_string` and
                    // `display` columns have already been turned into `uid` when `uid` is verified
                    // below.
                    MigrateToStringUid();

                    // The table is expected to use InnoDB, the same engine CreateDatabaseTable
                    // declares.
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB");

                    // Verify the table columns.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "uid", "VARCHAR(36)", true, "''", "id");
                    // Each call names the column to place its column after ("id", "uid", "pid",
                    // and so on), so the chain keeps the column order of the CREATE TABLE
                    // statement; the boolean is true for exactly the columns that statement
                    // declares NOT NULL.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "pid", "INT(11)", false, "NULL", "uid");
                    // The NOT NULL columns `platform`, `type` and `name` have no default in
                    // CreateDatabaseTable, so they are checked with VerifyColumn, which takes no
                    // default value.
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

                    // Add possible missing keys
                    if (!DBConnection.Instance.IndexExists(TABLE_NAME, "uid"))
                        DBConnection.Instance.AddUniqueKey(TABLE_NAME, "uid", "uid");
                    // The unique key on `name` applies across all object types, which is why
                    // NameExists looks at every row and why RenameTemplate and CopyTemplate refuse
                    // a name that is already in use anywhere.
                    if (!DBConnection.Instance.IndexExists(TABLE_NAME, "name"))
                        DBConnection.Instance.AddUniqueKey(TABLE_NAME, "name", "name");

                    // `id` is the AUTO_INCREMENT key that ExecuteInsert returns and that the int
                    // overloads look up.
                    DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, "id");
                }

                // Runs on both branches, so a newly created table and a migrated one both get
                // their auto-increment counter reset before Initialized is set.
                DBConnection.Instance.ResetAutoIncrement(TABLE_NAME);

                // The assignment evaluates to true, so Initialized is set and true is returned in
                // one step.
                return Initialized = true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Creates the table with the current schema unless it already exists. The second
        /// TableExists check lets the method be called without Init having checked first.
        /// Exceptions are logged and not rethrown, so a caller cannot tell from this method whether
        /// the table now exists.
        /// </summary>
        public static void CreateDatabaseTable()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    // `uid` is VARCHAR(36), the length of a hyphenated GUID string such as MySQL's
                    // UUID() returns, and both `uid` and `name` are UNIQUE; the table's default
                    // character set is latin1.
                    DBConnection.Instance.ExecSQL
                    (@"
CREATE TABLE IF NOT EXISTS `xmlconfigobject` (
	`id` INT(11) NOT NULL AUTO_INCREMENT PRIMARY KEY,
	`uid` VARCHAR(36) NOT NULL UNIQUE,
	`pid` INT(11) DEFAULT NULL,
	`platform` TINYINT NOT NULL,
	`type` TINYINT NOT NULL,
	`name` VARCHAR(255) NOT NULL UNIQUE,
	`desc` TEXT DEFAULT NULL,
	`from_scratch` TINYINT(1) NOT NULL DEFAULT 0,
    `model` VARCHAR(255) DEFAULT NULL,
    `fw_version` VARCHAR(50) DEFAULT NULL,
    `xmlconfig_version` VARCHAR(50) DEFAULT NULL,
    `htmlgui_version` VARCHAR(50) DEFAULT NULL,
    `user_created_sid` VARCHAR(255) DEFAULT NULL,
    `user_created` VARCHAR(260) DEFAULT NULL,
    `date_created` DATETIME DEFAULT NULL,
    `user_modified_sid` VARCHAR(255) DEFAULT NULL,
    `user_modified` VARCHAR(260) DEFAULT NULL,
    `date_modified` DATETIME DEFAULT NULL,
    `binding_list` TEXT NULL DEFAULT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                    // Only logged when ExecSQL returned without throwing.
                    ServerLog.LogMessage($"Successfully created `{TABLE_NAME}` database table.");
                }
            }
            catch (Exception e)
            {
                ServerLog.LogException(e);
            }
        }

        /// <summary>
        /// Converts legacy layouts to the string `uid` column in up to three steps. Each step is
        /// triggered by a legacy column and drops that column, so the later steps and any later run
        /// find nothing left to do. It checks Connected but not Initialized, because Init calls it
        /// before Initialized is set.
        /// </summary>
        public static void MigrateToStringUid()
        {
            // Fix database table if missing updates:
            //   GUID must be stored as a string:  ruid (INT 11, UNSIGNED) -> uid (VARCHAR 36)
            try
            {
                if (DBConnection.Instance.Connected && DBConnection.Instance.TableExists(TABLE_NAME))
                {
                    // Step for tables that have both `ruid` and the string copy `ruid_string`. The
                    // rows are copied into a temporary table first because the ALTER drops the
                    // columns whose values the UPDATE statements still need.
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid_string"))
                    {
                        if (DBConnection.Instance.IndexExists(TABLE_NAME, "ruid"))
                            DBConnection.Instance.DropKey(TABLE_NAME, "ruid");

                        // The first UPDATE fills `uid` from `ruid_string`; the second then
                        // overwrites it for rows of type 1, moving the old `name` into `uid` and
                        // `display` into `name`. Example: type 1 row with ruid_string 'G', name
                        // 'C7', display 'Lab' ends as uid 'C7', name 'Lab'; a type 2 row ends with
                        // uid 'G' and its old name. The two UPDATEs have to run in this order.
                        DBConnection.Instance.ExecuteCommand
                        (@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `id`, `ruid_string`, `name`, `display`
FROM xmlconfigobject;

ALTER TABLE xmlconfigobject
DROP COLUMN `ruid`,
DROP COLUMN `ruid_string`,
DROP COLUMN `display`,
ADD COLUMN `uid` VARCHAR(36) NOT NULL DEFAULT '' AFTER `id`;

UPDATE xmlconfigobject AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`uid` = tmp.`ruid_string`
WHERE tmp.`ruid_string` IS NOT NULL;

UPDATE xmlconfigobject AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`
WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;");
                    }

                    // Step for tables whose `ruid` is already a VARCHAR and has no `ruid_string`;
                    // after the first step `ruid` is gone, so this step is skipped. The type name
                    // is matched case-insensitively, so both 'varchar(36)' and 'VARCHAR(36)'
                    // trigger it.
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "ruid") &&
                             DBConnection.Instance.GetColumnType(TABLE_NAME, "ruid").Contains("VARCHAR", StringComparison.OrdinalIgnoreCase))
                    {
                        if (DBConnection.Instance.IndexExists(TABLE_NAME, "ruid"))
                            DBConnection.Instance.DropKey(TABLE_NAME, "ruid");

                        // Same rewrite as the step above, with `ruid` itself as the source of the
                        // new `uid`.
                        DBConnection.Instance.ExecuteCommand
                        (@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `id`, `ruid`, `name`, `display`
FROM xmlconfigobject;

ALTER TABLE xmlconfigobject
DROP COLUMN `ruid`,
DROP COLUMN `display`,
ADD COLUMN `uid` VARCHAR(36) NOT NULL DEFAULT '' AFTER `id`;

UPDATE xmlconfigobject AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`uid` = tmp.`ruid`
WHERE tmp.`ruid` IS NOT NULL;

UPDATE xmlconfigobject AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`
WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;
");
                    }
                    
                    // Step for tables that already have `uid` but still have `display`: only the
                    // type 1 swap of `name` into `uid` and `display` into `name` is applied, and
                    // `display` is dropped, so this runs at most once per table.
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "display"))
                    {
                        DBConnection.Instance.ExecuteCommand
                        (@"
DROP TEMPORARY TABLE IF EXISTS tmp;

CREATE TEMPORARY TABLE tmp
SELECT `id`, `name`, `display`
FROM xmlconfigobject;

ALTER TABLE xmlconfigobject
DROP COLUMN `display`;

UPDATE xmlconfigobject AS og
JOIN tmp ON og.`id` = tmp.`id`
SET og.`uid` = tmp.`name`, og.`name` = tmp.`display`
WHERE og.`type` = 1 AND tmp.`name` IS NOT NULL AND tmp.`display` IS NOT NULL;

DROP TEMPORARY TABLE IF EXISTS tmp;");
                    }
                }
            }
            catch (Exception e)
            {
                // Logged and not rethrown, so Init goes on to verify the columns even when a
                // migration step threw.
                ServerLog.LogException(e);
            }
        }

        /// <summary>
        /// Maps the row the reader is currently on, so the caller must already have called Read.
        /// Column values are cast straight to the platform and type enums, and a NULL `pid` becomes
        /// -1, which matches how Insert and Update write a negative ParentId as NULL. `name` is
        /// read with no default because the column is NOT NULL.
        /// </summary>
        private static XmlConfigObject ReadObject(MySqlDataReader reader)
        {
            if (reader != null)
            {
                var obj = new XmlConfigObject(reader.GetInt32("id"))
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
                    UidBindingList = reader.GetStringOrDefault("binding_list", (string)null).CsvStringToStringList()
                };

                // The comparison ignores case, so 'configuration template' is cleared as well.
                if (obj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                    obj.Description = null;

                // Only Get adds `clientName` to its query, through a LEFT JOIN from `name` to
                // `client`.`id`. When the stored name is a client id that matches, the client's
                // name replaces it here; an unmatched join gives NULL and the stored name stays.
                // Queries using SELECT * (GetAllObjects, GetTemplates, GetConfigBindingList) have
                // no such column and keep the stored name.
                if (reader.HasColumnAndNotNull("clientName"))
                    obj.Name = reader.GetString("clientName");

                // GetConfigBindingList maps each bound row through this same method, so bound
                // objects that have bindings of their own are loaded in turn, nesting as deep as
                // the bindings go.
                if (obj.HasBindings)
                    obj.ConfigBindingList = GetConfigBindingList(obj.UidBindingList);

                return obj;
            }
            return null;
        }

        /// <summary>
        /// Returns the row with this `id`, with the client name substituted as ReadObject does, or
        /// null when the row does not exist or the class is not initialized or connected.
        /// </summary>
        public static XmlConfigObject Get(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $@"
SELECT t1.*, t2.`name` AS `clientName`
FROM {TABLE_NAME} AS t1
LEFT JOIN client as t2 ON t1.`name` = t2.`id`
WHERE t1.`id` = {objId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Throws for an empty argument, then returns the first row whose `uid` or `name` equals
        /// it. No ORDER BY is given, so if one row's `uid` equals another row's `name`, which of
        /// the two comes back is up to the server.
        /// </summary>
        public static XmlConfigObject Get(string uidOrName)
        {
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or name specified.", uidOrName);

            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    @"
SELECT t1.*, t2.`name` AS `clientName`
FROM xmlconfigobject AS t1
LEFT JOIN client as t2 ON t1.`name` = t2.`id`
WHERE t1.`uid` = @uid OR t1.`name` = @uid",
                    new MySqlParameter("@uid", uidOrName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return ReadObject(reader);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Points `pid` at the new parent and returns true when a row was updated. A request to
        /// make an object its own parent is not sent and returns false.
        /// </summary>
        public static bool ChangeParent(int objId, int nPid)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected && objId != nPid)
            {
                row = DBConnection.Instance.ExecuteCommand(
                    "UPDATE xmlconfigobject SET `pid` = @pid WHERE `id` = @id",
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@pid", nPid));
            }
            return row > 0;
        }

        /// <summary>
        /// Inserts the object and returns its new `id`, or -1 when not initialized or connected. A
        /// Client object must bring its own `uid`, which is written as given; for any other type
        /// the server generates it with UUID() and it is read back afterwards. The modified user
        /// and date are filled from the created values, so a new row shows the same creator and
        /// modifier and the same time.
        /// </summary>
        public static int Insert(XmlConfigObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            else if (obj.Type == XmlConfigObjectType.Client && string.IsNullOrWhiteSpace(obj.UID))
                throw new ArgumentException("Client ID cannot be empty when inserting client configuration object.", "XmlConfigObject.UID");

            if (Initialized && DBConnection.Instance.Connected)
            {
                // Only a SID that TzSecurityId.TryParse accepts is stored, written as its UID; a
                // blank or unparsable SID becomes NULL in both the created and modified SID
                // columns.
                TzSecurityId userCreatedSid = null;
                if (string.IsNullOrWhiteSpace(obj.UserCreatedSid) || !TzSecurityId.TryParse(obj.UserCreatedSid, out userCreatedSid))
                    userCreatedSid = null;

                // INSERT IGNORE means a duplicate `uid` or `name` does not raise an error from
                // MySQL; whatever ExecuteInsert returns is stored as obj.Id. Whitespace-only
                // optional strings such as '   ' are written as NULL, and the binding list is
                // joined with ';'.
                obj.Id = DBConnection.Instance.ExecuteInsert
                (@"
INSERT IGNORE INTO xmlconfigobject (
    `uid`, `pid`, `platform`, `type`, `name`, `desc`,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, `date_created`,
    `user_modified_sid`, `user_modified`, `date_modified`, `binding_list`)
VALUES(
    " + (obj.Type == XmlConfigObjectType.Client ? "@uid" : "UUID()") + @", @pid, @platform, @type, @name, @desc,
    @from_scratch, @model, @fw_version, @xmlconfig_version, @htmlgui_version,
    @user_created_sid, @user_created, @date_created,
    @user_created_sid, @user_created, @date_created, @binding_list)",
                obj.ParentId >= 0 ? new MySqlParameter("@pid", obj.ParentId) : new MySqlParameter("@pid", null),
                new MySqlParameter("@platform", (int)obj.Platform),
                new MySqlParameter("@type", (int)obj.Type),
                new MySqlParameter("@uid", obj.UID),
                new MySqlParameter("@name", obj.Name),
                new MySqlParameter("@desc", (!string.IsNullOrWhiteSpace(obj.Description) ? obj.Description : null)),
                new MySqlParameter("@from_scratch", obj.FromScratch),
                new MySqlParameter("@model", (!string.IsNullOrWhiteSpace(obj.Model) ? obj.Model : null)),
                new MySqlParameter("@fw_version", (!string.IsNullOrWhiteSpace(obj.FirmwareVersion) ? obj.FirmwareVersion : null)),
                new MySqlParameter("@xmlconfig_version", (!string.IsNullOrWhiteSpace(obj.XmlConfigVersion) ? obj.XmlConfigVersion : null)),
                new MySqlParameter("@htmlgui_version", (!string.IsNullOrWhiteSpace(obj.HtmlGuiVersion) ? obj.HtmlGuiVersion : null)),
                new MySqlParameter("@user_created_sid", userCreatedSid?.UID),
                new MySqlParameter("@user_created", (!string.IsNullOrWhiteSpace(obj.UserCreated) ? obj.UserCreated : null)),
                new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()),
                new MySqlParameter("@binding_list", (!obj.UidBindingList.IsNullOrEmpty() ? obj.UidBindingList.StringJoin(";") : null)));

                // Reads the stored `uid` back by the new id, because for non-client types the UUID
                // was generated on the server and the object does not know it yet.
                obj.UID = GetUid(obj.Id);

                return obj.Id;
            }
            return -1;
        }
        /// <summary>
        /// Same insert as the object overload, built from separate values and without
        /// `binding_list`; it returns the new id without reading the generated `uid` back. A
        /// negative pid is written as a NULL parent.
        /// </summary>
        public static int Insert(int pid, XmlConfigPlatform platform, XmlConfigObjectType type, string clientId, string name,
            string desc = null, bool fromScratch = false, string model = null, string fwVersion = null, string xmlConfigVersion = null, string htmlGuiVersion = null,
            string userCreatedSid = null, string userCreated = null)
        {
            if (type == XmlConfigObjectType.Client && string.IsNullOrWhiteSpace(clientId))
                throw new ArgumentException("Client ID cannot be empty when inserting client configuration object.", nameof(clientId));

            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userCreatedSidTz = null;
                if (userCreatedSid.IsEmpty() || !TzSecurityId.TryParse(userCreatedSid, out userCreatedSidTz))
                    userCreatedSidTz = null;

                return DBConnection.Instance.ExecuteInsert
                (@"
INSERT IGNORE INTO xmlconfigobject (
    `uid`, `pid`, `platform`, `type`, `name`, `desc`,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, `date_created`,
    `user_modified_sid`, `user_modified`, `date_modified`)
VALUES(
    " + (type == XmlConfigObjectType.Client ? "@uid" : "UUID()") + @", @pid, @platform, @type, @name, @desc,
    @from_scratch, @model, @fw_version, @xmlconfig_version, @htmlgui_version,
    @user_created_sid, @user_created, @date_created,
    @user_created_sid, @user_created, @date_created)",
                pid >= 0 ? new MySqlParameter("@pid", pid) : new MySqlParameter("@pid", null),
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
                new MySqlParameter("@user_created_sid", userCreatedSidTz?.UID),
                new MySqlParameter("@user_created", (!userCreated.IsEmpty() ? userCreated : null)),
                new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }
            return -1;
        }
        /// <summary>
        /// Inserts with no parent (pid -1, written as NULL), from_scratch false, and no GUI version
        /// or creating user.
        /// </summary>
        public static int Insert(XmlConfigPlatform platform, XmlConfigObjectType type, string clientId, string name,
            string desc = null, string model = null, string fwVersion = null, string xmlConfigVersion = null)
        {
            return Insert(-1, platform, type, clientId, name, desc, false, model, fwVersion, xmlConfigVersion);
        }

        /// <summary>
        /// Partial update by id that returns true when a row was changed. `pid`, `platform` and
        /// `date_modified` are always written (pid &lt; 0 as NULL). A null optional string leaves
        /// its column alone, while an empty one is appended and bound as NULL, so it clears the
        /// column: desc null keeps the description, desc "" erases it.
        /// </summary>
        public static bool Update(int objId, int pid, XmlConfigPlatform platform, XmlConfigObjectType? type, string name,
            string desc = null, bool fromScratch = false, string model = null, string fwVersion = null, string xmlConfigVersion = null, string htmlGuiVersion = null,
            string userModifiedSid = null, string userModified = null)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (userModifiedSid.IsEmpty() || !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                // Starts with the two columns that are always set; each optional column below adds
                // its own ", `col` = @col" clause, so the commas stay valid whichever clauses are
                // present.
                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `pid` = @pid, `platform` = @platform");
                // NOTE: Use partial update for optional parameters.
                if (type.HasValue)
                    sb.Append(", `type` = @type");
                if (name != null)
                    sb.Append(", `name` = @name");
                if (desc != null)
                    sb.Append(",\r\n    `desc` = @desc");
                if (model != null)
                    sb.Append(",\r\n    `model` = @model");
                if (fwVersion != null)
                    sb.Append(",\r\n    `fw_version` = @fw_version");
                if (xmlConfigVersion != null)
                    sb.Append(",\r\n    `xmlconfig_version` = @xmlconfig_version");
                if (htmlGuiVersion != null)
                    sb.Append(",\r\n    `htmlgui_version` = @htmlgui_version");
                // `from_scratch` and the modifying user are written only for types above Client.
                // With a null type, the lifted comparison is false, so an update without a type
                // never touches these columns.
                if (type > XmlConfigObjectType.Client)
                {
                    sb.Append(",\r\n    `from_scratch` = @from_scratch");
                    if (userModifiedSidTz != null)
                        sb.Append(",\r\n    `user_modified_sid` = @user_modified_sid");
                    if (userModified != null)
                        sb.Append(",\r\n    `user_modified` = @user_modified");
                }
                sb.Append(",\r\n    `date_modified` = @date_modified\r\nWHERE `id` = @id");

                // Every parameter is bound even when its clause was left out; parameters that the
                // SQL does not reference have no effect. With no type given, @type is bound to
                // None but is not used.
                row = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@id", objId),
                    pid >= 0 ? new MySqlParameter("@pid", pid) : new MySqlParameter("@pid", null),
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@type", type.HasValue ? (int)type.Value : (int)XmlConfigObjectType.None),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@desc", (!desc.IsEmpty() ? desc : null)),
                    new MySqlParameter("@from_scratch", fromScratch),
                    new MySqlParameter("@model", (!model.IsEmpty() ? model : null)),
                    new MySqlParameter("@fw_version", (!fwVersion.IsEmpty() ? fwVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!xmlConfigVersion.IsEmpty() ? xmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!htmlGuiVersion.IsEmpty() ? htmlGuiVersion : null)),
                    new MySqlParameter("@user_modified_sid", userModifiedSidTz?.UID),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }
        /// <summary>
        /// Passes pid -1, which the full overload writes as NULL, so this overload also detaches
        /// the object from any parent; from_scratch and the user fields are not written unless a
        /// type above Client is given.
        /// </summary>
        public static bool Update(int objId, XmlConfigPlatform platform, XmlConfigObjectType? type = null, string name = null,
            string desc = null, string model = null, string fwVersion = null, string xmlConfigVersion = null)
        {
            return Update(objId, -1, platform, type, name, desc, false, model, fwVersion, xmlConfigVersion);
        }

        /// <summary>
        /// Writes an object back by its Id, always setting `pid`, `platform`, `type` and
        /// `date_modified`, and only the other columns whose property is not null. An empty string
        /// clears a column to NULL, as in the other Update overload.
        /// </summary>
        public static bool Update(XmlConfigObject obj)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (obj.UserModifiedSid.IsEmpty() || !TzSecurityId.TryParse(obj.UserModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                // Example for the name clause below: a row stores name '42', client row '42' is
                // named 'Office', and obj.Name is 'Office' as ReadObject set it; the IF keeps
                // '42'. Any other obj.Name replaces the stored value.
                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `pid` = @pid, `platform` = @platform, `type` = @type");

                // A stored client id stays when the name is that client's name, as Get reads it.
                if (obj.Name != null)
                    sb.Append(",\r\n    `name` = IF(`name` IN (SELECT `id` FROM client WHERE `name` = @name), `name`, @name)");
                if (obj.Description != null)
                    sb.Append(",\r\n    `desc` = @desc");
                if (obj.Model != null)
                    sb.Append(",\r\n    `model` = @model");
                if (obj.FirmwareVersion != null)
                    sb.Append(",\r\n    `fw_version` = @fw_version");
                if (obj.XmlConfigVersion != null)
                    sb.Append(",\r\n    `xmlconfig_version` = @xmlconfig_version");
                if (obj.HtmlGuiVersion != null)
                    sb.Append(",\r\n    `htmlgui_version` = @htmlgui_version");
                // As in the other Update overload, `from_scratch` and the modifying user are only
                // written for types above Client.
                if (obj.Type > XmlConfigObjectType.Client)
                {
                    sb.Append(",\r\n    `from_scratch` = @from_scratch");
                    if (userModifiedSidTz != null)
                        sb.Append(",\r\n    `user_modified_sid` = @user_modified_sid");
                    if (obj.UserModified != null)
                        sb.Append(",\r\n    `user_modified` = @user_modified");
                }
                sb.Append(",\r\n    `date_modified` = @date_modified\r\nWHERE `id` = @id");

                row = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@id", obj.Id),
                    obj.ParentId >= 0 ? new MySqlParameter("@pid", obj.ParentId) : new MySqlParameter("@pid", null),
                    new MySqlParameter("@platform", (int)obj.Platform),
                    new MySqlParameter("@type", (int)obj.Type),
                    new MySqlParameter("@name", obj.Name),
                    new MySqlParameter("@desc", (!obj.Description.IsEmpty() ? obj.Description : null)),
                    new MySqlParameter("@from_scratch", obj.FromScratch),
                    new MySqlParameter("@model", (!obj.Model.IsEmpty() ? obj.Model : null)),
                    new MySqlParameter("@fw_version", (!obj.FirmwareVersion.IsEmpty() ? obj.FirmwareVersion : null)),
                    new MySqlParameter("@xmlconfig_version", (!obj.XmlConfigVersion.IsEmpty() ? obj.XmlConfigVersion : null)),
                    new MySqlParameter("@htmlgui_version", (!obj.HtmlGuiVersion.IsEmpty() ? obj.HtmlGuiVersion : null)),
                    new MySqlParameter("@user_modified_sid", userModifiedSidTz?.UID),
                    new MySqlParameter("@user_modified", (!obj.UserModified.IsEmpty() ? obj.UserModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }

        /// <summary>
        /// Deletes the object and, depth first, every descendant that GetIdList returns (rows with
        /// `type` &gt; 0 under that parent). Children are removed before their parent, and the
        /// result only says whether the parent row itself was deleted.
        /// </summary>
        public static bool Delete(int objId)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                foreach (int subId in GetIdList(objId))
                    Delete(subId);

                row = DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {objId}");
            }
            return row > 0;
        }

        /// <summary>
        /// Resolves the string to an id through FindConfigObjectId and then deletes the same way as
        /// the id overload; an unresolved name gives -1, which fails the check, so nothing is
        /// deleted and false is returned.
        /// </summary>
        public static bool Delete(string uidOrName)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                int objId = FindConfigObjectId(uidOrName);
                if (objId > 0)
                {
                    foreach (int subId in GetIdList(objId))
                        Delete(subId);

                    row = DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `id` = {objId}");
                }
            }
            return row > 0;
        }

        /// <summary>
        /// Returns every row with `type` &gt; 0 mapped through ReadObject, keeping the stored names
        /// because there is no client join; the result is an empty list, never null.
        /// </summary>
        public static List<XmlConfigObject> GetAllObjects()
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT * FROM xmlconfigobject WHERE `type` > 0"))
                {
                    if (reader != null && reader.HasRows)
                    {
                        var retlist = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = ReadObject(reader);
                            if (obj != null)
                                retlist.Add(obj);
                        }
                        return retlist;
                    }
                }
            }
            return new List<XmlConfigObject>();
        }
        
        public static List<string> GetExistingUidList(List<string> uidList)
        {
            if (Initialized)
            {
                string uidString = uidList?.Where(t => !t.IsEmpty()).Select((t, i) => "@uid" + i).StringJoin(",");
                if (!string.IsNullOrEmpty(uidString) && Initialized && DBConnection.Instance.Connected)
                {
                    var uidParams = uidList.Where(t => !t.IsEmpty()).Select((t, i) => new MySqlParameter("@uid" + i, t)).ToArray();
                    var existingList = new List<string>();
                    using (var reader = DBConnection.Instance.ExecuteReader($"SELECT `uid` FROM xmlconfigobject WHERE `uid` IN ({uidString})", uidParams))
                    {
                        // HasRows is tested again on every pass, but only Read decides when the
                        // loop ends.
                        while (reader != null && reader.HasRows && reader.Read())
                            existingList.Add(reader.GetString(0));
                    }
                    return uidList.Intersect(existingList).ToList();
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns the direct children of pid with `type` &gt; 0. The mapping is a copy of
        /// ReadObject without the client name step, so changes to one mapping have to be repeated
        /// in the other.
        /// </summary>
        public static List<XmlConfigObject> GetList(int pid)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT * FROM {TABLE_NAME} WHERE `type` > 0 AND `pid` = {pid}"))
                {
                    if (reader != null && reader.HasRows)
                    {
                        var retlist = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = new XmlConfigObject(reader.GetInt32("id"))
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
                                UidBindingList = reader.GetStringOrDefault("binding_list", (string)null).CsvStringToStringList()
                            };

                            if (obj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                                obj.Description = null;

                            if (obj.HasBindings)
                                obj.ConfigBindingList = GetConfigBindingList(obj.UidBindingList);
                            
                            retlist.Add(obj);
                        }
                        return retlist;
                    }
                }
            }
            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Like GetList but with `type` &gt; 1, so children of type 1 are left out; it uses the
        /// same copied mapping.
        /// </summary>
        public static List<XmlConfigObject> GetSubGroupList(int pid)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT * FROM {TABLE_NAME} WHERE `type` > 1 AND `pid` = {pid}"))
                {
                    if (reader != null && reader.HasRows)
                    {
                        var retlist = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = new XmlConfigObject(reader.GetInt32("id"))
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
                                UidBindingList = reader.GetStringOrDefault("binding_list", (string)null).CsvStringToStringList()
                            };

                            if (obj.Description.Equals(CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                                obj.Description = null;

                            if (obj.HasBindings)
                                obj.ConfigBindingList = GetConfigBindingList(obj.UidBindingList);

                            retlist.Add(obj);
                        }
                        return retlist;
                    }
                }
            }
            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Stamps one time on both `date_created` and `date_modified` and, when given, writes the
        /// SID and user name to both the created and the modified columns. A SID that does not
        /// parse, or an empty user, leaves those columns unchanged.
        /// </summary>
        public static bool SetCreated(int objId, string userModifiedSid = null, string userModified = null)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (userModifiedSid.IsEmpty() || !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `date_created` = @date_created, `date_modified` = @date_created");
                // NOTE: Use partial update for optional parameters.
                if (userModifiedSidTz != null)
                    sb.Append(",\r\n    `user_created_sid` = @user_created_sid, `user_modified_sid` = @user_created_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\r\n    `user_created` = @user_created, `user_modified` = @user_created");
                sb.Append("\r\nWHERE `id` = @id");

                row = DBConnection.Instance.ExecuteCommand(sb.ToString(), 
                        new MySqlParameter("@id", objId),
                        new MySqlParameter("@user_created_sid", userModifiedSidTz?.UID),
                        new MySqlParameter("@user_created", (!userModified.IsEmpty() ? userModified : null)),
                        new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }

        /// <summary>
        /// Same as the id overload but applies to every row whose `uid` or `name` equals the
        /// argument, so more than one row can change; the result only says whether any did.
        /// </summary>
        public static bool SetCreated(string uidOrName, string userModifiedSid = null, string userModified = null)
        {
            int row = 0;
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or name specified.", uidOrName);

            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (userModifiedSid.IsEmpty() || !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `date_created` = @date_created, `date_modified` = @date_created");
                if (userModifiedSidTz != null)
                    sb.Append(",\r\n    `user_created_sid` = @user_created_sid, `user_modified_sid` = @user_created_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\r\n    `user_created` = @user_created, `user_modified` = @user_created");
                sb.Append("\r\nWHERE `uid` = @uid OR `name` = @uid");

                row = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@user_created_sid", userModifiedSidTz?.UID),
                    new MySqlParameter("@user_created", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }

        /// <summary>
        /// Stamps `date_modified` and, when given, the modifying SID and user on every row whose
        /// `uid` or `name` matches; the created columns are not touched.
        /// </summary>
        public static bool SetModified(string uidOrName, string userModifiedSid = null, string userModified = null)
        {
            int row = 0;
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or name specified.", uidOrName);

            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (userModifiedSid.IsEmpty() || !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `date_modified` = @date_modified");
                if (userModifiedSidTz != null)
                    sb.Append(",\r\n    `user_modified_sid` = @user_modified_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\r\n    `user_modified` = @user_modified");
                sb.Append("\r\nWHERE `uid` = @uid OR `name` = @uid");

                row = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@user_modified_sid", userModifiedSidTz?.UID),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }

        /// <summary>
        /// Id-based form of SetModified with the same rules for the optional SID and user.
        /// </summary>
        public static bool SetModified(int objId, string userModifiedSid = null, string userModified = null)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected)
            {
                TzSecurityId userModifiedSidTz = null;
                if (userModifiedSid.IsEmpty() || !TzSecurityId.TryParse(userModifiedSid, out userModifiedSidTz))
                    userModifiedSidTz = null;

                var sb = new StringBuilder(@"
UPDATE xmlconfigobject SET `date_modified` = @date_modified");
                if (userModifiedSidTz != null)
                    sb.Append(",\r\n    `user_modified_sid` = @user_modified_sid");
                if (!userModified.IsEmpty())
                    sb.Append(",\r\n    `user_modified` = @user_modified");
                sb.Append("\r\nWHERE `id` = @id");

                row = DBConnection.Instance.ExecuteCommand(sb.ToString(),
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@user_modified_sid", userModifiedSidTz?.UID),
                    new MySqlParameter("@user_modified", (!userModified.IsEmpty() ? userModified : null)),
                    new MySqlParameter("@date_modified", DateTime.Now.ToMySqlDateTime()));
            }
            return row > 0;
        }

        /// <summary>
        /// Returns null when the row cannot be read; otherwise it returns what GetDateTimeOrDefault
        /// gives for the column.
        /// </summary>
        public static DateTime? GetModifiedDateTime(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `date_modified` FROM {TABLE_NAME} WHERE `id` = {objId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetDateTimeOrDefault("date_modified");
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ids of zero or less are rejected before any query. An empty description is stored as
        /// NULL.
        /// </summary>
        public static bool SetDescription(int objId, string description)
        {
            int row = 0;
            if (objId <= 0)
                return false;

            if (Initialized && DBConnection.Instance.Connected)
            {
                row = DBConnection.Instance.ExecuteCommand(
                        "UPDATE xmlconfigobject SET `desc` = @desc WHERE `id` = @id",
                        new MySqlParameter("@id", objId),
                        new MySqlParameter("@desc", (!description.IsEmpty() ? description : null)));
            }
            return row > 0;
        }

        /// <summary>
        /// Sets the description on every row whose `uid` or `name` matches; an empty description is
        /// stored as NULL.
        /// </summary>
        public static bool SetDescription(string uidOrName, string description)
        {
            int row = 0;
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or client ID specified.", uidOrName);

            if (Initialized && DBConnection.Instance.Connected)
            {
                row = DBConnection.Instance.ExecuteCommand(
                        "UPDATE xmlconfigobject SET `desc` = @desc WHERE `uid` = @uid OR `name` = @uid",
                        new MySqlParameter("@uid", uidOrName),
                        new MySqlParameter("@desc", (!description.IsEmpty() ? description : null)));
            }
            return row > 0;
        }

        /// <summary>
        /// Returns None for ids of zero or less, for an id with no row, and when the class is not
        /// initialized or connected; otherwise the stored `type` cast to the enum.
        /// </summary>
        public static XmlConfigObjectType GetType(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected && objId > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `type` FROM {TABLE_NAME} WHERE `id` = {objId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return (XmlConfigObjectType)reader.GetInt16(0);
                    }
                }
            }
            return XmlConfigObjectType.None;
        }

        /// <summary>
        /// With a non-null newName, the name must be non-empty and not used by any row, or an
        /// exception is thrown; this includes the object's current name, since NameExists finds the
        /// object itself. With newName null, only a non-null newDescription is written. Unlike
        /// SetDescription, an empty newDescription is stored as an empty string, not NULL.
        /// </summary>
        public static bool RenameTemplate(int objId, string newName, string newDescription = null)
        {
            int row = 0;
            if (objId <= 0)
                return false;

            if (newName != null)
            {
                if (newName.IsEmpty())
                    throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));
                if (NameExists(newName))
                    throw new ApplicationException("An XmlConfigObject with the name '" + newName + "' already exists.");

                if (Initialized && DBConnection.Instance.Connected)
                {
                    row = DBConnection.Instance.ExecuteCommand
                        (@"
UPDATE xmlconfigobject SET `name` = @name
" + (newDescription != null ? ", `desc` = @desc" : "") + @"
WHERE `id` = @id",
                        new MySqlParameter("@id", objId),
                        new MySqlParameter("@name", newName),
                        new MySqlParameter("@desc", newDescription));
                }
            }
            else if (newDescription != null && Initialized && DBConnection.Instance.Connected)
            {
                row = DBConnection.Instance.ExecuteCommand
                        (@"
UPDATE xmlconfigobject SET `desc` = @desc
WHERE `id` = @id",
                        new MySqlParameter("@id", objId),
                        new MySqlParameter("@desc", newDescription));
            }

            return row > 0;
        }

        /// <summary>
        /// Same rules as the id overload, applied to every row whose `uid` or `name` matches; an
        /// empty uidOrName throws before anything else.
        /// </summary>
        public static bool RenameTemplate(string uidOrName, string newName, string newDescription = null)
        {
            int row = 0;
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or name specified.", uidOrName);

            if (newName != null)
            {
                if (newName.IsEmpty())
                    throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));
                if (NameExists(newName))
                    throw new ApplicationException("An XmlConfigObject with the name '" + newName + "' already exists.");

                if (Initialized && DBConnection.Instance.Connected)
                {
                    row = DBConnection.Instance.ExecuteCommand
                        (@"
UPDATE xmlconfigobject SET `name` = @name
" + (newDescription != null ? ", `desc` = @desc" : "") + @"
WHERE `uid` = @uid OR `name` = @uid",
                        new MySqlParameter("@uid", uidOrName),
                        new MySqlParameter("@name", newName),
                        new MySqlParameter("@desc", newDescription));
                }
            }
            else if (newDescription != null && Initialized && DBConnection.Instance.Connected)
            {
                row = DBConnection.Instance.ExecuteCommand
                        (@"
UPDATE xmlconfigobject SET `desc` = @desc
WHERE `uid` = @uid OR `name` = @uid",
                        new MySqlParameter("@uid", uidOrName),
                        new MySqlParameter("@desc", newDescription));
            }

            return row > 0;
        }

        /// <summary>
        /// Duplicates a row with INSERT ... SELECT and returns the new id. The copy gets a fresh
        /// UUID(), the new name and description and the current time as both dates, and keeps the
        /// source's parent, type, versions, creating and modifying users and bindings. The name
        /// goes through the same empty and uniqueness checks as RenameTemplate, and an id of zero
        /// or less returns -1.
        /// </summary>
        public static int CopyTemplate(int objId, string newName, string newDescription = null)
        {
            if (objId <= 0)
                return -1;

            if (newName == null)
                throw new ArgumentNullException(nameof(newName));
            if (newName.IsEmpty())
                throw new ArgumentException("XmlConfigObject name can not be empty.", nameof(newName));
            if (NameExists(newName))
                throw new ApplicationException("A XmlConfigObject with the name '" + newName + "' already exists.");

            if (Initialized && DBConnection.Instance.Connected)
            {
                return DBConnection.Instance.ExecuteInsert
                (@"
INSERT IGNORE INTO xmlconfigobject (
    `uid`, `pid`, `platform`, `type`, `name`, `desc`,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, `date_created`,
    `user_modified_sid`, `user_modified`, `date_modified`,
    `binding_list`)
SELECT
    UUID(), `pid`, `platform`, `type`, @name, @desc,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, @date_created,
    `user_modified_sid`, `user_modified`, @date_created,
    `binding_list`
FROM xmlconfigobject
WHERE `id` = @id",
                    new MySqlParameter("@id", objId),
                    new MySqlParameter("@name", newName),
                    new MySqlParameter("@desc", (!newDescription.IsEmpty() ? newDescription : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }
            return -1;
        }

        /// <summary>
        /// Picks the source row by `uid` when the argument is in GUID format and by `name`
        /// otherwise, unlike most string lookups here, which match either column: 'Base' is looked
        /// up by name, while a GUID string is looked up only by uid.
        /// </summary>
        public static int CopyTemplate(string uidOrName, string newName, string newDescription = null)
        {
            if (uidOrName.IsEmpty()) throw new ArgumentException("Invalid UID or name specified.", uidOrName);

            if (newName == null)
                throw new ArgumentNullException("name");
            if (newName.IsEmpty())
                throw new ArgumentException("XmlConfigObject name can not be empty.", "name");
            if (NameExists(newName))
                throw new ApplicationException("A XmlConfigObject with the name '" + newName + "' already exists.");

            if (Initialized && DBConnection.Instance.Connected)
            {
                return DBConnection.Instance.ExecuteInsert
                (@"
INSERT IGNORE INTO xmlconfigobject (
    `uid`, `pid`, `platform`, `type`, `name`, `desc`,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, `date_created`,
    `user_modified_sid`, `user_modified`, `date_modified`,
    `binding_list`)
SELECT
    UUID(), `pid`, `platform`, `type`, @name, @desc,
    `from_scratch`, `model`, `fw_version`, `xmlconfig_version`, `htmlgui_version`,
    `user_created_sid`, `user_created`, @date_created,
    `user_modified_sid`, `user_modified`, @date_created,
    `binding_list`
FROM xmlconfigobject
" + (uidOrName.IsGuidFormat() ? "WHERE `uid` = @uid" : "WHERE `name` = @uid"),
                    new MySqlParameter("@uid", uidOrName),
                    new MySqlParameter("@name", newName),
                    new MySqlParameter("@desc", (!newDescription.IsEmpty() ? newDescription : null)),
                    new MySqlParameter("@date_created", DateTime.Now.ToMySqlDateTime()));
            }
            return -1;
        }

        /// <summary>
        /// Maps each template's `uid` to its `name`, skipping rows where either is empty. `uid` has
        /// a unique key after Init, so Dictionary.Add receives no duplicate keys.
        /// </summary>
        public static Dictionary<string, string> EnumerateTemplates()
        {
            var retlist = new Dictionary<string, string>();
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `uid`, `name` FROM {TABLE_NAME} WHERE `type` = {(int)XmlConfigObjectType.Template}"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        var uid = reader.GetStringOrDefault("uid", "");
                        var name = reader.GetStringOrDefault("name", "");
                        if (!uid.IsEmpty() && !name.IsEmpty())
                        {
                            retlist.Add(uid, name);
                        }
                    }
                }
            }
            return retlist;
        }

        /// <summary>
        /// With no non-empty uids, returns every template. Otherwise it returns only the given
        /// templates, ordered by their position in the argument list through FIELD: ("b", "a")
        /// gives b's row and then a's. Empty entries are skipped when numbering placeholders,
        /// exactly as in GetExistingUidList.
        /// </summary>
        public static List<XmlConfigObject> GetTemplates(params string[] uids)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                var sb = new StringBuilder($@"
SELECT * FROM {TABLE_NAME}
WHERE `type` = {(int)XmlConfigObjectType.Template}");
                var uidParams = new MySqlParameter[0];
                if (uids != null && uids.Length > 0)
                {
                    string uidString = uids?.Where(t => !t.IsEmpty()).Select((t, i) => "@uid" + i).StringJoin(",");
                    if (!uidString.IsEmpty())
                    {
                        uidParams = uids.Where(t => !t.IsEmpty()).Select((t, i) => new MySqlParameter("@uid" + i, t)).ToArray();
                        sb.Append($@"
AND `uid` IN ({uidString}) ORDER BY FIELD(`uid`, {uidString})");
                    }
                }

                using (var reader = DBConnection.Instance.ExecuteReader(sb.ToString(), uidParams))
                {
                    if (reader != null && reader.HasRows)
                    {
                        var retlist = new List<XmlConfigObject>();
                        while (reader.Read())
                        {
                            var obj = ReadObject(reader);
                            if (obj != null)
                                retlist.Add(obj);
                        }
                        return retlist;
                    }
                }
            }
            return new List<XmlConfigObject>();
        }

        /// <summary>
        /// Checks `name` across all types; it also returns false when not initialized or not
        /// connected, and the callers that use it as a guard then skip their write anyway.
        /// </summary>
        public static bool NameExists(string name)
        {
            return Initialized && DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM xmlconfigobject WHERE `name` = @name LIMIT 1)",
                    new MySqlParameter("@name", name)));
        }

        /// <summary>
        /// Returns the id of the first row whose `type` equals the numeric value of the given
        /// ConfigGroupType, or -1; there is no ORDER BY to decide between several such rows.
        /// </summary>
        public static int GetRootId(ConfigGroupType type)
        {
            return FindObjectIdWhere("`type` = " + (int)type);
        }

        /// <summary>
        /// Returns null for ids of zero or less and for ids without a row; Insert relies on it to
        /// read back server-generated UUIDs.
        /// </summary>
        public static string GetUid(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected && objId > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `uid` FROM {TABLE_NAME} WHERE `id` = {objId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetString(0);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns -1 for an empty argument or no match; otherwise it returns the id of the first
        /// row whose `uid` or `name` matches.
        /// </summary>
        public static int FindConfigObjectId(string uidOrName)
        {
            if (Initialized && DBConnection.Instance.Connected && !uidOrName.IsEmpty())
            {
                return FindObjectIdWhere("`uid` = @uid OR `name` = @uid",
                    new MySqlParameter("@uid", uidOrName));
            }
            return -1;
        }

        /// <summary>
        /// The criteria string is placed after WHERE exactly as given, and the id of the first row
        /// is returned, or -1.
        /// </summary>
        public static int FindObjectIdWhere(string criteria)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT `id` FROM xmlconfigobject WHERE " + criteria))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetInt32(0);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same as the overload above, with the criteria's @ placeholders filled from the given
        /// parameters.
        /// </summary>
        public static int FindObjectIdWhere(string criteria, params MySqlParameter[] odbcParams)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT `id` FROM xmlconfigobject WHERE " + criteria,
                    odbcParams))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetInt32(0);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Looks up by both `type` and `name`, so the same name is only found when it belongs to an
        /// object of the requested type.
        /// </summary>
        public static int FindConfigObjectIdByName(XmlConfigObjectType type, string name)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                return FindObjectIdWhere("`type` = @type AND `name` = @name",
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@name", name));
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 for a NULL `pid` and also when the row does not exist, so -1 alone does not
        /// tell a root object from a missing one.
        /// </summary>
        public static int GetParentId(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected && objId > 0)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    $"SELECT `pid` FROM {TABLE_NAME} WHERE `id` = {objId}"))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Counts every row under objId whatever its type, while GetIdList(pid) and GetList only
        /// return rows with `type` &gt; 0, so the count can be higher than what those return. Gives
        /// 0 when not initialized or not connected.
        /// </summary>
        public static int GetChildCount(int objId)
        {
            if (Initialized && DBConnection.Instance.Connected)
            {
                object oCnt = DBConnection.Instance.ExecuteScalar(
                    $"SELECT COUNT(*) FROM {TABLE_NAME} WHERE `pid` = {objId}");
                if (!Convert.DBNull.Equals(oCnt))
                {
                    return Convert.ToInt32(oCnt);
                }
            }
            return 0;
        }

        /// <summary>
        /// Has the same behaviour as GetChildCount, including its count of children of every type.
        /// </summary>
        public static bool HasChild(int objId)
        {
            return GetChildCount(objId) > 0;
        }

        /// <summary>
        /// Uses EXISTS with LIMIT 1, so the server stops at the first matching row.
        /// </summary>
        public static bool Exists(int objId)
        {
            return Initialized && DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    $"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `id` = {objId} LIMIT 1)"));
        }

        /// <summary>
        /// True when any row's `uid` or `name` equals the argument.
        /// </summary>
        public static bool Exists(string uidOrName)
        {
            return Initialized && DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM xmlconfigobject WHERE `uid` = @uid OR `name` = @uid LIMIT 1)",
                    new MySqlParameter("@uid", uidOrName)));
        }

        /// <summary>
        /// Appends the criteria string after WHERE as given and returns the matching ids sorted by
        /// `name`; an empty list means no match or no connection.
        /// </summary>
        public static List<int> GetIdList(string criteria)
        {
            var idList = new List<int>();
            if (Initialized && DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT `id` FROM xmlconfigobject WHERE " + criteria + " ORDER BY `name`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                        idList.Add(reader.GetInt32(0));
                }
            }
            return idList;
        }

        /// <summary>
        /// Ids of the direct children of pid with `type` &gt; 0, which is the set Delete walks
        /// through.
        /// </summary>
        public static List<int> GetIdList(int pid)
        {
            return GetIdList($"`type` > 0 AND `pid` = {pid}");
        }

        /// <summary>
        /// Ids of all rows with `type` &gt; 0, sorted by name.
        /// </summary>
        public static List<int> GetIdList()
        {
            return GetIdList("`type` > 0");
        }

        /// <summary>
        /// Reads `binding_list` from the first row whose `uid` or `name` matches and converts it
        /// with CsvStringToStringList; returns null when no row is found or the argument is empty.
        /// </summary>
        public static List<string> GetUidBindingList(string ownerUidOrName)
        {
            if (Initialized && DBConnection.Instance.Connected && !ownerUidOrName.IsEmpty())
            {
                using (var reader = DBConnection.Instance.ExecuteReader(
                    "SELECT `binding_list` FROM xmlconfigobject WHERE `uid` = @uid OR `name` = @uid",
                    new MySqlParameter("@uid", ownerUidOrName)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        string bindingUidlist = reader.GetStringOrDefault("binding_list", (string)null);
                        return bindingUidlist.CsvStringToStringList();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the bound objects in the order their uids appear, using ORDER BY FIELD over the
        /// same numbered placeholders as GetTemplates. Returns null, not an empty list, when the
        /// input is null, has no non-empty uid, or matches no rows.
        /// </summary>
        public static List<XmlConfigObject> GetConfigBindingList(IEnumerable<string> uidBindingList)
        {
            if (Initialized && DBConnection.Instance.Connected && uidBindingList != null)
            {
                string uidString = uidBindingList.Where(t => !t.IsEmpty()).Select((t, i) => "@uid" + i).StringJoin(",");
                if (!uidString.IsEmpty())
                {
                    var uidParams = uidBindingList.Where(t => !t.IsEmpty()).Select((t, i) => new MySqlParameter("@uid" + i, t)).ToArray();
                    using (var reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM xmlconfigobject WHERE `uid` IN ({uidString}) ORDER BY FIELD(`uid`, {uidString})", uidParams))
                    {
                        if (reader != null && reader.HasRows)
                        {
                            var retlist = new List<XmlConfigObject>();
                            while (reader.Read())
                            {
                                var obj = ReadObject(reader);
                                if (obj != null)
                                    retlist.Add(obj);
                            }
                            return retlist;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two lookups in a row: the owner's stored uid list, then the objects those uids name.
        /// </summary>
        public static List<XmlConfigObject> GetConfigBindingList(string ownerUidOrName)
        {
            return GetConfigBindingList(GetUidBindingList(ownerUidOrName));
        }

        /// <summary>
        /// Replaces the stored list with the given uids joined by ';', the same separator Insert
        /// uses, on every row whose `uid` or `name` matches the owner.
        /// </summary>
        public static bool UpdateUidBindingList(string ownerUidOrName, params string[] uidBindingList)
        {
            int row = 0;
            if (Initialized && DBConnection.Instance.Connected && !ownerUidOrName.IsEmpty())
            {
                row = DBConnection.Instance.ExecuteCommand(
                        "UPDATE xmlconfigobject SET `binding_list` = @binding_list WHERE `uid` = @uid OR `name` = @uid",
                        new MySqlParameter("@uid", ownerUidOrName),
                        new MySqlParameter("@binding_list", uidBindingList.StringJoin(";")));
            }
            return row > 0;
        }

        #endregion
    }
}
