/*
 * Stores and loads thin-client records in the MySQL `client` table through the shared DBConnection
 * singleton. Full records are read by joining logical_client, ws_client, locks and
 * thinclient_group. Init must run first: it creates or migrates the table and its indexes, removes
 * leftover rows and installs two date conversion SQL functions. Every lookup and list method sends
 * its rows through ReadClientData, which maps columns onto ThinClient properties by their
 * DbFieldName attribute and then checks the stored alive flag and address against the in-memory
 * AgentConnections table, writing corrections back. The remaining methods update or read single
 * columns by client id, and most do nothing or return a default while disconnected.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using System.Linq;
using System.Text;
using Brimelio.Manager.Common;
using Brimelio.Manager.Common.Models;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;
using static Brimelio.Manager.Toolkit.StringExtensions;
using DbFieldNameAttr = Brimelio.Manager.Toolkit.CustomAttributes.DbFieldNameAttribute;
using CC = Brimelio.Manager.Settings.MgrSettings;
using static Brimelio.Manager.Logging.ServerLog;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// The class holds no mutable state of its own apart from the compiled model regex. Every call
    /// goes through DBConnection.Instance, so that object's Connected flag decides whether a method
    /// touches the database at all, and its helper methods decide how errors surface.
    /// </summary>
    public class DAOThinClient
    {
        /// <summary>
        /// The name of the corresponding table in the database of this data access object.
        /// </summary>
        public const string TABLE_NAME = "client";

        /// <summary>
        /// The name of the MySQL function that will be created for converting an MSSQL's datetime in the database into a string.
        /// </summary>
        public const string TO_DATETIME_FUNCTION_NAME = "ToDateTime";

        /// <summary>
        /// The name of the MySQL function that will be created for converting a date time in Unix file time.
        /// </summary>
        public const string TO_FILETIME_FUNCTION_NAME = "ToFileTime";

        /// <summary>
        /// Creates the MySQL functions needed for serializing and deserializing C# DateTime objects to and from the database.
        /// Existing functions will be overwritten if they're different from our implementation.
        /// </summary>
        public static void CreateDateTimeFunctions()
        {
            // Any failure in either existence check or either script is logged and swallowed here.
            // Init therefore still returns true when the functions could not be installed.
            try
            {
                // A function is installed only when FunctionExists reports it missing from the
                // BrimelioMgr schema; an existing function with the same name is left as it is.
                // The leading DROP FUNCTION IF EXISTS keeps the script runnable even if the check
                // and the server disagree.
                if (!DBConnection.Instance.FunctionExists(TO_DATETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // ToDateTime turns a count of 100-nanosecond ticks since 1601 into a datetime
                    // string: it divides by 10 to get microseconds and adds them to 1601-01-01.
                    // For example, Ftime 116444736000000000 gives 11644473600000000 microseconds,
                    // which is 11644473600 seconds after 1601-01-01, that is '1970-01-01
                    // 00:00:00'.
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS ToDateTime;

CREATE DEFINER=`root`@`localhost` FUNCTION `ToDateTime`(Ftime BIGINT) RETURNS VARCHAR(40) CHARSET utf8
    DETERMINISTIC
BEGIN
    DECLARE Result VARCHAR(40);
    SET Result = DATE_ADD('1601-01-01',INTERVAL (Ftime/10) MICROSECOND);
    RETURN (Result);
END
");
                }

                if (!DBConnection.Instance.FunctionExists(TO_FILETIME_FUNCTION_NAME, "BrimelioMgr"))
                {
                    // ToFileTime goes the other way. It takes whole seconds since 1970, converts
                    // them to milliseconds, adds the fixed 1601-to-1970 millisecond offset and
                    // multiplies the sum by 10000 to get 100-nanosecond ticks. For '1970-01-01
                    // 00:00:01' that is (11644473600000 + 1000) * 10000 = 116444736010000000.
                    // TIMESTAMPDIFF in SECOND units drops any fractional seconds of the input.
                    DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS ToFileTime;

CREATE DEFINER=`root`@`localhost` FUNCTION `ToFileTime`(DTime DATETIME) RETURNS BIGINT
    DETERMINISTIC
BEGIN
    DECLARE Result BIGINT;
    DECLARE MsecBetween1601And1970 BIGINT;
    DECLARE MsecBetween1970AndDate BIGINT;

    SET MsecBetween1601And1970 = 11644473600000;

    SET MsecBetween1970AndDate = TIMESTAMPDIFF(SECOND,'1970-01-01 00:00:00',DTime)* 1000;

    SET Result = (MsecBetween1601And1970 + MsecBetween1970AndDate) * 10000;

    RETURN (Result);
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
        /// Initializes the database access object for thin clients.
        /// This will create the corresponding table in the database if it doesn't already exist.
        /// If the table already exists, this will verify all the columns to ensure they are the right type and also creates any missing columns.
        /// </summary>
        /// <returns>True if the initialization is successful, False if not.</returns>
        public static bool Init()
        {
            // One try covers the creation, migration, index and cleanup steps. The first exception
            // skips every later step, including CreateDateTimeFunctions; it is logged, and the
            // method returns false.
            try
            {
                // If the table doesn't exist, just create it with all the fields we want
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    // A fresh install gets the whole schema, with all of its indexes, in one
                    // statement. IF NOT EXISTS keeps this harmless if the table appeared between
                    // the TableExists check and this statement. The latin1 charset decides which
                    // characters the text columns can hold.
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `client` (
    `id` VARCHAR(32) NOT NULL PRIMARY KEY,
    `platform` TINYINT NOT NULL DEFAULT 0,
    `agent` TINYINT NOT NULL DEFAULT 0,
    `authorized` TINYINT(1) NOT NULL DEFAULT 0,
    `mac` VARCHAR(32) NOT NULL DEFAULT '',
    `wlan` TINYINT(1) NOT NULL DEFAULT 0,
    `using_wsrelay` TINYINT(1) NOT NULL DEFAULT 0,
    `lastip` VARCHAR(255) NOT NULL DEFAULT '',
    `ipaddress` VARCHAR(255) NOT NULL DEFAULT '',
    `name` VARCHAR(255) NOT NULL DEFAULT '',
    `type` VARCHAR(32) NOT NULL DEFAULT '',
    `vers` VARCHAR(32) NOT NULL DEFAULT '',
    `hw` VARCHAR(255) NOT NULL DEFAULT '',
    `ewf` INT NOT NULL DEFAULT -1,
    `domain_membership` TINYINT NOT NULL DEFAULT 0,
    `domain_name` VARCHAR(255) NOT NULL DEFAULT '',
    `info` TEXT NOT NULL,
    `template_name` TEXT NOT NULL,
    `template_date` VARCHAR(255) NOT NULL DEFAULT '',
    `upgrade_server` TINYINT(1) NOT NULL DEFAULT 0,
    `fwhost_enabled` TINYINT(1) NOT NULL DEFAULT 0,
    `supports_deferral` TINYINT(1) NOT NULL DEFAULT 0,
    `htmlgui_version` VARCHAR(64) NULL DEFAULT NULL,
    `xmlconfig_version` VARCHAR(32) NULL DEFAULT NULL,
    `idle_time` INT NOT NULL DEFAULT -1,
    `alive` TINYINT(1) NOT NULL DEFAULT 0,
    `time_stamp` BIGINT NOT NULL,
    `hdd_cap` INT NOT NULL DEFAULT 0,
    `hdd_free` INT NOT NULL DEFAULT 0,
    `ram_cap` INT NOT NULL DEFAULT 0,
    `ram_free` INT NOT NULL DEFAULT 0,
    `firmware_addons` TEXT NOT NULL,
    `last_vdi_login` BIGINT NOT NULL DEFAULT 0,
    `image_version` VARCHAR(32) NOT NULL DEFAULT '',
    `license_type` VARCHAR(64) NOT NULL DEFAULT '',
    `ewf_state_string` VARCHAR(32) NOT NULL DEFAULT '',
    `has_config` TINYINT(1) NOT NULL DEFAULT 0,
	INDEX `idx_client_alive_id` (`alive` DESC, `id` ASC),
	INDEX `idx_client_platform_alive_id` (`platform`, `alive` DESC, `id` ASC),
	INDEX `idx_client_agent_alive_id` (`agent`, `alive` DESC, `id` ASC),
	INDEX `idx_client_platform_agent_alive` (`platform`, `agent`, `alive` DESC, `name`, `id`),
	INDEX `idx_client_name_alive_id` (`name`, `alive` DESC, `id`),
	INDEX `idx_client_name_lookup` (`name`),
	INDEX `idx_client_lastip_alive_id` (`lastip`, `alive` DESC, `id` ASC),
	INDEX `idx_client_mac_alive_id` (`mac`, `alive` DESC, `id` ASC),
	INDEX `idx_client_authorized_alive_id` (`authorized`, `alive` DESC, `id` ASC),
	INDEX `idx_client_time_alive_id` (`time_stamp` DESC, `alive` DESC, `id` ASC),
	INDEX `idx_client_covering_main` (`alive` DESC, `name` ASC, `id`, `platform`, `agent`, `lastip`, `time_stamp`, `mac`, `authorized`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
                else
                {
                    // Ensure table uses InnoDB engine for ACID compliance and deadlock prevention
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");

                    // If the table already exists, we'll have to go through all the columns and verify them
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "id", "VARCHAR(32)", true);
                    // Existing tables are checked column by column. The last argument of each call
                    // names the column listed just before it in the CREATE TABLE above, so the
                    // chain follows that column order. When you add a column, add it to the CREATE
                    // TABLE, to this chain with its predecessor, and to InsertOrUpdate's
                    // statements if it should be written there.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "platform", "TINYINT", true, "0", "id");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "agent", "TINYINT", true, "0", "platform");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "authorized", "TINYINT(1)", true, "0", "agent");
                    // Defaults are passed as SQL literal text. That is why empty-string defaults
                    // appear here as "''" and the two nullable version columns further down use
                    // "NULL".
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "mac", "VARCHAR(32)", true, "''", "authorized");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "wlan", "TINYINT(1)", true, "0", "mac");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "using_wsrelay", "TINYINT(1)", true, "0", "wlan");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "lastip", "VARCHAR(255)", true, "''", "using_wsrelay");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ipaddress", "VARCHAR(255)", true, "''", "lastip");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "name", "VARCHAR(255)", true, "''", "ipaddress");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "type", "VARCHAR(32)", true, "''", "name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "vers", "VARCHAR(32)", true, "''", "type");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "hw", "VARCHAR(255)", true, "''", "vers");
                    // ewf defaults to -1, the same value as in the CREATE TABLE. UpdateEWFState
                    // later writes plain integers into this column.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ewf", "int", true, "-1", "hw");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "domain_membership", "TINYINT", true, "0", "ewf");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "domain_name", "VARCHAR(255)", true, "''", "domain_membership");
                    // info, template_name and firmware_addons are TEXT columns and are verified
                    // without a default. The CREATE TABLE gives them none either.
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "info", "TEXT", true, "domain_name");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "template_name", "TEXT", false, "info");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "template_date", "VARCHAR(255)", false, "''", "template_name");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "upgrade_server", "TINYINT(1)", true, "0", "template_date");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "fwhost_enabled", "TINYINT(1)", true, "0", "upgrade_server");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "supports_deferral", "TINYINT(1)", true, "0", "fwhost_enabled");
                    // htmlgui_version and xmlconfig_version are the only columns declared NULL
                    // with a NULL default in the CREATE TABLE. Every other column is NOT NULL.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "htmlgui_version", "varchar(64)", false, "NULL", "supports_deferral");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "xmlconfig_version", "varchar(32)", false, "NULL", "htmlgui_version");
                    // Because idle_time defaults to -1, a row that never received an idle reading
                    // never counts as busy in ReadClientData, which needs 0 <= IdleTime.
                    // GetIdleTime returns that -1 as stored.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "idle_time", "int", true, "-1", "xmlconfig_version");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "alive", "TINYINT(1)", true, "0", "idle_time");
                    // time_stamp holds FILETIME ticks, the unit UpdateTimestamp writes and
                    // GetTimestamp reads. A stored value of 0 or less makes GetLastResponded
                    // return null.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "time_stamp", "bigint", true, "-1", "alive");  // was 'long' type
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "hdd_cap", "INT", true, "0", "time_stamp");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "hdd_free", "INT", true, "0", "hdd_cap");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ram_cap", "INT", true, "0", "hdd_free");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ram_free", "INT", true, "0", "ram_cap");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "firmware_addons", "TEXT", true, "ram_free");
                    // last_vdi_login is still verified here and written by InsertOrUpdate, but
                    // ReadClientData skips this column when it fills a ThinClient.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "last_vdi_login", "BIGINT", true, "0", "firmware_addons");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "image_version", "VARCHAR(32)", true, "''", "last_vdi_login");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "license_type", "VARCHAR(64)", true, "''", "image_version");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ewf_state_string", "VARCHAR(32)", true, "''", "license_type");
                    // has_config is written by InsertOrUpdate from HasConfig and by
                    // UpdateHasConfig, which sets only this flag.
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "has_config", "TINYINT(1)", true, "0", "ewf_state_string");

                    // Drop obsolete columns from earlier builds
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "nicList", "BrimelioMgr"))
                    {
                        // Each column is dropped only after ColumnExists confirms it, so repeated
                        // runs of Init don't fail once the column is gone.
                        DBConnection.Instance.DropColumn(TABLE_NAME, "nicList", "BrimelioMgr");
                    }
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "busy", "BrimelioMgr"))
                    {
                        DBConnection.Instance.DropColumn(TABLE_NAME, "busy", "BrimelioMgr");
                    }

                    // Ensure proper indexes for thin clients table
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_alive_id", new string[] { "alive DESC", "id ASC" });
                    // Index names and column lists repeat those of the CREATE TABLE statement,
                    // with ASC or DESC written as in SQL index definitions. Change both places
                    // together when an index changes.
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_platform_alive_id", new string[] { "platform", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_agent_alive_id", new string[] { "agent", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_platform_agent_alive", new string[] { "platform", "agent", "alive DESC", "name", "id" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_name_alive_id", new string[] { "name", "alive DESC", "id" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_name_lookup", new string[] { "name" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_lastip_alive_id", new string[] { "lastip", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_ipaddress_alive_id", new string[] { "ipaddress", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_mac_alive_id", new string[] { "mac", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_authorized_alive_id", new string[] { "authorized", "alive DESC", "id ASC" });
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_time_alive_id", new string[] { "time_stamp DESC", "alive DESC", "id ASC" });
                    // The covering index starts with alive DESC and name. This matches the default
                    // ordering of GetThinClientListPaginated: alive descending, then name.
                    DBConnection.Instance.EnsureIndex(TABLE_NAME, "idx_client_covering_main", new string[] { "alive DESC", "name ASC", "id", "platform", "agent", "lastip", "time_stamp", "mac", "authorized" });
                }

                // Drop the obsolete firmware TC table since we're no longer using it
                DBConnection.Instance.DropTable("tcinfo", "BrimelioMgr");

                // The cleanup runs for both fresh and migrated tables. InsertOrUpdate and Insert
                // refuse the id "Unknown" (case-insensitive), so such rows cannot come back
                // through this class.
                if (DBConnection.Instance.Connected)
                {
                    // Remove any "Unknown" TCs that were saved in due to a bug in some earlier versions
                    DBConnection.Instance.ExecuteCommand("DELETE FROM client WHERE `id` = 'Unknown'");
                }

                // This step is reached only after all table work succeeded. It logs its own
                // failures and never throws back into Init.
                CreateDateTimeFunctions();
                
                // Log initialization completion
                ServerLog.LogMessage("=== DAOThinClient.Init() COMPLETED SUCCESSFULLY ===");
                ServerLog.LogMessage("DAOThinClient: All conversion fixes are now active and ready to use");
                // true means the table, column and index steps completed. It says nothing about
                // whether the SQL functions exist, because CreateDateTimeFunctions handles its
                // errors itself.
                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
            // Reached only when an exception was caught and logged above.
            return false;
        }

        /// <summary>
        /// Clears all thin clients from the database if there are any.
        /// This will truncate the table, so all columns/fields will be reset.
        /// Use this wisely!
        /// </summary>
        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // TRUNCATE empties only the client table. Rows in logical_client, ws_client and
                // locks still carry the removed ids. The list queries then return rows whose tc
                // columns are NULL, and ReadClientData returns null for those, so they are
                // dropped.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }

        /// <summary>
        /// Converts a MySQL field value to the appropriate C# type, handling cross-type conversions.
        /// This prevents InvalidCastException when MySQL returns Int64 for TINYINT fields.
        /// </summary>
        /// <param name="reader">The MySQL data reader.</param>
        /// <param name="index">The field index.</param>
        /// <param name="targetType">The target C# type.</param>
        /// <param name="fieldType">The actual MySQL field type.</param>
        /// <returns>The converted value, or null if conversion fails.</returns>
        private static object ConvertToUnderlyingType(MySqlDataReader reader, int index, Type targetType, Type fieldType)
        {
            // GetSafeValue calls this for enum properties, passing the enum's underlying integral
            // type, and for Nullable<T> properties, passing T. The target type is tested in a
            // fixed order and the first match decides how the column is read. Any exception,
            // including the explicit OverflowException from a range check, ends in the catch,
            // which logs a warning and returns null. Callers must treat null as a failed read, not
            // as a database NULL.
            try
            {
                // Handle string conversion
                if (targetType.Equals(typeof(string)))
                {
                    return reader.GetString(index);
                }
                
                // Handle boolean conversion
                if (targetType.Equals(typeof(bool)))
                {
                    return reader.GetBoolean(index);
                }
                
                // Handle integer conversion - CRITICAL: MySQL TINYINT returns Int64, not Int32
                if (targetType.Equals(typeof(int)))
                {
                    // For integral targets whose reported field type is long or int, the value is
                    // read as Int64 and range-checked before narrowing, so an out-of-range value
                    // fails instead of wrapping. Example: 300 read for an int target yields 300,
                    // while 300 for a byte target is above 255 and the method returns null. Other
                    // field types go to the matching typed getter, which converts or throws by
                    // itself.
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        long longValue = reader.GetInt64(index);
                        // Check for overflow
                        if (longValue < int.MinValue || longValue > int.MaxValue)
                        {
                            throw new OverflowException($"Value {longValue} is outside the range of int");
                        }
                        return (int)longValue;
                    }
                    else
                    {
                        return reader.GetInt32(index);
                    }
                }
                
                // Handle long conversion
                if (targetType.Equals(typeof(long)))
                {
                    // Long targets always use GetInt64, whatever field type is reported; the
                    // reader converts smaller integer columns or throws.
                    return reader.GetInt64(index);
                }
                
                // Handle double conversion
                if (targetType.Equals(typeof(double)))
                {
                    // Double targets accept integer, float or double columns. Integers are widened
                    // from Int64, so values above 2^53 can lose precision.
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        return (double)reader.GetInt64(index);
                    }
                    else if (fieldType.Equals(typeof(float)))
                    {
                        return (double)reader.GetFloat(index);
                    }
                    else
                    {
                        return reader.GetDouble(index);
                    }
                }
                
                // Handle float conversion
                if (targetType.Equals(typeof(float)))
                {
                    // A double narrowed to float by the cast becomes infinity when it is beyond
                    // float range; no exception is raised for that.
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        return (float)reader.GetInt64(index);
                    }
                    else if (fieldType.Equals(typeof(double)))
                    {
                        return (float)reader.GetDouble(index);
                    }
                    else
                    {
                        return reader.GetFloat(index);
                    }
                }
                
                // Handle short conversion
                if (targetType.Equals(typeof(short)))
                {
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        // Same range-checked narrowing as for int. Example: 40000 is above
                        // short.MaxValue 32767, so the method returns null.
                        long longValue = reader.GetInt64(index);
                        if (longValue < short.MinValue || longValue > short.MaxValue)
                        {
                            throw new OverflowException($"Value {longValue} is outside the range of short");
                        }
                        return (short)longValue;
                    }
                    else
                    {
                        return reader.GetInt16(index);
                    }
                }
                
                // Handle byte conversion
                if (targetType.Equals(typeof(byte)))
                {
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        // Example: a stored -1 is below byte.MinValue 0 and yields null, while 255
                        // passes and becomes (byte)255.
                        long longValue = reader.GetInt64(index);
                        if (longValue < byte.MinValue || longValue > byte.MaxValue)
                        {
                            throw new OverflowException($"Value {longValue} is outside the range of byte");
                        }
                        return (byte)longValue;
                    }
                    else
                    {
                        return reader.GetByte(index);
                    }
                }
                
                // Handle sbyte conversion
                if (targetType.Equals(typeof(sbyte)))
                {
                    if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                    {
                        // Example: -129 is below sbyte.MinValue -128 and yields null, while -128
                        // through 127 pass unchanged.
                        long longValue = reader.GetInt64(index);
                        if (longValue < sbyte.MinValue || longValue > sbyte.MaxValue)
                        {
                            throw new OverflowException($"Value {longValue} is outside the range of sbyte");
                        }
                        return (sbyte)longValue;
                    }
                    else
                    {
                        return reader.GetSByte(index);
                    }
                }
                
                // Handle DateTime conversion
                if (targetType.Equals(typeof(DateTime)))
                {
                    // DateTime targets read the column with GetDateTime; a column the reader
                    // cannot present as a date throws and ends in null.
                    return reader.GetDateTime(index);
                }
                
                // Fallback: Try generic conversion with Convert.ChangeType
                var value = reader.GetValue(index);
                // Fallback for any other target: the raw boxed value is returned as is when it is
                // already assignable to the target. Otherwise Convert.ChangeType attempts an
                // IConvertible conversion; an incompatible value throws there, including DBNull
                // for a value type, and the method returns null.
                if (value != null && targetType.IsAssignableFrom(value.GetType()))
                {
                    return value;
                }
                
                return Convert.ChangeType(value, targetType);
            }
            catch (Exception ex)
            {
                LogWarning($"ConvertToUnderlyingType: Failed to convert value at index {index} from {fieldType.Name} to {targetType.Name}: {ex.Message}");
                // Returning null, not rethrowing, lets GetSafeValue and ReadClientData continue
                // with the remaining columns.
                return null;
            }
        }
        
        /// <summary>
        /// Safely handles type conversion for MySQL database values, handling enums and other complex types.
        /// This is the additional fix needed to prevent crashes when properties have non-standard underlying types.
        /// ENHANCED VERSION: Handles cross-type conversions (e.g., MySQL Int64 to C# int properties).
        /// </summary>
        /// <param name="reader">The MySQL data reader.</param>
        /// <param name="index">The field index.</param>
        /// <param name="propertyType">The property type to convert to.</param>
        /// <param name="fieldType">The actual MySQL field type.</param>
        /// <returns>The converted value, or null if conversion fails.</returns>
        private static object GetSafeValue(MySqlDataReader reader, int index, Type propertyType, Type fieldType)
        {
            // ReadClientData calls this once per non-NULL column. The type ladder matches
            // ConvertToUnderlyingType for string, bool, numeric and DateTime properties, and this
            // method also handles enum and Nullable<T> properties by delegating to it.
            // ReadClientData skips NULL columns beforehand, so the typed getters here never see a
            // NULL value from that caller.
            try
            {
                // The raw value is fetched first but used only by the final fallback; each typed
                // branch reads the column again through its own getter.
                var value = reader.GetValue(index);
                
                // Handle specific types that cause issues
                if (propertyType.Equals(typeof(string)))
                {
                    // string and bool properties rely on the reader's own conversion. A column the
                    // reader can't return as string or boolean throws, is logged below, and yields
                    // null.
                    return reader.GetString(index);
                }
                else if (propertyType.Equals(typeof(bool)))
                {
                    return reader.GetBoolean(index);
                }
                                 else if (propertyType.Equals(typeof(int)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to Int32)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         long longValue = reader.GetInt64(index);
                         if (longValue < int.MinValue || longValue > int.MaxValue)
                         {
                             throw new OverflowException($"Value {longValue} is outside the range of int");
                         }
                         // Example: a stored 7 in a column reported as long becomes the int 7; a
                         // value above 2147483647 raises the OverflowException and ends in null.
                         return (int)longValue;
                     }
                     else
                     {
                         return reader.GetInt32(index);
                     }
                 }
                 else if (propertyType.Equals(typeof(long)))
                 {
                     return reader.GetInt64(index);
                 }
                                 else if (propertyType.Equals(typeof(double)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to Double)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         // Example: a BIGINT 4096 read for a double property becomes 4096.0.
                         return (double)reader.GetInt64(index);
                     }
                     else if (fieldType.Equals(typeof(float)))
                     {
                         return (double)reader.GetFloat(index);
                     }
                     else
                     {
                         return reader.GetDouble(index);
                     }
                 }
                 else if (propertyType.Equals(typeof(float)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to Float)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         return (float)reader.GetInt64(index);
                     }
                     else if (fieldType.Equals(typeof(double)))
                     {
                         // Narrowing a double to float can round; a value beyond float range
                         // becomes infinity rather than an error.
                         return (float)reader.GetDouble(index);
                     }
                     else
                     {
                         return reader.GetFloat(index);
                     }
                 }
                                 else if (propertyType.Equals(typeof(short)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to Short)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         long longValue = reader.GetInt64(index);
                         if (longValue < short.MinValue || longValue > short.MaxValue)
                         {
                             throw new OverflowException($"Value {longValue} is outside the range of short");
                         }
                         return (short)longValue;
                     }
                     else
                     {
                         return reader.GetInt16(index);
                     }
                 }
                 else if (propertyType.Equals(typeof(byte)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to Byte)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         long longValue = reader.GetInt64(index);
                         if (longValue < byte.MinValue || longValue > byte.MaxValue)
                         {
                             throw new OverflowException($"Value {longValue} is outside the range of byte");
                         }
                         return (byte)longValue;
                     }
                     else
                     {
                         return reader.GetByte(index);
                     }
                 }
                 else if (propertyType.Equals(typeof(sbyte)))
                 {
                     // CRITICAL FIX: Handle cross-type conversions (e.g., Int64 to SByte)
                     if (fieldType.Equals(typeof(long)) || fieldType.Equals(typeof(int)))
                     {
                         long longValue = reader.GetInt64(index);
                         if (longValue < sbyte.MinValue || longValue > sbyte.MaxValue)
                         {
                             throw new OverflowException($"Value {longValue} is outside the range of sbyte");
                         }
                         return (sbyte)longValue;
                     }
                     else
                     {
                         return reader.GetSByte(index);
                     }
                 }
                else if (propertyType.Equals(typeof(DateTime)))
                {
                    return reader.GetDateTime(index);
                }
                else if (propertyType.IsEnum)
                {
                    // For enums, we need to convert handling cross-type conversions
                    var underlyingType = Enum.GetUnderlyingType(propertyType);
                    // Enum properties are read through the enum's underlying integral type. A
                    // column holding 2 therefore becomes Enum.ToObject(propertyType, 2), even when
                    // 2 is not a named member. A null from the converter marks a failed read, and
                    // returning null makes ReadClientData leave the property at its default.
                    var underlyingValue = ConvertToUnderlyingType(reader, index, underlyingType, fieldType);
                    if (underlyingValue != null)
                    {
                        return Enum.ToObject(propertyType, underlyingValue);
                    }
                    return null;
                }
                else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    // Handle nullable types
                    var underlyingType = Nullable.GetUnderlyingType(propertyType);
                    // For a Nullable<> type GetUnderlyingType always returns a type, so this
                    // branch always returns. SetValue on a T? property accepts the boxed T it
                    // produces.
                    if (underlyingType != null)
                    {
                        return ConvertToUnderlyingType(reader, index, underlyingType, fieldType);
                    }
                }
                
                // Fallback: Try generic conversion
                if (value != null && propertyType.IsAssignableFrom(value.GetType()))
                {
                    // Only types the ladder above does not name reach this point; they get the raw
                    // value when assignable, else Convert.ChangeType.
                    return value;
                }
                
                return Convert.ChangeType(value, propertyType);
            }
            catch (Exception ex)
            {
                LogWarning($"GetSafeValue: Failed to convert value at index {index} from {fieldType.Name} to {propertyType.Name}: {ex.Message}");
                // After this warning ReadClientData logs its own null warning and leaves the
                // property unset.
                return null;
            }
        }

        /// <summary>
        /// Evaluates the current data pointed by a MySQL data reader and reads all the thin client information.
        /// Does a significant amount of processing if requested.
        /// </summary>
        /// <param name="reader">The MySQL data reader.</param>
        /// <param name="retainExtendedInfo">If true, keeps all extended client info in the client's Info string. Otherwise removes them for easier programmability on the MGR console.</param>
        /// <returns>All thin client's information.</returns>
        public static ThinClient ReadClientData(MySqlDataReader reader, bool retainExtendedInfo = false)
        {
            // The caller must already have advanced the reader with Read(); this method never
            // calls Read. Column 0 must be the client id, as in every SELECT tc.* or t1.* query in
            // this class. The list queries start from logical_client and LEFT JOIN client, so a
            // logical client with no client row has NULL in column 0. For such a row this returns
            // null, and callers drop it.
            ThinClient t = null;
            try
            {
                if (reader.HasRows && !reader.IsDBNull(0))
                {
                    // The id comes from the named "id" column. The loop below starts at index 1
                    // and so skips column 0, which is expected to hold that same id.
                    t = new ThinClient(reader["id"] as string);
                    // Property descriptors are fetched once per row and reused for every column
                    // lookup below.
                    var thinClientFields = System.ComponentModel.TypeDescriptor.GetProperties(typeof(ThinClient));
                    
                    // CRITICAL: Process ALL fields first (including alive status) before any processing logic
                    for (int i = 1; i < reader.FieldCount; i++)
                    {
                        // Each column name is matched against the DbFieldName attributes of
                        // ThinClient's properties. Joined columns such as wsrelay_ip or grpName
                        // are filled only if a property carries a matching attribute, and columns
                        // without a match are ignored. NULL columns are skipped and keep the
                        // property default, which is what happens for rows with no ws_client or
                        // locks match.
                        var fieldName = reader.GetName(i);
                        var fieldType = reader.GetFieldType(i);
                        var thinClientProp = DbFieldNameAttr.FindInCollection(thinClientFields, fieldName);
                        if (thinClientProp != null && !reader.IsDBNull(i) && !fieldName.Equals("last_vdi_login", StringComparison.OrdinalIgnoreCase)/* Ignore this field in clients' table because they use it incorrectly*/)
                        {
                            try
                            {
                                // A failed conversion for one column is logged and the loop
                                // continues, so a row with one bad column still gives a client
                                // with the other properties filled.
                                var safeValue = GetSafeValue(reader, i, thinClientProp.PropertyType, fieldType);
                                if (safeValue != null)
                                {
                                    thinClientProp.SetValue(t, safeValue);
                                }
                                else
                                {
                                    LogWarning("ReadClientData: GetSafeValue returned null for field " + fieldName + "");
                                }
                            }
                            catch (Exception ex)
                            {
                                LogError("ReadClientData: CRITICAL ERROR - Failed to set property " + fieldName + " (type: " + thinClientProp.PropertyType.Name + ", field type: " + fieldType.Name + "): " + ex.Message + "");
                                LogError($"ReadClientData: Exception details: {ex}");
                                
                                // Check whether the raw value can be read at all
                                try
                                {
                                    // The value read here is discarded; the call only shows in the
                                    // log whether the raw value itself can be read.
                                    reader.GetValue(i);
                                }
                                catch (Exception valueEx)
                                {
                                    LogError($"ReadClientData: Could not get raw value for debugging: {valueEx.Message}");
                                }
                            }
                        }
                    }
                    
                    // Extract alive status from database BEFORE any checks
                    bool aliveFromDb = false;
                    // aliveFromDb records the stored flag and is used below to decide whether a
                    // write-back is needed. If the alive column is absent, both the
                    // negative-ordinal branch and the IndexOutOfRangeException catch leave
                    // aliveFromDb false and t.Alive at whatever the loop set.
                    try
                    {
                        // Check if "alive" column exists in the result set
                        var ordinal = reader.GetOrdinal("alive");
                        if (ordinal >= 0)
                        {
                            aliveFromDb = reader.GetBoolean("alive");
                            t.Alive = aliveFromDb;
                        }
                        else
                        {
                            LogDebug($"ReadClientData: Alive column not found in result set for {t.Id}");
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        // Column doesn't exist in result set - use default value
                        LogDebug($"ReadClientData: Alive column doesn't exist in result set for {t.Id}");
                    }

                    // Remove extended info and save them to appropriate fields if not asked to retain
                    if (!retainExtendedInfo)
                    {
                        // Extended info is parsed after all columns are set and before the
                        // connection checks. With retainExtendedInfo true, the Info string stays
                        // as loaded.
                        t.ParseExtendedInfoAndRemove();
                    }

                    // CRITICAL: Always check memory statuses to override database alive field
                    var memberConnInfo = AgentConnections.GetInfo(t.Id);
                    // The in-memory connection table overrides the database. A client found there
                    // is always reported alive, and the stored alive flag is rewritten only when
                    // it differed from aliveFromDb.
                    if (memberConnInfo != null)
                    {
                        // Client is connected in memory - set alive to true regardless of database
                        t.Alive = true;
                        if (t.Alive != aliveFromDb)
                        {
                            DAOThinClient.UpdateAliveStatus(t.Id, t.Alive);
                        }

                        t.UsingWsRelay = memberConnInfo.UsingWsRelay;
                        // When the live connection uses a WebSocket relay, IP is taken from the
                        // stored LastIP; otherwise it is the address of the connection's public
                        // endpoint. IpEndPoint and FwHostEnabled always come from the live
                        // connection.
                        t.IP = t.UsingWsRelay ? t.LastIP : memberConnInfo.PublicEndPoint.Address.ToString();
                        t.IpEndPoint = memberConnInfo.Host;
                        t.FwHostEnabled = memberConnInfo.FwHostEnabled;
                        // This write runs on every read of a connected client, whether or not the
                        // address changed. It puts the same value into both ipaddress and lastip,
                        // so listing N connected clients issues N extra UPDATE statements.
                        DAOThinClient.UpdateIpAddress(t.Id, t.IP);
                    }
                    else
                    {
                        // Client is not connected in memory - ensure alive is false
                        // If the client's database entry says it's alive but it's not in memory, 
                        // it means it disconnected unexpectedly or the server was restarted
                        if (t.Alive)
                        {
                            // A stored alive flag with no live connection is cleared both in the
                            // object and in the database. Stale flags, for example after a server
                            // restart, are therefore corrected whenever the row is read.
                            t.Alive = false;
                            DAOThinClient.UpdateAliveStatus(t.Id, false);
                        }

                        // If no IP address recorded, assign the last known IP Address to the TC so an admin remote login app can also use this
                        if (string.IsNullOrEmpty(t.IP) || t.IP.EqualsIgnoreCase("Unknown"))
                        {
                            if (!string.IsNullOrEmpty(t.LastIP) && !t.LastIP.EqualsIgnoreCase("Unknown"))
                            {
                                t.IP = t.LastIP;
                            }
                        }
                    }

                    // Now check if client is busy after everything is processed
                    var userIdlePeriod = CC.Instance.UserIdlePeriod;
                    // A client is busy only when it is online and has been idle for less than the
                    // configured period; a negative idle time counts as no reading. Example: with
                    // UserIdlePeriod 300, an alive client with IdleTime 120 is busy, while
                    // IdleTime 300, the default -1, or any offline client is not busy.
                    t.IsUserBusy = (t.Alive && t.IdleTime >= 0 && t.IdleTime < userIdlePeriod);
                }
            }
            catch (Exception ex)
            {
                LogError($"ReadClientData: CRITICAL ERROR - Exception in enhanced ReadClientData: {ex.Message}");
                if (ServerLog.DebugLogging)
                {
                    ServerLog.LogException(Level.VERBOSE, ex);
                }
                // Any other exception discards the partly built client, and the caller sees null.
                // The full exception is logged only when debug logging is on.
                t = null;
            }
            return t;
        }

        /// <summary>
        /// Gets the specified thin client from the database.
        /// Note: This does not query the DisplayStation class, so although the data are up to date in the database,
        /// those values might yet not be updated by the DisplayStation (e.g. IdleTime).
        /// If that's the case, then you'll want to use DisplayStation.Find(id) instead of this method.
        /// </summary>
        /// <param name="id">The MAC address of the thin client.</param>
        /// <returns>The specified thin client if found, null if not found.</returns>
        public static ThinClient Get(string id)
        {
            // Returns null while disconnected, when the id is absent from either logical_client or
            // client, or after any exception, which is logged. The WHERE on tc.id means a matching
            // client row is required despite the LEFT JOIN. Only the first returned row is read.
            if (DBConnection.Instance.Connected)
            {
                try
                {
                    using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM logical_client AS lc
LEFT JOIN client AS tc ON lc.`id` = tc.`id`
LEFT JOIN ws_client AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN thinclient_group AS grp ON lc.`grpid` = grp.`id`
WHERE tc.`id` = @id", new MySqlParameter("@id", id)))
                    {
                        // A using statement accepts a null reader and just skips Dispose, so the
                        // null check here only stops the reads.
                        if (reader != null && reader.HasRows)
                        {
                            if (reader.Read())
                            {
                                return ReadClientData(reader);
                            }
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
        /// Gets a list of all of the thin clients by query the database.
        /// </summary>
        /// <returns>A list of all of the thin clients.</returns>
        public static List<ThinClient> GetClientList(ClientPlatform? platformToFilter = null, AgentType? agentType = null)
        {
            List<ThinClient> list = new List<ThinClient>();
            if (DBConnection.Instance.Connected)
            {
                // "WHERE 1 = 1" lets each optional filter be appended with a leading AND. A null
                // or Unknown filter adds no condition. Exceptions from this query are not caught
                // here and reach the caller.
                StringBuilder sb = new StringBuilder(@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM logical_client AS lc
LEFT JOIN client AS tc ON lc.`id` = tc.`id`
LEFT JOIN ws_client AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN thinclient_group AS grp ON lc.`grpid` = grp.`id`
WHERE 1 = 1");
                if (platformToFilter != null && platformToFilter != ClientPlatform.Unknown)
                {
                    // The filter value is the enum's integer value written as a literal, the same
                    // encoding InsertOrUpdate stores in the platform column.
                    sb.Append($"\nAND tc.`platform` = {(int)platformToFilter}");
                }
                if (agentType != null && agentType != AgentType.Unknown)
                {
                    sb.Append($"\nAND tc.`agent` = {(int)agentType}");
                }
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    // Logical clients with no client row come back null from ReadClientData and
                    // are not added, so the list can be shorter than the number of rows read.
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        var tc = ReadClientData(reader);
                        if (null != tc)
                        {
                            list.Add(tc);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Gets a list of thin clients based on a search criteria.
        /// </summary>
        /// <param name="criteria">The search criteria to use.</param>
        /// <returns>The result of the search.</returns>
        public static List<ThinClient> GetClientList(string criteria)
        {
            List<ThinClient> list = new List<ThinClient>();
            // A null or blank criteria returns an empty list without a query. Otherwise the text
            // is placed after WHERE unchanged, so it must be a complete SQL condition and may
            // refer to the aliases tc, ws, lk, lc and grp of this query.
            if (DBConnection.Instance.Connected && !string.IsNullOrWhiteSpace(criteria))
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM logical_client AS lc
LEFT JOIN client AS tc ON lc.`id` = tc.`id`
LEFT JOIN ws_client AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN thinclient_group AS grp ON lc.`grpid` = grp.`id`
WHERE {criteria}"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        var tc = ReadClientData(reader);
                        if (null != tc)
                        {
                            list.Add(tc);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Gets a list of all IP addresses that are in the database.
        /// </summary>
        /// <returns>A list of all the IP addresses that are saved.</returns>
        public static List<string> GetIpAddressList()
        {
            List<string> addrList = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                // Distinct lastip values, ordered by the column's collation. lastip defaults to
                // '', so an empty string can be one of the entries.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT DISTINCT `lastip` FROM client ORDER BY `lastip`"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        addrList.Add(reader.GetStringOrDefault("lastip"));
                    }
                }
            }
            return addrList;
        }

        /// <summary>
        /// Gets the name of the specified thin client.
        /// </summary>
        /// <param name="id">The ID (aka MAC Address) of the thin client.</param>
        /// <returns>The name of the specified thin client.</returns>
        public static string GetName(string id)
        {
            // An empty string is returned both when no row exists and while disconnected, so this
            // can't tell a missing client from a client with an empty name; Exists answers that.
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `name` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetStringOrDefault("name");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the client's last IP Address that was recorded.
        /// </summary>
        /// <param name="id">The ID (i.e. MAC address) of the client.</param>
        /// <returns>The client's last IP Address.</returns>
        public static string GetLastIP(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // An empty string likewise means no row, a disconnected database, or an empty
                // stored address.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `lastip` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetStringOrDefault("lastip");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Determines if the client was using a WebSocket relay last time it was connected to the server.
        /// </summary>
        /// <param name="id">The ID (i.e. MAC address) of the client.</param>
        /// <returns>True if the Client was using a remote relay, False if not.</returns>
        public static bool WasUsingWsRelay(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // false covers a missing row and a disconnected database as well as a stored 0.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `using_wsrelay` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetBooleanOrDefault("using_wsrelay");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the specified client's physical platform (Brimelio or Brimelio PC).
        /// </summary>
        /// <param name="id">The ID of the thin client.</param>
        /// <returns>The specified client's physical platform.</returns>
        public static ClientPlatform GetPlatform(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `platform` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        // The value at ordinal 0 is read with GetInt16 and cast to the enum
                        // without checking that it is a defined member. A missing row or a
                        // disconnected database gives Unknown.
                        return (ClientPlatform)reader.GetInt16(0);
                    }
                }
            }
            return ClientPlatform.Unknown;
        }

        /// <summary>
        /// Gets the specified client's agent type.
        /// </summary>
        /// <param name="id">The ID of the client.</param>
        /// <returns>The client's agent type (e.g. Thin Client, Teacher OS, Admin OS)</returns>
        public static AgentType GetAgentType(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `agent` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        // Same encoding as the platform column: the stored integer cast directly
                        // to AgentType, with Unknown when there is no row.
                        return (AgentType)reader.GetInt16(0);
                    }
                }
            }
            return AgentType.Unknown;
        }

        /// <summary>
        /// Gets the specified thin client's hardware information as an array.
        /// </summary>
        /// <param name="id">The ID of the thin client.</param>
        /// <returns>The thin client's hardware information.</returns>
        public static double[] GetHardwareInfo(string id)
        {
            // hw holds four semicolon-separated numbers in the order HDD capacity, HDD free, RAM
            // capacity, RAM free, as written by InsertOrUpdate and UpdateHardwareInfo. Example:
            // "32000;12000.5;4096;1024" becomes {32000, 12000.5, 4096, 1024}. The result always
            // has four elements; extra parts are ignored.
            var hwstr = string.Empty;
            var hwarr = new double[4];
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `hw` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        hwstr = reader.GetStringOrDefault("hw");
                    }
                }
                // The array stays all zero when there is no row, when hw is blank or has fewer
                // than four parts, or when any part fails to parse. It is replaced only after all
                // four conversions succeed, and the empty catch hides the parse error.
                try
                {
                    if (!string.IsNullOrWhiteSpace(hwstr))
                    {
                        var strings = hwstr.Split(';');
                        if (strings.Length >= 4)
                        {
                            hwarr = new double[] { Convert.ToDouble(strings[0]), Convert.ToDouble(strings[1]), Convert.ToDouble(strings[2]), Convert.ToDouble(strings[3]) };
                        }
                    }
                }
                catch { }
            }
            return hwarr;
        }

        /// <summary>
        /// Gets the specified client's firmware's version string.
        /// </summary>
        /// <param name="id">The ID of the client to look for in the database.</param>
        /// <returns>The firmware version string of the specified client.</returns>
        public static string GetVersionString(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // Returns the raw vers text, the same column FindFirmwareHost matches against its
                // version pattern or exact version.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `vers` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetStringOrDefault("vers");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets a list of the ID (aka MAC address) of all thin clients from the database.
        /// </summary>
        /// <returns>The list of all thin clients' IDs (aka MAC addresses).</returns>
        public static List<string> GetIdList(ClientPlatform? platformToFilter = null, AgentType? agentType = null)
        {
            List<string> ids = new List<string>();
            if (DBConnection.Instance.Connected)
            {

                // Reads the client table alone, so unlike GetClientList this also returns ids that
                // have no logical_client row. DISTINCT on the primary key does not change the
                // result. Platform and agent filters are added as integer literals only when they
                // are set and not Unknown.
                StringBuilder sb = new StringBuilder(@"
SELECT DISTINCT `id`
FROM client
WHERE 1 = 1");
                if (platformToFilter != null && platformToFilter != ClientPlatform.Unknown)
                {
                    sb.Append($"\nAND `platform` = {(int)platformToFilter}");
                }
                if (agentType != null && agentType != AgentType.Unknown)
                {
                    sb.Append($"\nAND `agent` = {(int)agentType}");
                }
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(sb.ToString()))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        // id is the NOT NULL primary key, so GetString does not meet a NULL here.
                        ids.Add(reader.GetString("id"));
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Gets a list of ID (aka MAC addresss) of thin clients that are a part of the specified criteria.
        /// </summary>
        /// <param name="criteria">The criterion to apply to the SQL statement.</param>
        /// <returns>List of ID's as strings.</returns>
        public static List<string> GetIdList(string criteria)
        {
            List<string> ids = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                // This overload names the tables t1 (client), t2 (ws_client) and t3 (locks), not
                // the aliases GetClientList(string) uses, so the criteria text must use these
                // names. It is placed after WHERE unchanged, and client rows match whether or not
                // they have a logical_client row.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($@"
SELECT t1.`id` FROM client AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN locks AS t3 ON t1.`id` = t3.`name`
WHERE {criteria}"))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                    {
                        ids.Add(reader.GetString("id"));
                    }
                }
            }
            return ids;
        }

        /// <summary>
        /// Determines if a thin client exists with the specified logical name.
        /// </summary>
        /// <param name="name">The name of the logical client to check.</param>
        /// <returns>True if the name exists, False if not.</returns>
        public static bool NameExists(string name)
        {
            // Short-circuit evaluation returns false without a query while disconnected. SELECT
            // EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM client WHERE `name` = @name LIMIT 1)", new MySqlParameter("@name", name)));
        }

        /// <summary>
        /// Determines if a thin client with the specified ID exists.
        /// </summary>
        /// <param name="id">The ID of the client to check.</param>
        /// <returns>True if the client exists, false if not.</returns>
        public static bool Exists(string id)
        {
            // Same pattern as NameExists, keyed on the primary key; UpdateId relies on this to
            // skip unknown ids.
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM client WHERE `id` = @id LIMIT 1)", new MySqlParameter("@id", id)));
        }

        /// <summary>
        /// Returns the total number of thin clients in the database.
        /// </summary>
        /// <returns>The number of clients in the list.</returns>
        public static int Count()
        {
            if (DBConnection.Instance.Connected)
            {
                // Counts rows of the client table only, whether or not they appear in
                // logical_client. While disconnected the method returns 0 without a query.
                var count = DBConnection.Instance.ExecuteScalar("SELECT COUNT(DISTINCT `id`) FROM client");
                if (!Convert.DBNull.Equals(count))
                {
                    return Convert.ToInt32(count);
                }
            }
            return 0;
        }

        /// <summary>
        /// Inserts the specified thin client into the database if it doesn't already exist.
        /// If the client exists, this will overwrite all its related information if specified.
        /// </summary>
        /// <param name="tc">The thin client to insert/update in the database.</param>
        /// <param name="overwriteAll">Determines if the client's information should only be inserted and not updated if it already exists in the database.</param>
        public static void InsertOrUpdate(ThinClient tc, bool overwriteAll = false)
        {
            // Nothing is written while disconnected or when the id equals "Unknown"
            // case-insensitively. This matches the rows Init deletes.
            if (DBConnection.Instance.Connected && !tc.Id.EqualsIgnoreCase("Unknown"))
            {
                // One parameter array serves both statements. hw is built from the same four
                // numbers that also go into hdd_cap, hdd_free, ram_cap and ram_free, so both forms
                // agree after this call; for example 32000, 12000, 4096 and 1024 give
                // "32000;12000;4096;1024". @upgrade_server appears only in the update clauses, so
                // a newly inserted row gets the column default 0.
                MySqlParameter[] para = {
                    new MySqlParameter("@id", tc.Id),
                    new MySqlParameter("@platform", (int)tc.Platform),
                    new MySqlParameter("@agent", (int)tc.AgentType),
                    new MySqlParameter("@authorized", tc.Authorized),
                    new MySqlParameter("@mac", tc.MAC),
                    new MySqlParameter("@wlan", tc.WLAN),
                    new MySqlParameter("@using_wsrelay", tc.UsingWsRelay),
                    new MySqlParameter("@lastip", tc.LastIP),
                    new MySqlParameter("@ipaddress", tc.IpAddress),
                    new MySqlParameter("@alive", tc.Alive),
                    new MySqlParameter("@name", tc.Name),
                    new MySqlParameter("@type", tc.Model),
                    new MySqlParameter("@vers", tc.VersionString),
                    new MySqlParameter("@hw", $"{tc.HDDCap};{tc.HDDFree};{tc.RAMCap};{tc.RAMFree}"),
                    new MySqlParameter("@ewf", (int)tc.EWFState),
                    new MySqlParameter("@domain_membership", (int)tc.DomainMembership),
                    new MySqlParameter("@domain_name", tc.DomainName),
                    new MySqlParameter("@info", tc.InfoString),
                    new MySqlParameter("@template_name", tc.template_name),
                    new MySqlParameter("@template_date", tc.TemplateAppliedDateString),
                    new MySqlParameter("@upgrade_server", tc.IsUpgradeServer),
                    new MySqlParameter("@fwhost_enabled", tc.FwHostEnabled),
                    new MySqlParameter("@supports_deferral", tc.SupportsDeferral),
                    new MySqlParameter("@htmlgui_version", tc.HtmlGuiVersion),
                    new MySqlParameter("@xmlconfig_version", tc.XmlConfigVersion),
                    new MySqlParameter("@idle_time", tc.IdleTime),
                    new MySqlParameter("@time_stamp", tc.FtTimestamp),
                    new MySqlParameter("@hdd_cap", tc.HDDCap),
                    new MySqlParameter("@hdd_free", tc.HDDFree),
                    new MySqlParameter("@ram_cap", tc.RAMCap),
                    new MySqlParameter("@ram_free", tc.RAMFree),
                    new MySqlParameter("@firmware_addons", tc.FirmwareAddons),
                    new MySqlParameter("@last_vdi_login", tc.LastVdiUserLogin),
                    new MySqlParameter("@image_version", tc.ImageVersion),
                    new MySqlParameter("@license_type", tc.LicenseType),
                    new MySqlParameter("@ewf_state_string", tc.EWFStateString),
                    new MySqlParameter("@has_config", tc.HasConfig)
                };
                // Both branches update an existing row through ON DUPLICATE KEY UPDATE, which
                // MySQL applies even with INSERT IGNORE; IGNORE only turns other errors into
                // warnings. The branches differ only in the info column. overwriteAll writes
                // InfoString directly, while the other branch leaves info out of the statement and
                // sets it afterwards through UpdateInfo.
                if (overwriteAll)
                {
                    DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `ipaddress`, `alive`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `info`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`, `hdd_cap`, `hdd_free`, `ram_cap`, `ram_free`, `firmware_addons`,
    `last_vdi_login`, `image_version`, `license_type`, `ewf_state_string`, `has_config`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @ipaddress, @alive, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @info, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp, @hdd_cap, @hdd_free, @ram_cap, @ram_free, @firmware_addons,
    @last_vdi_login, @image_version, @license_type, @ewf_state_string, @has_config)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `ipaddress` = @ipaddress, `alive` = @alive, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name, `info` = @info,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp, `hdd_cap` = @hdd_cap, `hdd_free` = @hdd_free, `ram_cap` = @ram_cap,
    `ram_free` = @ram_free, `firmware_addons` = @firmware_addons, `last_vdi_login` = @last_vdi_login, `image_version` = @image_version,
    `license_type` = @license_type, `ewf_state_string` = @ewf_state_string, `has_config` = @has_config", para);
                }
                else
                {
                    DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `agent`, `authorized`, `mac`, `wlan`, `using_wsrelay`, `lastip`, `ipaddress`, `alive`, `name`, `type`,
    `vers`, `hw`, `ewf`, `domain_membership`, `domain_name`, `template_name`, `template_date`, `fwhost_enabled`,
    `supports_deferral`, `htmlgui_version`, `xmlconfig_version`, `idle_time`, `time_stamp`, `hdd_cap`, `hdd_free`, `ram_cap`, `ram_free`, `firmware_addons`,
    `last_vdi_login`, `image_version`, `license_type`, `ewf_state_string`, `has_config`)
VALUES (@id, @platform, @agent, @authorized, @mac, @wlan, @using_wsrelay, @lastip, @ipaddress, @alive, @name, @type, @vers, @hw, @ewf,
    @domain_membership, @domain_name, @template_name, @template_date, @fwhost_enabled, @supports_deferral,
    @htmlgui_version, @xmlconfig_version, @idle_time, @time_stamp, @hdd_cap, @hdd_free, @ram_cap, @ram_free, @firmware_addons,
    @last_vdi_login, @image_version, @license_type, @ewf_state_string, @has_config)
ON DUPLICATE KEY UPDATE `platform` = @platform, `agent` = @agent, `authorized` = @authorized, `mac` = @mac,
    `using_wsrelay` = @using_wsrelay, `wlan` = @wlan, `lastip` = @lastip, `ipaddress` = @ipaddress, `alive` = @alive, `name` = @name, `type` = @type, `vers` = @vers,
    `hw` = @hw, `ewf` = @ewf, `domain_membership` = @domain_membership, `domain_name` = @domain_name,
    `template_name` = @template_name, `template_date` = @template_date, `upgrade_server` = @upgrade_server,
    `fwhost_enabled` = @fwhost_enabled, `supports_deferral` = @supports_deferral, `htmlgui_version` = @htmlgui_version,
    `xmlconfig_version` = @xmlconfig_version, `idle_time` = @idle_time, `time_stamp` = @time_stamp, `hdd_cap` = @hdd_cap, `hdd_free` = @hdd_free, `ram_cap` = @ram_cap,
    `ram_free` = @ram_free, `firmware_addons` = @firmware_addons, `last_vdi_login` = @last_vdi_login, `image_version` = @image_version,
    `license_type` = @license_type, `ewf_state_string` = @ewf_state_string, `has_config` = @has_config", para);

                    // A blank InfoString leaves the stored info as it was. A non-blank one goes
                    // through UpdateInfo in append mode, which keeps the stored Comment entry.
                    if (!string.IsNullOrWhiteSpace(tc.InfoString))
                    {
                        UpdateInfo(tc.Id, tc.InfoString);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts/Updates the specified thin client in the database.
        /// </summary>
        /// <param name="id">The ID (MAC Address) of the thin client.</param>
        /// <param name="platform">The physical platform of the thin client.</param>
        /// <param name="agent">The agent type of the thin client.</param>
        public static void Insert(string id, ClientPlatform platform, AgentType agent)
        {
            // Inserts the id with platform and agent, all other columns taking their defaults. On
            // an existing row it updates platform and agent and also resets domain_membership to 0
            // and domain_name to empty, so UpdateDomainInfo has to run again to restore domain
            // data.
            if (DBConnection.Instance.Connected && !id.EqualsIgnoreCase("Unknown"))
            {
                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO client (`id`, `platform`, `domain_membership`, `domain_name`, `agent`)
VALUES (@id, @platform, @domain_membership, @domain_name, @agent)
ON DUPLICATE KEY UPDATE `platform` = @platform, `domain_membership` = @domain_membership,
    `domain_name` = @domain_name, `agent` = @agent",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@platform", (int)platform),
                        new MySqlParameter("@domain_membership", false),
                        new MySqlParameter("@domain_name", string.Empty),
                        new MySqlParameter("@agent", (int)agent));
            }
        }

        /// <summary>
        /// Deletes a client from the database.
        /// </summary>
        /// <param name="id">The ID of the client to delete.</param>
        public static void Delete(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes only the client row. ws_client data is removed through
                // DeleteWsRelayInfo, and logical_client and locks rows are not touched here.
                DBConnection.Instance.ExecuteCommand("DELETE FROM client WHERE `id` = @id", new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the specified client's general information.
        /// </summary>
        /// <param name="id">The ID of the client to update info for.</param>
        /// <param name="info">The new info.</param>
        /// <param name="append">Determines if the info should just be appended to the existing info.  If false, it will overwrite it.</param>
        public static void UpdateInfo(string id, string info, bool append = true)
        {
            if (DBConnection.Instance.Connected)
            {
                MySqlParameter para = null;
                // In append mode the stored info isn't merged key by key. The new info replaces
                // it, and only the stored Comment entry is copied over, replacing any Comment in
                // the new info. Example: stored keys A and Comment "Lab 2", new keys B and Comment
                // "x", give B and Comment "Lab 2"; A is dropped. A blank stored info or a missing
                // row means the new text is written unchanged, as when append is false.
                if (append)
                {
                    var newInfo = new ClientInfo(info);
                    var oldInfo = (string)DBConnection.Instance.ExecuteScalar("SELECT `info` FROM client WHERE `id` = @id", new MySqlParameter("@id", id));
                    if (!string.IsNullOrWhiteSpace(oldInfo))
                    {
                        var currentInfo = new ClientInfo(oldInfo);
                        if (currentInfo.ContainsKey("Comment"))
                        {
                            newInfo["Comment"] = currentInfo["Comment"];
                        }
                        para = new MySqlParameter("@info", newInfo.ToString());
                    }
                }
                // para stays null unless a Comment merge was prepared, and ?? then falls back to
                // the raw info text.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `info` = @info WHERE `id` = @id", para ?? new MySqlParameter("@info", info), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the specified client's logical name.
        /// Note: Names must be unique, so make sure the name doesn't already exist in another client!
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="name">The new name that will be assigned.</param>
        public static void UpdateName(string id, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                // Nothing here checks that the name is unused; NameExists is the check this class
                // provides.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `name` = @name WHERE `id` = @id", new MySqlParameter("@name", name), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the ID of the specified client.
        /// </summary>
        /// <param name="oldId">The original ID of the client to update.</param>
        /// <param name="newId">The new ID to update to.</param>
        public static void UpdateId(string oldId, string newId)
        {
            // The Exists check makes an unknown oldId a no-op. Only the client table's primary key
            // changes: rows in logical_client, ws_client and locks keyed by the old id keep it. A
            // newId already in use collides with the primary key.
            if (DBConnection.Instance.Connected && Exists(oldId))
            {
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `id` = @newId WHERE `id` = @oldId", new MySqlParameter("@newId", newId), new MySqlParameter("@oldId", oldId));
            }
        }

        /// <summary>
        /// Updates a client's platform/agent type.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="platform">The client's physical platform.</param>
        /// <param name="agent">The agent type of the client.</param>
        public static void UpdatePlatform(string id, ClientPlatform platform, AgentType agent)
        {
            if (DBConnection.Instance.Connected)
            {
                // Both enums are stored as their integer values, the encoding GetPlatform and
                // GetAgentType read back.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `platform` = @platform, `agent` = @agent WHERE `id` = @id",
                    new MySqlParameter("@platform", (int)platform),
                    new MySqlParameter("@agent", (int)agent),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the general authorized status of the thin client.
        /// This only lets us know if the client is currently authorized to use the Brimelio.Manager system, not whether a specific user is logged in.
        /// For that information, take a look at the User class.
        /// </summary>
        /// <param name="id">The ID of the thin client.</param>
        /// <param name="authorized">True to authorize, False to deauthorize.</param>
        public static void UpdateAuthorized(string id, bool authorized)
        {
            if (DBConnection.Instance.Connected)
            {
                // The bool parameter is stored in the TINYINT(1) column as 0 or 1.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `authorized` = @authorized WHERE `id` = @id", new MySqlParameter("@authorized", authorized), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the client's last recorded IP Address.
        /// </summary>
        /// <param name="id">The ID of the client.</param>
        /// <param name="lastIp">The last recorded IP Address that this client has been connected from.</param>
        public static void UpdateLastIP(string id, string lastIp)
        {
            if (DBConnection.Instance.Connected)
            {
                // Only lastip changes. UpdateIpAddress writes ipaddress and lastip together.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `lastip` = @lastip WHERE `id` = @id", new MySqlParameter("@lastip", lastIp), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates basic information about the client, such as its name (underlying operating system name i.e. 'Windows'), its type (e.g. 'i3'), and its version (e.g. '2.1.3').
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="name">The client's underlying operating system name (e.g. 'Windows')</param>
        /// <param name="type">The model number of the client (e.g. 'i3')</param>
        /// <param name="version">The version number of the client (e.g. '2.1.3')</param>
        public static void UpdateGeneralInfo(string id, string name, string type, string version)
        {
            if (DBConnection.Instance.Connected)
            {
                // The name written here goes into the same column UpdateName and NameExists use,
                // so this call replaces the client's stored name.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `name` = @name, `type` = @type, `vers` = @vers WHERE `id` = @id",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@type", type),
                    new MySqlParameter("@vers", version),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the specified client's hardware specifications by saving them to the database as a string.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="hdcap">Hard Drive Capacity in Megs</param>
        /// <param name="hdfree">Hard Drive Free Space in Megs</param>
        /// <param name="ramcap">RAM Capacity in Megs</param>
        /// <param name="ramfree">RAM Free in Megs</param>
        public static void UpdateHardwareInfo(string id, double hdcap, double hdfree, double ramcap, double ramfree)
        {
            if (DBConnection.Instance.Connected)
            {
                // Writes only the composite hw string; the separate hdd_cap, hdd_free, ram_cap and
                // ram_free columns keep their old values. The doubles are formatted into the SQL
                // text with the current culture: 32000, 12000.5, 4096 and 1024 give
                // '32000;12000.5;4096;1024'.
                DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `hw` = '{hdcap};{hdfree};{ramcap};{ramfree}' WHERE `id` = @id", new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the EWF state of a client.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="ewf">The EWF state.</param>
        public static void UpdateEWFState(string id, int ewf)
        {
            if (DBConnection.Instance.Connected)
            {
                // ewf is an int formatted into the SQL text; -1 matches the column default.
                DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `ewf` = {ewf} WHERE `id` = @id", new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the client's NIC connection preference.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="mac">The mac address of the NIC to use.</param>
        /// <param name="wlan">Determines whether the NIC is a WLAN connection.</param>
        public static void UpdatePreferredNIC(string id, string mac, bool wlan)
        {
            if (DBConnection.Instance.Connected)
            {
                // The preferred NIC's address and its WLAN flag are always written together, so
                // the pair stays consistent.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `mac` = @mac, `wlan` = @wlan WHERE `id` = @id", new MySqlParameter("@mac", mac), new MySqlParameter("@wlan", wlan), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the client's domain membership information.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="domainMembership">Determines the domain membership state of the client.</param>
        /// <param name="domainName">The name of the domain that the client is a part of.</param>
        public static void UpdateDomainInfo(string id, DomainMembership domainMembership, string domainName)
        {
            if (DBConnection.Instance.Connected)
            {
                // The membership enum is stored as its integer value, the same encoding Insert
                // resets to 0.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `domain_membership` = @domain_membership, `domain_name` = @domain_name WHERE `id` = @id",
                    new MySqlParameter("@domain_membership", (int)domainMembership),
                    new MySqlParameter("@domain_name", domainName),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Updates the client with info about firmware host enabled status.  If the new 'fwhost' field is available in the ClientHello packet,
        /// it is used to base the FwHostEnabled property, otherwise we fall back to the old method of reading it from the client's info string.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="enabled">Whether the client is a remote firmware host or not.</param>
        /// <param name="fwHostPath">The network path for the firmware folder if the client is a firmware host.</param>
        public static void UpdateFwHostEnabled(string id, bool enabled, string fwHostPath = "" /* Legacy, not used any more*/)
        {
            if (DBConnection.Instance.Connected)
            {
                // The flag column is updated first. Then the info string is read back, its
                // FwHostPath entry is set (empty by default), and the text is written with append
                // false, so the Comment merge of UpdateInfo doesn't apply. These are separate
                // statements, so a failure after the first leaves the flag changed and the info
                // unchanged.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `fwhost_enabled` = @fwhost_enabled WHERE `id` = @id", new MySqlParameter("@fwhost_enabled", enabled), new MySqlParameter("@id", id));

                // Update Client info to reflect firmware host path if there is one
                var clientInfo = new ClientInfo(GetInfo(id));
                clientInfo["FwHostPath"] = fwHostPath;
                UpdateInfo(id, clientInfo.ToString(), false);
            }
        }

        /// <summary>
        /// Gets the general info of the specified client from the database.
        /// </summary>
        /// <param name="id">The ID of the client.</param>
        /// <returns>The string of info that exists in the database.</returns>
        public static string GetInfo(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                // Returns the raw info text. ClientInfo parses this form in UpdateInfo and
                // UpdateFwHostEnabled.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `info` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        return reader.GetStringOrDefault("info");
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Updates the last recorded idle time for the client.
        /// </summary>
        /// <param name="id">ID of the client to update.</param>
        /// <param name="idleTime">The idle time value to save.</param>
        public static void UpdateIdleTime(string id, int idleTime)
        {
            if (DBConnection.Instance.Connected)
            {
                // Any int is stored as given; ReadClientData treats negative values as no idle
                // reading when it computes IsUserBusy.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `idle_time` = @idle_time WHERE `id` = @id", new MySqlParameter("@idle_time", idleTime), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Gets the last recorded idle time of the specified client.
        /// </summary>
        /// <param name="id">The ID (MAC Address) of the client to get the idle time for.</param>
        /// <returns>The client's idle time string.</returns>
        public static long GetIdleTime(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `idle_time` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        // Returns 0 when disconnected or when there is no row, whereas a row
                        // without an idle reading holds -1. The value is read as Int32 and widened
                        // to long.
                        return reader.GetInt32(0);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Updates the last recorded response time of the client which is the timestamp current retrieved from the clients on Brimelio.Manager startup.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="ftTimestamp">The timestamp to save.</param>
        public static void UpdateTimestamp(string id, long ftTimestamp)
        {
            if (DBConnection.Instance.Connected)
            {
                // ftTimestamp is a FILETIME tick count, the unit GetTimestamp and GetLastResponded
                // expect and the ToFileTime SQL function produces.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `time_stamp` = @time_stamp WHERE `id` = @id", new MySqlParameter("@time_stamp", ftTimestamp), new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Gets the file time timestamp value of the last known response of the specified client.
        /// </summary>
        /// <param name="id">The ID of the client to retrieve.</param>
        /// <returns>A FILETIME timestamp value (number of 100-nanosecond intervals since 1-1-1601 00:00:00).</returns>
        public static long GetTimestamp(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `time_stamp` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        // 0 means no row or a disconnected database; GetLastResponded turns it
                        // into null.
                        return reader.GetInt64(0);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Gets the date time value of the last known response of the specified client.
        /// </summary>
        /// <param name="id">The ID of the client to retrieve.</param>
        /// <returns>The DateTime object that represents the response time.</returns>
        public static DateTime? GetLastResponded(string id)
        {
            try
            {
                // Timestamps of 0 or less give null, including 0 for a missing row.
                // DateTime.FromFileTime converts to local time and throws for values beyond
                // DateTime's range; the empty catch turns that into null too. Example:
                // 116444736000000000 gives 1970-01-01 00:00 UTC, shown in local time.
                var filetime = GetTimestamp(id);
                if (filetime > 0)
                {
                    return DateTime.FromFileTime(filetime);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Updates the template information of the specified thin client.
        /// </summary>
        /// <param name="id">The ID of the client to update.</param>
        /// <param name="templateName">The name of the template that was applied to it.</param>
        /// <param name="templateDate">The date string of the template that was applied to it.</param>
        public static void UpdateTemplateInfo(string id, string templateName, string templateDate)
        {
            if (DBConnection.Instance.Connected)
            {
                // Both template fields are replaced together. ReadClientData's
                // TemplateAppliedDateString comes back as the stored text.
                DBConnection.Instance.ExecuteCommand("UPDATE client SET `template_name` = @template_name, `template_date` = @template_date WHERE `id` = @id",
                    new MySqlParameter("@template_name", templateName),
                    new MySqlParameter("@template_date", templateDate),
                    new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// Determines if a client is a configured FTP host or not.
        /// </summary>
        /// <param name="id">The ID of the client to check.</param>
        /// <returns>True if FwHost is enabled, False if not.</returns>
        public static bool IsFwHostEnabled(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `fwhost_enabled` FROM client WHERE `id` = @id", new MySqlParameter("@id", id)))
                {
                    if (reader != null && reader.HasRows && reader.Read())
                    {
                        // false covers a missing row and a disconnected database as well as a
                        // stored 0.
                        return reader.GetBooleanOrDefault("fwhost_enabled");
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Splits a model string into a hardware code (two digits, or else a run of word
        /// characters), an optional hyphen, a two-digit model code, any further word characters,
        /// and an optional final client code from c, m, r, o or v. Example: "10-35c" gives hw_code
        /// "10", model_code "35", client_code "c". "AB42" backtracks to hw_code "AB", model_code
        /// "42" and an empty client_code.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _fwModelRegExp = new System.Text.RegularExpressions.Regex(@"^(?<hw_code>(\d{2}|\w+))-?(?<model_code>\d{2})\w*?(?<client_code>[cmrov]?)$");

        /// <summary>
        /// Finds a firmware host for the given client model and firmware version.
        /// </summary>
        /// <param name="targetClient">The target client requesting a firmware host.</param>
        /// <param name="fwVersionString">The version string of the firmware requested.</param>
        /// <returns>A list of matching clients that are firmware hosts.</returns>
        public static List<ThinClient> FindFirmwareHost(ThinClient targetClient, string fwVersionString)
        {
            var results = new List<ThinClient>();
            // Returns an empty list when disconnected, when targetClient is null or when the
            // version is blank. A candidate needs upgrade_server = 1, a matching model and
            // version, the same relay mode as the target and a different id. ORDER BY RAND()
            // returns the candidates in random order, so the first entry changes between calls.
            if (DBConnection.Instance.Connected && targetClient != null && !string.IsNullOrWhiteSpace(fwVersionString))
            {
                string modelPattern = string.Empty;
                // versionPattern is a MySQL REGEXP built from the raw version text. It matches a
                // vers that ends with that text, or that contains it followed by "+" and anything
                // else. Example: for "2.1.3" both "2.1.3" and "2.1.3+hotfix" match.
                string versionPattern = $"{fwVersionString}$|{fwVersionString}(?:\\+.*)";

                var match = _fwModelRegExp.Match(targetClient.Model);
                if (match.Success)
                {
                    var clientCode = match.Groups["client_code"].Value;
                    if (clientCode.EqualsIgnoreCase("o") || clientCode.EqualsIgnoreCase("v"))
                    {
                        // Client codes o and v are treated as the same code, so a target with
                        // either code accepts hosts with either.
                        clientCode = "[ov]";
                    }

                    // The pattern keeps the model code and client code but accepts any hardware
                    // prefix and any letters in between. Example: "10-35o" gives
                    // ^([0-9]{2}|[a-zA-Z]+)-?35[a-zA-Z]*[ov]$, which accepts "22-35o" and "AB35v".
                    // The doubled braces in the interpolated string produce the literal {2}.
                    modelPattern = $"^([0-9]{{2}}|[a-zA-Z]+)-?{match.Groups["model_code"].Value}[a-zA-Z]*{clientCode}$";
                }
                else
                {
                    // A model the regex can't split is used unchanged as the REGEXP pattern. Its
                    // regex characters keep their meaning, and because REGEXP isn't anchored here,
                    // plain text matches any type that contains it.
                    modelPattern = targetClient.Model;
                }

                if (targetClient.UsingWsRelay)
                {
                    // For relay clients the range lookup uses the private IP and may return null.
                    // A candidate qualifies when it shares the target's LastIP or its private IP
                    // lies in that range; with no range, only the LastIP match remains.
                    var ipRange = DAOIPRange.FindIpRange(targetClient.PrivateIP);
                    using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`wsrelay_ip`, t2.`wsrelay_port`, t2.`public_ip`, t2.`private_ip`, t2.`version`, t2.`reg_code`, t3.`name`
FROM client AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN `locks` AS t3 ON t1.`id` = t3.`name`
WHERE t1.`upgrade_server` = 1 AND t1.`type` REGEXP @modelPattern AND t1.`using_wsrelay` = 1 AND t1.`vers` REGEXP @versionPattern AND t1.`id` <> @id
ORDER BY RAND()",
                        new MySqlParameter("@modelPattern", modelPattern),
                        new MySqlParameter("@versionPattern", versionPattern),
                        new MySqlParameter("@id", targetClient.Id)))
                    {
                        // ReadClientData runs for every candidate row, with its alive and address
                        // write-backs, before the address filter decides whether the candidate is
                        // kept.
                        while (reader.HasRows && reader.Read())
                        {
                            var client = ReadClientData(reader);
                            if (client != null && (targetClient.LastIP.Equals(client.LastIP) || (ipRange?.Contains(client.PrivateIP) ?? false)))
                            {
                                results.Add(client);
                            }
                        }
                    }
                }
                else
                {
                    // For direct clients, an IP range known for LastIP is required; without one no
                    // query runs and the result is empty. This query selects no ws_client columns,
                    // so relay fields of these candidates keep their defaults.
                    var ipRange = DAOIPRange.FindIpRange(targetClient.LastIP);
                    if (ipRange != null)
                    {
                        using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name`
FROM client AS t1
LEFT JOIN `locks` AS t2 ON t1.`id` = t2.`name`
WHERE t1.`upgrade_server` = 1 AND t1.`type` REGEXP @modelPattern AND t1.`using_wsrelay` = 0 AND t1.`vers` REGEXP @versionPattern AND t1.`id` <> @id
ORDER BY RAND()",
                            new MySqlParameter("@modelPattern", modelPattern),
                            new MySqlParameter("@versionPattern", versionPattern),
                            new MySqlParameter("@id", targetClient.Id)))
                        {
                            while (reader.HasRows && reader.Read())
                            {
                                var client = ReadClientData(reader);
                                if (client != null && ipRange.Contains(client.LastIP))
                                {
                                    results.Add(client);
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Find a firmware host for the given client model and firmware info.
        /// </summary>
        /// <param name="targetClient">The target client requesting a firmware host.</param>
        /// <param name="firmwareInfo">The firmware information of the requested firmware.</param>
        /// <returns>A list of matching clients that are firmware hosts.</returns>
        public static List<ThinClient> FindFirmwareHost(ThinClient targetClient, FirmwareInfo firmwareInfo)
        {
            var results = new List<ThinClient>();
            // This overload differs from the string one in three ways. A candidate's type must
            // equal one of the firmware's compatible models or match the derived pattern. Its
            // version must equal VersionString exactly. Client codes o and v are not merged. Each
            // compatible model gets a numbered parameter: models "A" and "B" give the IN list
            // "@model0, @model1".
            if (DBConnection.Instance.Connected && targetClient != null && firmwareInfo != null)
            {
                var modelParams = firmwareInfo.GetCompatibleModels().Select((m, i) => new MySqlParameter($"@model{i}", m)).ToList();
                string modelSql = string.Join(", ", modelParams.Select(p => p.ParameterName));

                string modelPattern = string.Empty;
                var match = _fwModelRegExp.Match(targetClient.Model);
                if (match.Success)
                {
                    modelPattern = $"^([0-9]{{2}}|[a-zA-Z]+)-?{match.Groups["model_code"].Value}[a-zA-Z]*{match.Groups["client_code"].Value}$";
                }
                else
                {
                    modelPattern = targetClient.Model;
                }

                // The pattern, version and id parameters are appended to the model list, so the
                // same array serves whichever of the two queries runs.
                modelParams.Add(new MySqlParameter("@modelPattern", modelPattern));
                modelParams.Add(new MySqlParameter("@vers", firmwareInfo.VersionString));
                modelParams.Add(new MySqlParameter("@id", targetClient.Id));

                if (targetClient.UsingWsRelay)
                {
                    // Same address rules as the relay branch of the other overload: shared LastIP,
                    // or a private IP within the range when one is found.
                    var ipRange = DAOIPRange.FindIpRange(targetClient.PrivateIP);
                    using (var reader = DBConnection.Instance.ExecuteReader($@"
SELECT t1.*, t2.`wsrelay_ip`, t2.`wsrelay_port`, t2.`public_ip`, t2.`private_ip`, t2.`version`, t2.`reg_code`, t3.`name`
FROM client AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN locks AS t3 ON t1.`id` = t3.`name`
WHERE t1.`upgrade_server` = 1 AND (t1.`type` IN ({modelSql}) OR t1.`type` REGEXP @modelPattern)
AND t1.`using_wsrelay` = 1 AND t1.`vers` = @vers AND t1.`id` <> @id
ORDER BY RAND()", modelParams.ToArray()))
                    {
                        while (reader.HasRows && reader.Read())
                        {
                            var client = ReadClientData(reader);
                            if (client != null && (targetClient.LastIP.Equals(client.LastIP) || (ipRange?.Contains(client.PrivateIP) ?? false)))
                            {
                                results.Add(client);
                            }
                        }
                    }
                }
                else
                {
                    // As in the other overload, no known range for LastIP means no query and an
                    // empty result.
                    var ipRange = DAOIPRange.FindIpRange(targetClient.LastIP);
                    if (ipRange != null)
                    {
                        using (var reader = DBConnection.Instance.ExecuteReader($@"
SELECT t1.*, t2.`wsrelay_ip`, t2.`wsrelay_port`, t2.`public_ip`, t2.`private_ip`, t2.`version`, t2.`reg_code`, t3.`name`
FROM client AS t1
LEFT JOIN ws_client AS t2 ON t1.`id` = t2.`id`
LEFT JOIN locks AS t3 ON t1.`id` = t3.`name`
WHERE t1.`upgrade_server` = 1 AND (t1.`type` IN ({modelSql}) OR t1.`type` REGEXP @modelPattern)
AND t1.`using_wsrelay` = 0 AND t1.`vers` = @vers AND t1.`id` <> @id
ORDER BY RAND()", modelParams.ToArray()))
                        {
                            while (reader.HasRows && reader.Read())
                            {
                                var client = ReadClientData(reader);
                                if (client != null && ipRange.Contains(client.LastIP))
                                {
                                    results.Add(client);
                                }
                            }
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Updates the alive status of a specific client.
        /// </summary>
        /// <param name="clientId">The ID of the client to update.</param>
        /// <param name="alive">The new alive status.</param>
        public static void UpdateAliveStatus(string clientId, bool alive)
        {
            // A null or empty id is ignored. Database errors are logged, not thrown, which is what
            // lets ReadClientData call this in the middle of a read.
            if (DBConnection.Instance.Connected && !string.IsNullOrEmpty(clientId))
            {
                try
                {
                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE {TABLE_NAME} SET `alive` = @alive WHERE `id` = @id",
                        new MySqlParameter("@id", clientId),
                        new MySqlParameter("@alive", alive)
                    );
                }
                catch (Exception ex)
                {
                    LogError($"UpdateAliveStatus: Failed to update alive status for client {clientId}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Updates the alive status for multiple clients in a single batch operation.
        /// </summary>
        /// <param name="aliveStatusUpdates">Dictionary of client IDs and their alive status</param>
        public static void BatchUpdateAliveStatus(Dictionary<string, bool> aliveStatusUpdates)
        {
            if (DBConnection.Instance.Connected && aliveStatusUpdates != null && aliveStatusUpdates.Count > 0)
            {
                try
                {
                    // Each entry runs its own UPDATE. Because the try surrounds the whole loop,
                    // the first failing entry stops the entries after it; entries with empty ids
                    // are skipped.
                    foreach (var kvp in aliveStatusUpdates)
                    {
                        if (!string.IsNullOrEmpty(kvp.Key))
                        {
                            // Use MySqlParameter to avoid SQL injection
                            DBConnection.Instance.ExecuteCommand(
                                $"UPDATE {TABLE_NAME} SET `alive` = @alive WHERE `id` = @id",
                                new MySqlParameter("@id", kvp.Key),
                                new MySqlParameter("@alive", kvp.Value)
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError($"BatchUpdateAliveStatus: Failed to batch update alive status: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Updates the IP address for a specific client.
        /// </summary>
        /// <param name="clientId">The ID of the client to update.</param>
        /// <param name="ipAddress">The new IP address.</param>
        public static void UpdateIpAddress(string clientId, string ipAddress)
        {
            if (DBConnection.Instance.Connected && !string.IsNullOrEmpty(clientId))
            {
                try
                {
                    // The same address goes into both ipaddress and lastip, and a null address is
                    // sent as SQL NULL. ReadClientData calls this for every connected client it
                    // loads.
                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE {TABLE_NAME} SET `ipaddress` = @ipaddress, `lastip` = @lastip WHERE `id` = @id",
                        new MySqlParameter("@id", clientId),
                        new MySqlParameter("@ipaddress", ipAddress ?? (object)DBNull.Value),
                        new MySqlParameter("@lastip", ipAddress ?? (object)DBNull.Value)
                    );
                }
                catch (Exception ex)
                {
                    LogError($"UpdateIpAddress: Failed to update IP address for client {clientId}: {ex.Message}");
                }
            }
        }


        /// <summary>
        /// Updates the connection-related fields (using_wsrelay, fwhost_enabled) for a specific client.
        /// </summary>
        /// <param name="clientId">The ID of the client to update.</param>
        /// <param name="usingWsRelay">Whether the client is using WebSocket relay.</param>
        /// <param name="fwHostEnabled">Whether the client is configured as a firmware host.</param>
        public static void UpdateConnectionFields(string clientId, bool usingWsRelay, bool fwHostEnabled)
        {
            if (DBConnection.Instance.Connected && !string.IsNullOrEmpty(clientId))
            {
                try
                {
                    // Sets only the relay and firmware-host flags; IP columns and alive status
                    // stay as they are.
                    DBConnection.Instance.ExecuteCommand(
                        $"UPDATE {TABLE_NAME} SET `using_wsrelay` = @using_wsrelay, `fwhost_enabled` = @fwhost_enabled WHERE `id` = @id",
                        new MySqlParameter("@id", clientId),
                        new MySqlParameter("@using_wsrelay", usingWsRelay),
                        new MySqlParameter("@fwhost_enabled", fwHostEnabled)
                    );
                }
                catch (Exception ex)
                {
                    LogError($"UpdateConnectionFields: Failed to update connection fields for client {clientId}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Updates the WebSocket relay information for a specific client.
        /// </summary>
        /// <param name="connInfo">The connection info containing WebSocket relay details.</param>
        public static void UpdateWsRelayInfo(ConnectionInfo connInfo)
        {
            if (DBConnection.Instance.Connected && connInfo != null && !connInfo.Id.EqualsIgnoreCase("Unknown"))
            {
                try
                {
                    // Ids equal to "Unknown" are skipped, as in InsertOrUpdate. Errors from
                    // DAOWsClient are logged and not passed on.
                    DAOWsClient.InsertOrUpdate(connInfo);
                }
                catch (Exception ex)
                {
                    LogError($"UpdateWsRelayInfo: Failed to update WebSocket relay info for client {connInfo.Id}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Deletes the WebSocket relay information for a specific client.
        /// </summary>
        /// <param name="id">The ID of the client to delete WebSocket relay info for.</param>
        public static void DeleteWsRelayInfo(string id)
        {
            if (DBConnection.Instance.Connected && !string.IsNullOrWhiteSpace(id))
            {
                try
                {
                    // Only the ws_client data goes; the client row itself stays, and Delete
                    // removes that separately.
                    DAOWsClient.Delete(id);
                }
                catch (Exception ex)
                {
                    LogError($"DeleteWsRelayInfo: Failed to delete WebSocket relay info for client {id}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Updates the has_config flag for a specific client.
        /// This flag is used to optimize task queries by avoiding expensive LIKE searches on the config XML column.
        /// </summary>
        /// <param name="clientId">The ID of the client to update.</param>
        /// <param name="hasConfig">Whether the client has a preferences config.</param>
        public static void UpdateHasConfig(string clientId, bool hasConfig)
        {
            if (DBConnection.Instance.Connected && !string.IsNullOrEmpty(clientId))
            {
                try
                {
                    // The flag is written as the literal 1 or 0, and only the id is a parameter.
                    DBConnection.Instance.ExecuteCommand(
                        $@"
                        UPDATE {TABLE_NAME} 
                        SET `has_config` = {(hasConfig ? 1 : 0)} 
                        WHERE `id` = @id",
                        new MySqlParameter("@id", clientId)
                    );
                }
                catch (Exception ex)
                {
                    LogError($"UpdateHasConfig: Failed to update has_config flag for client {clientId}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Gets a paginated list of thin clients of a group from the database.
        /// Filtering, sorting and pagination are done in SQL.
        /// </summary>
        /// <param name="groupId">The group ID to filter by</param>
        /// <param name="page">The current page number (1-based)</param>
        /// <param name="pageSize">The number of clients per page</param>
        /// <param name="platformFilter">Optional platform filter</param>
        /// <param name="agentFilter">Optional agent type filter</param>
        /// <param name="includeOffline">Whether to include offline clients</param>
        /// <param name="sortBy">Optional sorting field</param>
        /// <param name="sortDirection">Optional sorting direction</param>
        /// <returns>A tuple containing the clients of the requested page and the total count of filtered clients</returns>
        public static (List<ThinClient> clients, int totalCount) GetThinClientListPaginated(int groupId, int page, int pageSize,
            ClientPlatform? platformFilter = null, AgentType? agentFilter = null, bool includeOffline = false,
            string sortBy = null, string sortDirection = null)
        {
            var clients = new List<ThinClient>();
            var totalCount = 0;

            // Returns an empty list and a count of 0 without querying while disconnected. After a
            // caught exception, whatever list and count were built so far are returned.
            if (!DBConnection.Instance.Connected)
            {
                return (clients, totalCount);
            }

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // Validate sorting parameters
                if (!string.IsNullOrEmpty(sortBy))
                {
                    // sortBy is replaced by the matching entry of ValidSortColumns, with that
                    // entry's spelling, or by "name" when nothing matches. Direction falls back to
                    // ASC. Both values are spliced into the ORDER BY text, not passed as
                    // parameters, so only these checked values may reach it.
                    sortBy = ThinClientSortingService.ValidSortColumns.FirstOrDefault(col =>
                        col.Equals(sortBy, StringComparison.OrdinalIgnoreCase));
                    if (string.IsNullOrEmpty(sortBy))
                    {
                        sortBy = "name"; // default sort
                    }
                }
                else
                {
                    sortBy = "name"; // default sort
                }

                if (string.IsNullOrEmpty(sortDirection) ||
                    (!sortDirection.Equals("ASC", StringComparison.OrdinalIgnoreCase) &&
                     !sortDirection.Equals("DESC", StringComparison.OrdinalIgnoreCase)))
                {
                    sortDirection = "ASC";
                }

                // Build SQL conditions for filtering
                var filters = new List<MySqlParameter>();
                // The query starts from logical_client and filters by group, so only clients
                // assigned to groupId are listed. The alive filter uses the stored flag, and
                // ReadClientData can still change Alive on the returned objects.
                var sqlBuilder = new System.Text.StringBuilder(@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM logical_client AS lc
LEFT JOIN client AS tc ON lc.`id` = tc.`id`
LEFT JOIN ws_client AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN thinclient_group AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = @groupId");

                filters.Add(new MySqlParameter("@groupId", groupId));

                // Add offline filter
                if (!includeOffline)
                {
                    sqlBuilder.Append(" AND tc.`alive` = 1");
                }

                // Add platform filter
                if (platformFilter != null && platformFilter != ClientPlatform.Unknown)
                {
                    sqlBuilder.Append($" AND tc.`platform` = @platform");
                    filters.Add(new MySqlParameter("@platform", (int)platformFilter.Value));
                }

                // Add agent filter
                if (agentFilter != null && agentFilter != AgentType.Unknown)
                {
                    sqlBuilder.Append($" AND tc.`agent` = @agent");
                    filters.Add(new MySqlParameter("@agent", (int)agentFilter.Value));
                }


                // Get total count with filters
                var countSql = sqlBuilder.ToString().Replace(
                    "SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`",
                    "SELECT COUNT(DISTINCT tc.`id`)");

                // The count query comes from replacing the exact select-list text, so that string
                // must stay identical to the one in the builder above, or Replace changes nothing.
                // It runs before ORDER BY and LIMIT are added, so it counts every filtered row,
                // not just the page.
                totalCount = Convert.ToInt32(DBConnection.Instance.ExecuteScalar(countSql, filters.ToArray()));
                
                // Build ORDER BY clause for SQL
                // Use backticks to allow reserved MySQL keywords (e.g., type)
                sqlBuilder.Append($" ORDER BY tc.`alive` DESC, tc.`{sortBy.ToLower()}` {sortDirection.ToUpper()}");

                // Add pagination parameters
                var offset = (page - 1) * pageSize;
                // The ORDER BY puts online clients first and then applies the chosen column,
                // lowercased, so ValidSortColumns entries must equal column names in lower case.
                // Offset is (page - 1) * pageSize with a 1-based page: page 3 with pageSize 25
                // skips 50 rows and returns rows 51 to 75.
                sqlBuilder.Append(" LIMIT @offset, @pageSize");
                filters.Add(new MySqlParameter("@offset", offset));
                filters.Add(new MySqlParameter("@pageSize", pageSize));

                // Execute paginated data query with SQL-level sorting
                using (var reader = DBConnection.Instance.ExecuteReader(sqlBuilder.ToString(), filters.ToArray()))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Rows whose client row is missing come back null and are dropped, so a
                        // page can hold fewer than pageSize entries while totalCount still
                        // includes them.
                        var client = ReadClientData(reader);
                        if (client != null)
                        {
                            clients.Add(client);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError($"GetThinClientListPaginated: Error retrieving paginated clients: {ex.Message}");
                // Return empty list on error
            }

            return (clients, totalCount);
        }

        /// <summary>
        /// Gets a cursor-based paginated list of thin clients from the database.
        /// This method uses cursor pagination (WHERE id > @lastId) instead of OFFSET pagination
        /// for better performance with large datasets.
        /// </summary>
        /// <param name="groupId">The group ID to filter by (use 0 for all logical clients)</param>
        /// <param name="pageSize">The number of clients per page</param>
        /// <param name="nextPageLink">Encoded cursor for next page (Base64 encoded JSON with lastId and search)</param>
        /// <param name="platformFilter">Optional platform filter</param>
        /// <param name="agentFilter">Optional agent type filter</param>
        /// <param name="includeOffline">Whether to include offline clients</param>
        /// <param name="sortBy">Optional sorting field</param>
        /// <param name="sortDirection">Optional sorting direction</param>
        /// <returns>A tuple containing the list of filtered clients and the total count</returns>
        public static (List<ThinClient> clients, int totalCount) GetThinClientListCursorPaginated(
            int groupId, 
            int pageSize, 
            string nextPageLink,
            ClientPlatform? platformFilter = null, 
            AgentType? agentFilter = null, 
            bool includeOffline = false,
            string sortBy = null, 
            string sortDirection = null)
        {
            var clients = new List<ThinClient>();
            var totalCount = 0;

            // Returns an empty list and a count of 0 without querying while disconnected; after a
            // caught exception the partial results are returned.
            if (!DBConnection.Instance.Connected)
            {
                return (clients, totalCount);
            }

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                // Parse cursor for next page
                var cursor = CursorPaginationHelper.ParseCursorBasedNextPageLink(nextPageLink);
                // LastId and Search come from the decoded cursor. The null-conditional chain makes
                // each null when the cursor or that entry is absent, which means the first page
                // with no name filter.
                var lastId = cursor?["LastId"]?.ToString();
                var searchStr = cursor?["Search"]?.ToString();

                // Validate sorting parameters
                if (!string.IsNullOrEmpty(sortBy))
                {
                    sortBy = ThinClientSortingService.ValidSortColumns.FirstOrDefault(col =>
                        col.Equals(sortBy, StringComparison.OrdinalIgnoreCase));
                    if (string.IsNullOrEmpty(sortBy))
                    {
                        // With no valid sort column the listing falls back to id, the primary key,
                        // which is also the column the cursor condition is built from.
                        sortBy = "id"; // Default sort by ID (primary key, fastest)
                    }
                }
                else
                {
                    sortBy = "id"; // Default sort by ID (primary key, fastest)
                }

                if (string.IsNullOrEmpty(sortDirection) ||
                    (!sortDirection.Equals("ASC", StringComparison.OrdinalIgnoreCase) &&
                     !sortDirection.Equals("DESC", StringComparison.OrdinalIgnoreCase)))
                {
                    sortDirection = "ASC";
                }

                // Build SQL conditions for filtering
                var filters = new List<MySqlParameter>();
                // Same joined query as the offset version, starting from logical_client and
                // restricted to groupId.
                var sqlBuilder = new System.Text.StringBuilder(@"
SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`
FROM logical_client AS lc
LEFT JOIN client AS tc ON lc.`id` = tc.`id`
LEFT JOIN ws_client AS ws ON lc.`id` = ws.`id`
LEFT JOIN locks AS lk ON lc.`id` = lk.`name`
LEFT JOIN thinclient_group AS grp ON lc.`grpid` = grp.`id`
WHERE lc.`grpid` = @groupId");

                filters.Add(new MySqlParameter("@groupId", groupId));

                // Add offline filter
                if (!includeOffline)
                {
                    sqlBuilder.Append(" AND tc.`alive` = 1");
                }

                // Add platform filter
                if (platformFilter != null && platformFilter != ClientPlatform.Unknown)
                {
                    sqlBuilder.Append($" AND tc.`platform` = @platform");
                    filters.Add(new MySqlParameter("@platform", (int)platformFilter.Value));
                }

                // Add agent filter
                if (agentFilter != null && agentFilter != AgentType.Unknown)
                {
                    sqlBuilder.Append($" AND tc.`agent` = @agent");
                    filters.Add(new MySqlParameter("@agent", (int)agentFilter.Value));
                }

                // Add search filter
                // Using LIKE instead of REGEXP - ensure wildcard goes in parameter value, not SQL pattern
                if (!string.IsNullOrEmpty(searchStr))
                {
                    // The wildcards are added to the parameter value, not to the SQL, so the name
                    // matches anywhere: "lab" becomes the pattern "%lab%".
                    sqlBuilder.Append(" AND tc.`name` LIKE @searchStr");
                    filters.Add(new MySqlParameter("@searchStr", $"%{searchStr}%"));
                }
                
                // Add cursor pagination condition using centralized helper
                if (!string.IsNullOrEmpty(lastId))
                {
                    // When no group is specified, use INNER JOIN, otherwise use LEFT JOIN
                    var pagingCondition = CursorPaginationHelper.BuildCursorPaginationCondition(lastId, groupId == 0, "tc");
                    // The cursor condition is appended before the count is built, so totalCount
                    // counts only the filtered rows the condition lets through, not the whole
                    // filtered set. groupId 0 selects the helper's variant for listings without a
                    // group.
                    sqlBuilder.Append(pagingCondition);
                }

                // Get total count with filters
                var countSql = sqlBuilder.ToString().Replace(
                    "SELECT tc.*, ws.`wsrelay_ip`, ws.`wsrelay_port`, ws.`public_ip`, ws.`private_ip`, ws.`version`, ws.`reg_code`, lk.`name` AS `lockId`, lc.`grpid` AS `grpId`, grp.`name` AS `grpName`",
                    "SELECT COUNT(DISTINCT tc.`id`)");
                
                // Remove @lastId parameter from count query (not needed for counting)
                // Use Where to filter out @lastId since arrays can't use Remove()
                var countFilters = filters.Where(f => f.ParameterName != "@lastId").ToArray();

                // The same exact-text Replace rule as in the offset version applies to countSql.
                totalCount = Convert.ToInt32(DBConnection.Instance.ExecuteScalar(countSql, countFilters));
                
                // Build ORDER BY clause for SQL
                // Use backticks to allow reserved MySQL keywords (e.g., type)
                sqlBuilder.Append($" ORDER BY tc.`alive` DESC, tc.`{sortBy.ToLower()}` {sortDirection.ToUpper()}");
                
                // Add limit parameter only (no offset for cursor pagination)
                sqlBuilder.Append(" LIMIT @pageSize");
                // Only LIMIT is added; each next page starts from the cursor condition rather than
                // skipping rows by offset. Ordering is alive descending, then the validated sort
                // column.
                filters.Add(new MySqlParameter("@pageSize", pageSize));

                // Execute paginated data query with SQL-level sorting
                using (var reader = DBConnection.Instance.ExecuteReader(sqlBuilder.ToString(), filters.ToArray()))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Null results from ReadClientData are dropped here too, so the page can
                        // be shorter than pageSize.
                        var client = ReadClientData(reader);
                        if (client != null)
                        {
                            clients.Add(client);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogError($"GetThinClientListCursorPaginated: Error retrieving cursor paginated clients: {ex.Message}");
                // Return empty list on error
            }

            return (clients, totalCount);
        }
    }
}
