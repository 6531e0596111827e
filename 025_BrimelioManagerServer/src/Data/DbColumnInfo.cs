/*
 * Holds one database column's metadata as a case-insensitive map of string values keyed by names
 * such as COLUMN_NAME and COLUMN_TYPE. The typed properties read and write that map through the
 * indexer, converting values to bool or int on read and back to strings on write.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    public class DbColumnInfo
    {
        /// <summary>
        /// Keys compare ordinally and ignore case, so "column_name" and "COLUMN_NAME" reach the
        /// same entry.
        /// </summary>
        protected Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Stays -1 until a caller assigns a position.
        /// </summary>
        protected int position = -1;

        public int Position
        {
            get => position;
            set => position = value;
        }
        public string ColumnName
        {
            get => this["COLUMN_NAME"];
            set => this["COLUMN_NAME"] = value;
        }
        public string ColumnType
        {
            get => this["COLUMN_TYPE"];
            set => this["COLUMN_TYPE"] = value;
        }
        public bool IsNullable
        {
            get
            {
                // Only "YES", in any case, reads as true; a missing value or any other text reads
                // as false.
                var val = this["IS_NULLABLE"];
                if (val == null)
                    return false;
                return val.EqualsIgnoreCase("YES");
            }
            set => this["IS_NULLABLE"] = (value ? "YES" : "NO");
        }
        public Int32 CharMaxLength
        {
            get
            {
                Int32 nLen;
                // Missing or non-numeric text, such as null for a column with no character length,
                // yields -1.
                if (Int32.TryParse(this["CHARACTER_MAXIMUM_LENGTH"], out nLen))
                    return nLen;
                return -1;
            }
            set => this["CHARACTER_MAXIMUM_LENGTH"] = value.ToString();
        }
        public string DefaultValue
        {
            get => this["COLUMN_DEFAULT"];
            set => this["COLUMN_DEFAULT"] = value;
        }
        public bool IsAutoIncrement
        {
            get
            {
                var val = this["EXTRA"];
                return (val != null && val.Contains("auto_increment", StringComparison.OrdinalIgnoreCase));
            }
            // Appends the flag when true and not yet present; removes it when false.
            set
            {
                var val = this["EXTRA"];
                // Setting the current value returns early. Example: EXTRA "DEFAULT_GENERATED" set
                // to true becomes "DEFAULT_GENERATED auto_increment"; set back to false, the regex
                // removes the word and Trim drops the leftover space.
                if (value == IsAutoIncrement)
                    return;
                if (!value)
                    this["EXTRA"] = System.Text.RegularExpressions.Regex.Replace(val, "auto_increment", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Trim();
                else if (val.IsEmpty())
                    this["EXTRA"] = "auto_increment";
                else
                    this["EXTRA"] = val + " auto_increment";
            }
        }

        public string this[string valueName]
        {
            // An empty name or an absent key reads as null; on write, an empty name is silently
            // ignored.
            get => valueName.IsEmpty() ? default : (parameters.TryGetValue(valueName, out var val) ? val : default);
            set
            {
                if (!valueName.IsEmpty())
                    parameters[valueName] = value;
            }
        }
    }
}
