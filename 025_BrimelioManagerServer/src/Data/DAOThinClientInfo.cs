/*
 * Stores one text value per thin-client id in the info table, with get, insert, upsert and delete
 * calls that each do nothing, or return an empty string, when the shared DBConnection is not
 * connected.
 */
using MySql.Data.MySqlClient;
using System;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Marked obsolete with the error flag set, so any code that names this class fails to compile.
    /// </summary>
    [Obsolete("No longer supported. All client information is handled by DAOThinClient.", true)]
    public class DAOThinClientInfo
    {
        /// <summary>
        /// Names the table and also the column that Get reads, since both are called info.
        /// </summary>
        public const string TABLE_NAME = "info";

        public static string Get(string tcid)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader("SELECT `info` FROM info WHERE `tcid` = @tcid",
                    new MySqlParameter("@tcid", tcid)))
                {
                    // A missing row and a disconnected database both end in an empty string.
                    if (reader.HasRows && reader.Read())
                        return reader.GetStringOrDefault(TABLE_NAME, "");
                }
            }
            return string.Empty;
        }

        public static void Insert(string tcid, string info)
        {
            if (DBConnection.Instance.Connected)
            {
                // INSERT IGNORE makes MySQL drop, rather than reject, a row that clashes with an
                // existing key.
                DBConnection.Instance.ExecuteCommand("INSERT IGNORE INTO info (`tcid`, `info`) VALUES(@tcid, @info)",
                    new MySqlParameter("@tcid", tcid), new MySqlParameter("@info", info));
            }
        }

        public static void Update(string tcid, string info)
        {
            if (DBConnection.Instance.Connected)
            {
                // The existence check sends a known tcid to UPDATE and any other tcid to Insert;
                // the check and the write are separate statements.
                var exists = Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM info WHERE `tcid` = @tcid LIMIT 1)",
                    new MySqlParameter("@tcid", tcid)));

                if (exists)
                {
                    DBConnection.Instance.ExecuteCommand("UPDATE info SET `info` = @info WHERE `tcid` = @tcid",
                        new MySqlParameter("@tcid", tcid), new MySqlParameter("@info", info));
                }
                else
                    Insert(tcid, info);
            }
        }

        public static void Delete(string tcid)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand("DELETE FROM info WHERE `tcid` = @tcid",
                    new MySqlParameter("@tcid", tcid));
        }
    }
}
