/*
 * Records which user names are logged on to which machine, one row per machine and name, plus a
 * sid and an integer priv value. Init creates or repairs the table. SetLocalUser writes a row,
 * DeleteUsers clears a machine, and the two GetUserList overloads read names back. Apart from
 * Init, each method does nothing, or returns an empty list, when the database is disconnected.
 */
using System.Collections.Generic;
using System.Data;

namespace Brimelio.Manager.Server.Data
{
    // Use to keep track of logged on users in the Terminal Servers.
    public class DAOLocalUser
    {
        private const string TABLE_NAME = "local_user";

        /// <summary>
        /// There is no try/catch here, so a failing schema step throws to the caller; otherwise the
        /// method returns true. On an existing table the old `machine` index is dropped before the
        /// primary key is checked, leaving (`machine`, `name`) as the key.
        /// </summary>
        public static bool Init()
        {
            if (!DBConnection.Instance.TableExists(TABLE_NAME))
            {
                DBConnection.Instance.ExecSQL($@"
CREATE TABLE IF NOT EXISTS `{TABLE_NAME}` (
	`sid` VARCHAR(184) NOT NULL,
	`name` VARCHAR(128) NOT NULL,
	`machine` VARCHAR(128) NOT NULL,
	`priv` INT NOT NULL,
	PRIMARY KEY (`machine`, `name`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }
            else
            {
                DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB");

                // Cleanup table - drop old keys
                if (DBConnection.Instance.IndexExists(TABLE_NAME, "machine"))
                    DBConnection.Instance.DropIndex(TABLE_NAME, "machine");

                // Make sure this is the correct primary key, otherwise recreate it
                DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, new string[] { "machine", "name" });
            }
            return true;
        }

        /// <summary>
        /// REPLACE INTO works on the (`machine`, `name`) key. Calling again for the same pair
        /// overwrites sid and priv instead of adding a second row.
        /// </summary>
        public static void SetLocalUser(string machine, int priv, string name, string sid)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("REPLACE INTO local_user SET `machine` = @machine, `priv` = @priv, `name` = @name, `sid` = @sid", new MySqlConnector.MySqlParameter("@machine", machine), new MySqlConnector.MySqlParameter("@priv", priv), new MySqlConnector.MySqlParameter("@name", name), new MySqlConnector.MySqlParameter("@sid", sid));
            }

        }

        /// <summary>
        /// Removes every user row of that machine at once, whatever the name.
        /// </summary>
        public static void DeleteUsers(string machine)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM local_user WHERE `machine` = @machine", new MySqlConnector.MySqlParameter("@machine", machine));
            }

        }

        /// <summary>
        /// The primary key already makes names unique within a machine, and results are sorted by
        /// name.
        /// </summary>
        public static List<string> GetUserList(string machine)
        {
            List<string> names = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT DISTINCT(`name`) FROM local_user WHERE `machine` = @machine ORDER BY `name`", new MySqlConnector.MySqlParameter("@machine", machine)))
                {
                    while (reader?.HasRows == true && reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }

            return names;
        }

        /// <summary>
        /// Covers all machines, so a name logged on to two machines appears only once in the
        /// result.
        /// </summary>
        public static List<string> GetUserList()
        {
            List<string> names = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT DISTINCT(`name`) FROM local_user ORDER BY `name`"))
                {
                    while (reader?.HasRows == true && reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }

            return names;
        }
    }
}
