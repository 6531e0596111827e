/*
 * Stores and reads the local user accounts recorded for each machine in the local_user table,
 * using the shared DBConnection instance. Each method checks Connected first; when the database is
 * down it does nothing or returns an empty list.
 */
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace Brimelio.Manager.Server.Data
{
    public class DAOLocalUser
    {
        private const string TABLE_NAME = "local_user";

        /// <summary>
        /// Reports success without checking for or creating the local_user table, so the other
        /// methods work only if that table already exists.
        /// </summary>
        public static bool Init()
        {
            return true;
        }

        public static void SetLocalUser(string machine, int priv, string name, string sid)
        {
            if (DBConnection.Instance.Connected)
            {
                // REPLACE removes any existing row that collides with the new one on a primary or
                // unique key and then inserts, so a repeated call for the same key overwrites the
                // row rather than adding a second one.
                string sql = "REPLACE INTO local_user SET `machine` = @machine, `priv` = @priv, `name` = @name, `sid` = @sid";
                MySqlParameter[] prms = { new MySqlParameter("@machine", machine), new MySqlParameter("@priv", priv), new MySqlParameter("@name", name), new MySqlParameter("@sid", sid) };
                DBConnection.Instance.ExecuteCommand(sql, prms);
            }
        }

        public static void DeleteUsers(string machine)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM local_user WHERE `machine` = @machine", new MySqlParameter("@machine", machine));
            }
        }

        public static List<string> GetUserList(string machine)
        {
            List<string> userList = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                // DISTINCT merges a name that is recorded more than once for the machine (for
                // example with different priv or sid values) into one entry, sorted by name.
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT DISTINCT(`name`) FROM local_user WHERE `machine` = @machine ORDER BY `name`",
                    new MySqlParameter("@machine", machine)))
                {
                    while (rdr.HasRows && rdr.Read())
                        userList.Add(rdr.GetString(0));
                }
            }
            return userList;
        }

        /// <summary>
        /// Works like the per-machine overload but across all machines, so a name found on several
        /// machines appears only once.
        /// </summary>
        public static List<string> GetUserList()
        {
            List<string> userList = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT DISTINCT(`name`) FROM local_user ORDER BY `name`"))
                {
                    while (rdr.HasRows && rdr.Read())
                        userList.Add(rdr.GetString(0));
                }
            }
            return userList;
        }
    }
}
