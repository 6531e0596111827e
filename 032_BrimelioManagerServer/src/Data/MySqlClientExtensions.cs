/*
 * Extension methods that read MySqlConnector result rows by column name or index while tolerating
 * columns absent from the result. Name-based methods resolve the index through GetColumnIndex,
 * which yields -1 for an unknown name. An index below zero or a DB null then counts as missing, so
 * Try methods return false and OrDefault methods return the caller's default, or null for dates.
 * The index overloads skip the name lookup and treat -1 the same way.
 */
using System;
using System.Data;
using System.Linq;
using MySqlConnector;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    public static class MySqlClientExtensions
    {
        /// <summary>
        /// Works on any IDataReader by scanning the schema table's ColumnName values regardless of
        /// case. The schema table is fetched on every call.
        /// </summary>
        public static bool ColumnExists(this IDataReader reader, string columnName)
        {
            return reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => row["ColumnName"].ToString().EqualsIgnoreCase(columnName));
        }
        /// <summary>
        /// GetOrdinal throws IndexOutOfRangeException for an unknown name. Only that exception
        /// becomes -1; others still propagate.
        /// </summary>
        public static int GetColumnIndex(this MySqlDataReader reader, string columnName)
        {
            try
            {
                return reader.GetOrdinal(columnName);
            }
            catch (System.IndexOutOfRangeException)
            {
            }
            return -1;
        }
        
        /// <summary>
        /// An absent column counts as null, so the result is true in both cases; IsNull below
        /// returns the same.
        /// </summary>
        public static bool IsDBNull(this MySqlDataReader reader, string columnName)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            return colIndex < 0 || reader.IsDBNull(colIndex);
        }

        /// <summary>
        /// Exactly the negation of IsDBNull above.
        /// </summary>
        public static bool HasColumnAndNotNull(this MySqlDataReader reader, string columnName)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            return colIndex >= 0 && !reader.IsDBNull(colIndex);
        }
        
        public static bool IsNull(this MySqlDataReader reader, string columnName)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            return colIndex < 0 || reader.IsDBNull(colIndex);
        }
        /// <summary>
        /// value is set to false before the lookup, so it holds false whenever the method returns
        /// false.
        /// </summary>
        public static bool TryGetBoolean(this MySqlDataReader reader, string columnName, out bool value)
        {
            value = false;
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                value = reader.GetBoolean(columnName);
                return true;
            }
            return false;
        }
        public static bool TryGetInt32(this MySqlDataReader reader, string columnName, out int value)
        {
            value = 0;
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                value = reader.GetInt32(columnName);
                return true;
            }
            return false;
        }
        /// <summary>
        /// With checkIsNullOrEmptyString true, an empty text is stored in value, yet false is
        /// returned. Pass false to count an empty string as found.
        /// </summary>
        public static bool TryGetString(this MySqlDataReader reader, string columnName, out string value, bool checkIsNullOrEmptyString = true)
        {
            value = string.Empty;
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                value = reader.GetString(columnName);
                return !checkIsNullOrEmptyString || !value.IsEmpty();
            }
            return false;
        }
        /// <summary>
        /// The whole field is read as one byte array with GetFieldValue.
        /// </summary>
        public static bool TryGetBytes(this MySqlDataReader reader, string columnName, out byte[] value)
        {
            value = null;
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                value = reader.GetFieldValue<byte[]>(colIndex);
                return true;
            }
            return false;
        }

        public static bool GetBooleanOrDefault(this MySqlDataReader reader, string columnName, bool defaultValue = false)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                return reader.GetBoolean(columnName);
            }
            return defaultValue;
        }
        /// <summary>
        /// The index overloads only test for a negative index; an index past the last column is
        /// passed on to the reader.
        /// </summary>
        public static bool GetBooleanOrDefault(this MySqlDataReader reader, int columnIndex, bool defaultValue = false)
        {
            if (columnIndex >= 0 && !reader.IsDBNull(columnIndex))
            {
                return reader.GetBoolean(columnIndex);
            }
            return defaultValue;
        }
        /// <summary>
        /// Name overloads look the index up on every call. In a loop over many rows, resolving it
        /// once with GetColumnIndex and using the index overloads avoids repeating that lookup.
        /// </summary>
        public static int GetIntOrDefault(this MySqlDataReader reader, string columnName, int defaultValue = 0)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                return reader.GetInt32(columnName);
            }
            return defaultValue;
        }
        public static int GetIntOrDefault(this MySqlDataReader reader, int columnIndex, int defaultValue = 0)
        {
            if (columnIndex >= 0 && !reader.IsDBNull(columnIndex))
            {
                return reader.GetInt32(columnIndex);
            }
            return defaultValue;
        }
        public static string GetStringOrDefault(this MySqlDataReader reader, string columnName, string defaultValue = "")
        {
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                return reader.GetString(columnName);
            }
            return defaultValue;
        }
        public static string GetStringOrDefault(this MySqlDataReader reader, int columnIndex, string defaultValue = "")
        {
            if (columnIndex >= 0 && !reader.IsDBNull(columnIndex))
            {
                return reader.GetString(columnIndex);
            }
            return defaultValue;
        }
        public static byte[] GetBytesOrDefault(this MySqlDataReader reader, string columnName, byte[] defaultValue = null)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                return reader.GetFieldValue<byte[]>(colIndex);
            }
            return defaultValue;
        }
        public static byte[] GetBytesOrDefault(this MySqlDataReader reader, int columnIndex, byte[] defaultValue = null)
        {
            if (columnIndex >= 0 && !reader.IsDBNull(columnIndex))
            {
                return reader.GetFieldValue<byte[]>(columnIndex);
            }
            return defaultValue;
        }
        /// <summary>
        /// Returns null, not a default date, when the column is absent or null.
        /// </summary>
        public static DateTime? GetDateTimeOrDefault(this MySqlDataReader reader, string columnName)
        {
            var colIndex = GetColumnIndex(reader, columnName);

            if (colIndex >= 0 && !reader.IsDBNull(colIndex))
            {
                return reader.GetDateTime(columnName);
            }
            return null;
        }
        public static DateTime? GetDateTimeOrDefault(this MySqlDataReader reader, int columnIndex)
        {
            if (columnIndex >= 0 && !reader.IsDBNull(columnIndex))
            {
                return reader.GetDateTime(columnIndex);
            }
            return null;
        }
    }
}
