/*
 * Extension methods let callers read columns from a MySqlDataReader without exceptions when a
 * column is absent or holds a database null. GetColumnIndex turns a missing column into -1, and
 * every name-based MySqlDataReader helper resolves the index through it first. The Try variants
 * report success through their bool result and an out value, while the OrDefault variants return a
 * fallback. Index-based overloads accept an index already obtained from GetColumnIndex, so a
 * stored -1 falls through to the default. ColumnExists instead scans the schema table of any
 * IDataReader.
 */
using System;
using System.Data;
using System.Linq;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data {
  public static class MySqlClientExtensions {
    /// <summary>
    /// Compares each schema row's ColumnName through the toolkit's EqualsIgnoreCase, so differently
    /// cased names can match; GetSchemaTable is called on every check.
    /// </summary>
    public static bool ColumnExists(this IDataReader reader, string columnName) {
      return reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => row["ColumnName"].ToString().EqualsIgnoreCase(columnName));
    }

    // Since the reader.GetOrdinal() function throws an exception if the specified column is not in the result, we create our own helper
    // functions here.
    public static int GetColumnIndex(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName) {
      try {
        return reader.GetOrdinal(columnName);
      } catch (IndexOutOfRangeException) { /* ignore, just return -1 */ }

      return -1;
    }

    /// <summary>
    /// Treats a missing column the same as a null value: an absent column gives true without
    /// calling the reader's own index-based IsDBNull.
    /// </summary>
    public static bool IsDBNull(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName) {
      int index = reader.GetColumnIndex(columnName);

      return index < 0 || reader.IsDBNull(index);
    }
    /// <summary>
    /// The inverse of IsNull: true only when the column is present and its value is not a database
    /// null.
    /// </summary>
    public static bool HasColumnAndNotNull(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName) {
      int index = reader.GetColumnIndex(columnName);

      if (index < 0) return false;

      return !reader.IsDBNull(index);
    }
    
    public static bool IsNull(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName) {
      int index = reader.GetColumnIndex(columnName);

      if (index < 0) return true;

      return reader.IsDBNull(index);
    }

    /// <summary>
    /// value is reset to false first so it is defined when the method returns false; after the
    /// index check, the column is read by name again.
    /// </summary>
    public static bool TryGetBoolean(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, out bool value) {
      value = false;

      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        value = reader.GetBoolean(columnName);

        return true;
      }

      return false;
    }

    public static bool TryGetInt32(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, out int value) {
      value = 0;

      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        value = reader.GetInt32(columnName);

        return true;
      }

      return false;
    }

    /// <summary>
    /// value keeps the string that was read even when the result is false: when IsEmpty reports it
    /// as empty, the default call returns false yet leaves that string in value, while passing
    /// false for checkIsNullOrEmptyString returns true for any non-null column.
    /// </summary>
    public static bool TryGetString(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, out string value, bool checkIsNullOrEmptyString = true) {
      value = string.Empty;

      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        value = reader.GetString(columnName);

        return !checkIsNullOrEmptyString || !value.IsEmpty();
      }

      return false;
    }
	
    /// <summary>
    /// Leaves value null on failure; on success the column is read as a byte array through its
    /// resolved index.
    /// </summary>
    public static bool TryGetBytes(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, out byte[] value) {
      value = null;

      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        value = reader.GetFieldValue<byte[]>(index);

        return true;
      }

      return false;
    }

    public static bool GetBooleanOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, bool defaultValue = false) {
      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        return reader.GetBoolean(columnName);
      }

      return defaultValue;
    }

    /// <summary>
    /// Index overload: a negative index, such as -1 from GetColumnIndex, returns defaultValue
    /// without reading the reader.
    /// </summary>
    public static bool GetBooleanOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, int columnIndex, bool defaultValue = false) {
      if (columnIndex >= 0 && !reader.IsDBNull(columnIndex)) {
        return reader.GetBoolean(columnIndex);
      }

      return defaultValue;
    }

    public static int GetIntOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, int defaultValue = 0) {
      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        return reader.GetInt32(columnName);
      }

      return defaultValue;
    }

    public static int GetIntOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, int columnIndex, int defaultValue = 0) {
      if (columnIndex >= 0 && !reader.IsDBNull(columnIndex)) {
        return reader.GetInt32(columnIndex);
      }

      return defaultValue;
    }

    public static string GetStringOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, string defaultValue = "") {
      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        return reader.GetString(columnName);
      }

      return defaultValue;
    }

    public static string GetStringOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, int columnIndex, string defaultValue = "") {
      if (columnIndex >= 0 && !reader.IsDBNull(columnIndex)) {
        return reader.GetString(columnIndex);
      }

      return defaultValue;
    }

    public static byte[] GetBytesOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName, byte[] defaultValue = null) {
      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        return reader.GetFieldValue<byte[]>(index);
      }

      return defaultValue;
    }

    public static byte[] GetBytesOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, int columnIndex, byte[] defaultValue = null) {
      if (columnIndex >= 0 && !reader.IsDBNull(columnIndex)) {
        return reader.GetFieldValue<byte[]>(columnIndex);
      }

      return defaultValue;
    }

    /// <summary>
    /// Returns null rather than a caller-supplied default when the column is missing or holds a
    /// database null.
    /// </summary>
    public static DateTime? GetDateTimeOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, string columnName) {
      int index = reader.GetColumnIndex(columnName);

      if (index >= 0 && !reader.IsDBNull(index)) {
        return reader.GetDateTime(columnName);
      }

      return null;
    }

    public static DateTime? GetDateTimeOrDefault(this MySql.Data.MySqlClient.MySqlDataReader reader, int columnIndex) {
      if (columnIndex >= 0 && !reader.IsDBNull(columnIndex)) {
        return reader.GetDateTime(columnIndex);
      }

      return null;
    }
  }
}
