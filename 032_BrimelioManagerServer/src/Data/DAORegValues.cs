/*
 * Stores registry-style values in the regvalue table, one row per (keyid, name), holding a
 * RegistryValueKind number and the value as text. Init creates or migrates the table and caches
 * the value column's maximum length, which SetValue uses to refuse oversized values. Each
 * name-based call maps a null or blank name to "(Default)", and writes use REPLACE, so a second
 * write to the same key and name replaces the first. DuplicateValues is how DAORegKeys copies
 * values between keys, reading each value through GetValue and writing it through SetValue.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Win32;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.DBRegistry;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    public class DAORegValues
    {
        public const string TABLE_NAME = "regvalue";

        /// <summary>
        /// Stored name for a key's unnamed value; a null, empty or whitespace name in any call here
        /// refers to this row.
        /// </summary>
        public const string DEFAULT_VALUE_NAME = "(Default)";

        /// <summary>
        /// Cached length limit of the value column. It stays -1 until Init or the first SetValue
        /// reads it, and SetValue rereads it whenever it is not positive.
        /// </summary>
        public static long MAX_VALUE_LENGTH = -1;

        /// <summary>
        /// A missing table is created. An existing one is brought in line: engine, name and value
        /// column definitions checked, the old keyid_name index dropped, and the primary key set to
        /// (keyid, name). Any exception is logged and turns into false.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `regvalue` (
    `keyid` INT(11) NOT NULL,
    `type` SMALLINT(6) NOT NULL,
    `name` VARCHAR(260) NOT NULL,
    `value` MEDIUMTEXT NOT NULL,
    PRIMARY KEY (`keyid`, `name`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "name", "VARCHAR(260)", true, "''", "type");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "value", "MEDIUMTEXT", true, "name");
                    if (DBConnection.Instance.IndexExists(TABLE_NAME, "keyid_name", "BrimelioMgr"))
                        DBConnection.Instance.DropIndex(TABLE_NAME, "keyid_name", "BrimelioMgr");
                    DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, "keyid", "name");
                }
                // Read on both branches, so SetValue normally finds the limit already cached.
                MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(TABLE_NAME, "value", "BrimelioMgr");
                ServerLog.LogDebug(string.Format("MAX_VALUE_LENGTH: {0}", MAX_VALUE_LENGTH));
                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Returns a new RegistryValue() when disconnected, when nothing matches, or when type or
        /// value is NULL. The stored SMALLINT type is cast straight to RegistryValueKind.
        /// </summary>
        public static RegistryValue GetValue(int keyid, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `type`, value FROM regvalue WHERE `keyid` = @keyid AND `name` = @name",
                                                                                    new MySqlParameter("@keyid", keyid),
                                                                                    new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name))))
                {
                    if (reader != null && reader.HasRows && reader.Read() && !reader.IsDBNull(0) && (!reader.IsDBNull(1)))
                        return new RegistryValue((RegistryValueKind)reader.GetInt32(0), reader.GetString(1));
                }
            }
            return new RegistryValue();
        }

        /// <summary>
        /// Uses the same default-name mapping as GetValue, so "" and "(Default)" test the same row.
        /// </summary>
        public static bool ValueExists(int keyid, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                var result = DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM regvalue WHERE `keyid` = @keyid AND `name` = @name LIMIT 1)",
                                                                 new MySqlParameter("@keyid", keyid),
                                                                 new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)));
                if (!Object.Equals(result, System.Convert.DBNull))
                    return Convert.ToBoolean(result);
            }
            return false;
        }

        public static void SetValue(int keyid, RegistryValueKind type, string name, string value)
        {
            if (DBConnection.Instance.Connected)
            {
                if (MAX_VALUE_LENGTH <= 0)
                    MAX_VALUE_LENGTH = DBConnection.Instance.GetColumnMaxLength(TABLE_NAME, "value", "BrimelioMgr");
                // The limit is compared with the UTF-16 byte count, two bytes per ordinary
                // character, so a 10-character string counts as 20 bytes. A count equal to the
                // limit is refused too, and a refusal is only logged, leaving any stored value
                // unchanged.
                int valueBytes = System.Text.Encoding.Unicode.GetByteCount(value);
                if ((MAX_VALUE_LENGTH > 0) && (valueBytes >= MAX_VALUE_LENGTH))
                {
                    ServerLog.LogError(String.Format("Unable to store RegValue \"{0}\". Byte count {1} is too large for field ({2}).",
                                       name, valueBytes, MAX_VALUE_LENGTH));
                    return;
                }
                // REPLACE inserts the row or replaces the existing one for (keyid, name), the
                // table's primary key.
                DBConnection.Instance.ExecuteCommand("REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                                                     new MySqlParameter("@keyid", keyid),
                                                     new MySqlParameter("@type", (int)type),
                                                     new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)),
                                                     new MySqlParameter("@value", value));
            }
        }

        /// <summary>
        /// Prepends the current string, so stored "ab" plus value "cd" stores "abcd"; a blank
        /// stored string leaves value as given. The row is always rewritten with type String
        /// whatever type it had, and this path does not go through SetValue's length check.
        /// </summary>
        public static void AppendStringValue(int keyid, string name, string value)
        {
            RegistryValue regValue = null;
            if (DBConnection.Instance.Connected)
            {
                if (!string.IsNullOrWhiteSpace((regValue = GetValue(keyid, name)).String))
                    value = value.Insert(0, regValue.String);
                DBConnection.Instance.ExecuteCommand("REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                                                     new MySqlParameter("@keyid", keyid),
                                                     new MySqlParameter("@type", RegistryValueKind.String),
                                                     new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)),
                                                     new MySqlParameter("@value", value));
            }
        }

        /// <summary>
        /// Like AppendStringValue but puts a newline between old and new text, so "ab" plus "cd"
        /// becomes "ab\ncd". No newline is added when the stored string is blank.
        /// </summary>
        public static void AppendStringValueLine(int keyid, string name, string value)
        {
            RegistryValue regValue = null;
            if (DBConnection.Instance.Connected)
            {
                if (!string.IsNullOrWhiteSpace((regValue = GetValue(keyid, name)).String))
                    value = value.Insert(0, (regValue.String + "\n"));
                DBConnection.Instance.ExecuteCommand("REPLACE INTO regvalue SET `keyid` = @keyid, `type` = @type, `name` = @name, `value` = @value",
                                                     new MySqlParameter("@keyid", keyid),
                                                     new MySqlParameter("@type", RegistryValueKind.String),
                                                     new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)),
                                                     new MySqlParameter("@value", value));
            }
        }

        /// <summary>
        /// Both names use the default-name mapping, so a blank oldName renames the (Default) value.
        /// </summary>
        public static void RenameValue(int keyid, string oldName, string newName)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE regvalue SET `name` = @newName WHERE `keyid` = @keyid AND `name` = @oldName",
                                                     new MySqlParameter("@newName", (string.IsNullOrWhiteSpace(newName) ? DEFAULT_VALUE_NAME : newName)),
                                                     new MySqlParameter("@keyid", keyid),
                                                     new MySqlParameter("@oldName", (string.IsNullOrWhiteSpace(oldName) ? DEFAULT_VALUE_NAME : oldName)));
            }
        }

        /// <summary>
        /// Removes every value of the key; DeleteKey calls this before removing the key row.
        /// </summary>
        public static void DeleteValues(int keyid)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(String.Format("DELETE FROM {0} WHERE `keyid` = {1}", TABLE_NAME, keyid));
        }

        public static void DeleteValue(int keyid, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM regvalue WHERE `keyid` = @keyid AND `name` = @name",
                                                     new MySqlParameter("@keyid", keyid),
                                                     new MySqlParameter("@name", (string.IsNullOrWhiteSpace(name) ? DEFAULT_VALUE_NAME : name)));
            }
        }

        /// <summary>
        /// Names come back as stored, so the default value is listed as "(Default)", which GetValue
        /// maps back to the same row. Reading stops at the first NULL name.
        /// </summary>
        public static List<string> EnumerateValues(int keyid)
        {
            List<string> valueNames = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(String.Format("SELECT `name` FROM {0} WHERE `keyid` = {1} ORDER BY `name`", TABLE_NAME, keyid)))
                {
                    if ((reader != null) && reader.HasRows)
                    {
                        while (reader.Read() && !reader.IsDBNull(0))
                            valueNames.Add(reader.GetString(0));
                    }
                }
            }
            return valueNames;
        }

        public static bool KeyHasValues(int keyid)
        {
            if (DBConnection.Instance.Connected)
            {
                var result = DBConnection.Instance.ExecuteScalar(String.Format("SELECT EXISTS (SELECT 1 FROM {0} WHERE `keyid` = {1} LIMIT 1)", TABLE_NAME, keyid));
                return Convert.ToBoolean(result);
            }
            return false;
        }

        /// <summary>
        /// Copies each value of idsrc to iddst unless iddst already has one with that name and
        /// overwrite is false. Writes go through SetValue, so a value over the length limit is
        /// logged and skipped without stopping the copy. Each value costs separate exists, read and
        /// write queries.
        /// </summary>
        public static void DuplicateValues(int idsrc, int iddst, bool overwrite)
        {
            if (DBConnection.Instance.Connected)
            {
                foreach (var valueName in EnumerateValues(idsrc))
                {
                    if ((!ValueExists(iddst, valueName) || overwrite))
                    {
                        var value = GetValue(idsrc, valueName);
                        SetValue(iddst, value.Type, valueName, value.Value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same copy with one exclusion entry. A value is skipped, with a warning, when the
        /// exclusion names it or when it already exists at iddst and overwrite is false. A null
        /// exclusion lets through every value the overwrite rule allows.
        /// </summary>
        public static void DuplicateValues(int idsrc, int iddst, bool overwrite, RegistryExclusion exclusion)
        {
            if (DBConnection.Instance.Connected)
            {
                if (exclusion != null)
                    ServerLog.LogDebug(Level.DYNAMIC, "Exclusion: [" + exclusion.KeyPath + "] { " + exclusion.ValueNames.StringJoin(", ") + " }",
                                       exclusion.KeyPath, exclusion.ValueNames.StringJoin(", "));
                
                foreach (var valueName in EnumerateValues(idsrc))
                {
                    if ((exclusion != null && exclusion.ShouldExcludeValue(valueName)) || (ValueExists(iddst, valueName) && !overwrite))
                    {
                        ServerLog.LogWarning("Excluding Value: \"" + valueName + "\"");
                    }
                    else
                    {
                        var value = GetValue(idsrc, valueName);
                        SetValue(iddst, value.Type, valueName, value.Value);
                    }
                }
            }
        }
    }
}
