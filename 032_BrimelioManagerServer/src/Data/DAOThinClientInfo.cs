/*
 * Stores one text value per tcid in the MySQL info table through the shared DBConnection
 * singleton. Every method does nothing unless the connection is open, and Get then returns an
 * empty string.
 */
using MySqlConnector;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Passing true makes any use of this class a compile error rather than a warning.
    /// </summary>
    [System.Obsolete("No longer supported. All client information is handled by DAOThinClient.", true)]
    public class DAOThinClientInfo
    {
        public const string TABLE_NAME = "info";
       
        public static string Get(string tcid)
        {
            if (DBConnection.Instance.Connected) {
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT `info` FROM info WHERE `tcid` = @tcid", new MySqlParameter("@tcid", tcid))) {
                    if (rdr != null && rdr.HasRows) {
                        while (rdr.Read()) {
                            // Returns the first matching row's value, reading the column named by
                            // TABLE_NAME, whose value matches the info column.
                            return rdr.GetStringOrDefault(TABLE_NAME);
                        }
                    }
                }
            }
            return string.Empty;
        }

        public static void Insert(string tcid, string info)
        {
            if (DBConnection.Instance.Connected) {
                // INSERT IGNORE turns errors such as a duplicate key into warnings instead of
                // failing.
                DBConnection.Instance.ExecuteCommand("INSERT IGNORE INTO info (`tcid`, `info`) VALUES(@tcid, @info)", new MySqlParameter("@tcid", tcid), new MySqlParameter("@info", info));
            }
        }

        public static void Update(string tcid, string info)
        {
            if (DBConnection.Instance.Connected) {
                // Checks for an existing row first so that an unknown tcid is inserted rather than
                // updating nothing.
                if (System.Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM info WHERE `tcid` = @tcid LIMIT 1)", new MySqlParameter("@tcid", tcid)))) {
                    DBConnection.Instance.ExecuteCommand("UPDATE info SET `info` = @info WHERE `tcid` = @tcid", new MySqlParameter("@tcid", tcid), new MySqlParameter("@info", info));
                    return;
                } else {
                    Insert(tcid, info);
                }
            }
        } 

        public static void Delete(string tcid)
        {
            if (DBConnection.Instance.Connected) {
                // Removes every row with this tcid.
                DBConnection.Instance.ExecuteCommand("DELETE FROM info WHERE `tcid` = @tcid", new MySqlParameter("@tcid", tcid));
            }
        }
    }
}
