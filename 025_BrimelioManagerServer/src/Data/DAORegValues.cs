/*
 * Stores the named, typed values of registry keys in the regvalue table, keyed by the key id and
 * the value name. Blank names are stored as "(Default)" by every method that takes a name. Init
 * creates or checks the table and records the maximum length of the value column. SetValue uses
 * that length to reject values that are too large, and it re-reads the length when it is not yet
 * known. The copy routines read each source value with GetValue and write it with SetValue, so the
 * same size check applies to every copy.
 */
using System.Collections.Generic;
using System;
using System.Text;
using MySql.Data.MySqlClient;
using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data {
    public class DAORegValues {
        public const string TABLE_NAME = "regvalue";
        /// <summary>
        /// Blank or whitespace-only value names are stored and matched under this name.
        /// </summary>
        public const string DEFAULT_VALUE_NAME = @"(Default)";

        /// <summary>
        /// Maximum string length supported by the <c>value</c> field of the database
        /// </summary>
        public static long MAX_VALUE_LENGTH = -1L;

        /// <summary>
        /// The unique key on (keyid, name) is what makes the REPLACE INTO statements below
        /// overwrite an existing value instead of adding a second row. An existing table gets its
        /// name and value columns checked instead. Any exception is logged and turned into a false
        /// return.
        /// </summary>
        public static bool Init() {
            try {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr")) {
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `regvalue` (
    `keyid` INT(11) NOT NULL,
    `type` SMALLINT(6) NOT NULL,
    `name` VARCHAR(260) NOT NULL,
    `value` MEDIUMTEXT NOT NULL,
    UNIQUE KEY `keyid_name` (`keyid`, `name`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1
");
                }
                else {
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "name", "VARCHAR(260)", true, "''", "type");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "value", "MEDIUMTEXT", true, "name");
                }

                MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(TABLE_NAME, "value", "BrimelioMgr");

                ServerLog.LogDebug($"MAX_VALUE_LENGTH: {MAX_VALUE_LENGTH}");
                return true;
            }
            catch (Exception ex) {
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// The stored type number is cast back to RegistryValueKind. A missing row, a null column
        /// or a lost connection gives a RegistryValue built with the parameterless constructor,
        /// never null.
        /// </summary>
        public static RegistryValue GetValue(int keyid, string name) {
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    @"SELECT `type`, value FROM regvalue WHERE `keyid` = @keyid AND `name` = @name",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name))) {
                    if (dr.HasRows && dr.Read() && !dr.IsDBNull(0) && !dr.IsDBNull(1)) {
                        return new RegistryValue((RegistryValueKind)dr.GetInt32(0), dr.GetString(1));
                    }
                }
            }
            return new RegistryValue();
        }

        /// <summary>
        /// The DBNull guard keeps Convert.ToBoolean from being applied to a database null; that
        /// case returns false.
        /// </summary>
        public static bool ValueExists(int keyid, string name) {
            if (DBConnection.Instance.Connected) {
                object result = DBConnection.Instance.ExecuteScalar(
                    @"SELECT EXISTS (SELECT 1 FROM regvalue WHERE `keyid` = @keyid AND `name` = @name LIMIT 1)",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)
                    );
                if (!Convert.DBNull.Equals(result)) {
                    return Convert.ToBoolean(result);
                }
            }
            return false;
        }

        /// <summary>
        /// The size is measured in UTF-16 bytes, so a 10-character string counts as 20 bytes.
        /// Values at or above the column maximum are logged and dropped.
        /// </summary>
        public static void SetValue(int keyid, RegistryValueKind type, string name, string value) {
            if (DBConnection.Instance.Connected) {
                if (MAX_VALUE_LENGTH <= 0) {
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(TABLE_NAME, "value", "BrimelioMgr");
                }

                int valueSize = Encoding.Unicode.GetByteCount(value);
                if (MAX_VALUE_LENGTH > 0 && valueSize >= MAX_VALUE_LENGTH) {
                    ServerLog.LogError($"Unable to store RegValue \"{name}\". Byte count {valueSize} is too large for field ({MAX_VALUE_LENGTH}).");
                    return;
                }

                DBConnection.Instance.ExecuteCommand(
                    @"REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name),
                    new MySqlParameter("@value", value)
                    );
            }
        }

        /// <summary>
        /// Prepends the current string, so "ab" followed by "cd" is stored as "abcd". An existing
        /// value that is blank is replaced instead, and the row is always rewritten with the String
        /// type.
        /// </summary>
        public static void AppendStringValue(int keyid, string name, string value) {
            RegistryValue val = null;
            if (DBConnection.Instance.Connected) {
                if (!string.IsNullOrWhiteSpace((val = GetValue(keyid, name)).String)) {
                    value = value.Insert(0, val.String);
                }

                DBConnection.Instance.ExecuteCommand(
                    @"REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@type", RegistryValueKind.String),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name),
                    new MySqlParameter("@value", value)
                    );
            }
        }

        /// <summary>
        /// Same as AppendStringValue, but with a newline between the old text and the new: "ab" and
        /// "cd" become "ab\ncd".
        /// </summary>
        public static void AppendStringValueLine(int keyid, string name, string value) {
            RegistryValue val = null;
            if (DBConnection.Instance.Connected) {
                if (!string.IsNullOrWhiteSpace((val = GetValue(keyid, name)).String)) {
                    value = value.Insert(0, val.String + "\n");
                }

                DBConnection.Instance.ExecuteCommand(
                    @"REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@type", RegistryValueKind.String),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name),
                    new MySqlParameter("@value", value)
                    );
            }
        }

        /// <summary>
        /// Both names are normalized, so a blank old or new name refers to "(Default)".
        /// </summary>
        public static void RenameValue(int keyid, string oldName, string newName) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    @"UPDATE regvalue SET `name` = @newName WHERE `keyid` = @keyid AND `name` = @oldName",
                    new MySqlParameter("@newName", string.IsNullOrWhiteSpace(newName) ? DEFAULT_VALUE_NAME : newName),
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@oldName", string.IsNullOrWhiteSpace(oldName) ? DEFAULT_VALUE_NAME : oldName)
                    );
            }
        }

        public static void DeleteValues(int keyid) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    string.Format("DELETE FROM {0} WHERE `keyid` = {1}", TABLE_NAME, keyid)
                    );
            }
        }

        public static void DeleteValue(int keyid, string name) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    @"DELETE FROM regvalue WHERE `keyid` = @keyid AND `name` = @name",
                    new MySqlParameter("@keyid", keyid),
                    new MySqlParameter("@name", string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)
                    );
            }
        }

        /// <summary>
        /// Returns the stored names sorted, so a default value is listed literally as "(Default)".
        /// </summary>
        public static List<string> EnumerateValues(int keyid) {
            var values = new List<string>();
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    string.Format("SELECT `name` FROM {0} WHERE `keyid` = {1} ORDER BY `name`", TABLE_NAME, keyid))) {
                    if (dr.HasRows) {
                        while (dr.Read() && !dr.IsDBNull(0)) {
                            values.Add(dr.GetString(0));
                        }
                    }
                }
            }
            return values;
        }

        public static bool KeyHasValues(int keyid) {
            return DBConnection.Instance.Connected
                   && Convert.ToBoolean(
                       DBConnection.Instance.ExecuteScalar(
                           string.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE `keyid` = {1} LIMIT 1)", TABLE_NAME, keyid)
                       ));
        }

        /// <summary>
        /// For each source name, a destination value that already exists is kept unless overwrite
        /// is set. Copying goes through SetValue, so a value too large for the column is logged and
        /// skipped.
        /// </summary>
        public static void DuplicateValues(int idsrc, int iddst, bool overwrite) {
            if (DBConnection.Instance.Connected) {
                foreach (string name in EnumerateValues(idsrc)) {
                    if (ValueExists(iddst, name) && !overwrite) {
                        continue;
                    }

                    RegistryValue val = GetValue(idsrc, name);
                    if (val != null) {
                        SetValue(iddst, val.Type, name, val.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Same loop as the overload above, plus a per-value exclusion test. Both an excluded name
        /// and an existing destination value that is not overwritten are logged as "Excluding
        /// Value".
        /// </summary>
        public static void DuplicateValues(int idsrc, int iddst, bool overwrite, RegistryExclusion exclusion) {
            if (DBConnection.Instance.Connected) {
                if (exclusion != null) {
                    ServerLog.LogDebug(Level.Info,
                        $"Exclusion: [{exclusion.KeyPath}] " +
                        $"{{ {CollectionsExtensions.StringJoin(exclusion.ValueNames, ", ")} }}",
                        exclusion.KeyPath,
                        CollectionsExtensions.StringJoin(exclusion.ValueNames, ", "));
                }

                foreach (string name in EnumerateValues(idsrc)) {
                    if ((exclusion != null && exclusion.ShouldExcludeValue(name))
                        || (ValueExists(iddst, name) && !overwrite)
                        ) {
                        ServerLog.LogWarning($"Excluding Value: \"{name}\"");
                        continue;
                    }

                    RegistryValue val = GetValue(idsrc, name);
                    if (val != null) {
                        SetValue(iddst, val.Type, name, val.Value);
                    }
                }
            }
        }
    }
}
