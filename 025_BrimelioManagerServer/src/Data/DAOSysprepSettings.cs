/*
 * Stores named settings text in a MySQL table with one row per name. Init creates the table if it
 * is missing. The query and modify methods first check DBConnection.Instance.Connected and,
 * without a connection, return an empty, null or false result or do nothing. Insert also replaces
 * existing settings, while Update only changes rows that already exist.
 */
using MySql.Data.MySqlClient;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    public class DAOSysprepSettings
    {
        /// <summary>
        /// Only Init and Clear use this constant, while the other statements spell the table name
        /// out, so renaming the table means changing both.
        /// </summary>
        private const string TABLE_NAME = "sysprep_settings";

        #region INIT

        /// <summary>
        /// Returns true when the table already exists or has just been created, and false only when
        /// an exception was thrown and logged.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    string sql = @"
CREATE TABLE IF NOT EXISTS `sysprep_settings` (
    `name` VARCHAR(64) NOT NULL PRIMARY KEY,
    `settings` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
                    DBConnection.Instance.ExecSQL(sql);
                }
                return true;
            }
            catch (System.Exception e)
            {
                ServerLog.LogException(e);
            }
            return false;
        }

        #endregion
        #region QUERIES

        public static string[] GetList()
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `name` FROM sysprep_settings"))
                {
                    // Empty or whitespace-only names are skipped, so the array can be shorter than
                    // the row count; with no rows or no connection the result is an empty array.
                    while (reader.HasRows && reader.Read())
                    {
                        string item = reader.GetString(0);
                        if (!string.IsNullOrWhiteSpace(item))
                            result.Add(item);
                    }
                }
            return result.ToArray();
        }
        /// <summary>
        /// SELECT EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true; with no
        /// connection the &amp;&amp; stops before any query runs and the result is false.
        /// </summary>
        public static bool Exists(string name) => 
            DBConnection.Instance.Connected &&
            System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                "SELECT EXISTS (SELECT 1 FROM sysprep_settings WHERE `name` = @name LIMIT 1)",
                new MySqlParameter("@name", name)));

        /// <summary>
        /// Returns null both when there is no connection and when no row has this name, so a null
        /// result does not tell the two apart.
        /// </summary>
        public static string Get(string name)
        {
            if (DBConnection.Instance.Connected)
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
                    "SELECT `settings` FROM sysprep_settings WHERE `name` = @name",
                    new MySqlParameter("@name", name)))
                    if (reader.HasRows && reader.Read())
                        return reader.GetString(0);
            return null;
        }

        #endregion
        #region MODIFY

        /// <summary>
        /// Because name is the primary key, ON DUPLICATE KEY UPDATE makes a second call with an
        /// existing name overwrite that row's settings instead of adding a row.
        /// </summary>
        public static void Insert(string name, string xmlSettings)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO sysprep_settings (`name`, `settings`) VALUES(@name, @settings)
ON DUPLICATE KEY UPDATE `settings` = @settings",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@settings", xmlSettings));
        }

        /// <summary>
        /// An UPDATE for a name with no row changes nothing and creates nothing; Insert is the way
        /// to add a name.
        /// </summary>
        public static void Update(string name, string xmlSettings)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand(
                    @"UPDATE sysprep_settings SET `settings` = @settings WHERE `name` = @name",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@settings", xmlSettings));
        }

        public static void Remove(string name)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand("DELETE FROM sysprep_settings WHERE `name` = @name",
                    new MySqlParameter("@name", name));
        }

        /// <summary>
        /// Empties the whole table in one call, unlike Remove, which deletes only the row with the
        /// given name.
        /// </summary>
        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
        }

        #endregion
    }
}
