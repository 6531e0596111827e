/*
 * Stores named settings documents, one TEXT value per unique name, in the sysprep_settings table
 * of the BrimelioMgr database. Init must run first to create the table or check its engine; it
 * logs any exception and returns false instead of throwing. Each other method issues one query
 * through the shared DBConnection.Instance and does nothing while it is disconnected, with the
 * readers then giving an empty array, false or null.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    public class DAOSysprepSettings
    {
        /// <summary>
        /// Used only by Init and Clear; the query strings name the table directly, so a rename must
        /// change both.
        /// </summary>
        private const string TABLE_NAME = "sysprep_settings";

        public static bool Init()
        {
            try
            {
                if (DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
                }
                else
                {
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `sysprep_settings` (
	`name` VARCHAR(64) NOT NULL PRIMARY KEY,
	`settings` TEXT NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
                }
                return true;
            }
            catch (Exception e)
            {
                ServerLog.LogException(e, true);
            }
            return false;
        }

        public static string[] GetList()
        {
            List<string> list = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader("SELECT `name` FROM sysprep_settings"))
                {
                    // The null check lets a missing reader yield an empty array, and blank or
                    // whitespace-only names are skipped, so the array can be shorter than the row
                    // count.
                    while (r != null && r.HasRows && r.Read())
                    {
                        string prof = r.GetString(0);
                        if (!String.IsNullOrWhiteSpace(prof))
                        {
                            list.Add(prof);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public static bool Exists(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM sysprep_settings WHERE `name` = @name LIMIT 1)",
                    new MySqlParameter("@name", name)));
            }
            return false;
        }

        /// <summary>
        /// Returns the settings text of the first matching row, or null when the name is absent or
        /// the connection is down, so callers must treat null as not found.
        /// </summary>
        public static string Get(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader r = DBConnection.Instance.ExecuteReader("SELECT `settings` FROM sysprep_settings WHERE `name` = @name",
                    new MySqlParameter("@name", name)))
                {
                    if (r != null && r.HasRows && r.Read())
                    {
                        return r.GetString(0);
                    }
                }
            }
            return null;
        }

        public static void Insert(string name, string xmlSettings)
        {
            if (DBConnection.Instance.Connected)
            {
                // When the name already exists, ON DUPLICATE KEY UPDATE overwrites its settings,
                // so Insert also serves to replace a stored document.
                DBConnection.Instance.ExecuteInsert(@"
INSERT IGNORE INTO sysprep_settings (`name`, `settings`) VALUES(@name, @settings)
ON DUPLICATE KEY UPDATE `settings` = @settings",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@settings", xmlSettings));
            }
        }

        public static void Update(string name, string xmlSettings)
        {
            if (DBConnection.Instance.Connected)
            {
                // Unlike Insert, updating a name that is not present changes no rows and adds
                // nothing.
                DBConnection.Instance.ExecuteCommand("UPDATE sysprep_settings SET `settings` = @settings WHERE `name` = @name",
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@settings", xmlSettings));
            }
        }


        public static void Remove(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM sysprep_settings WHERE `name` = @name",
                    new MySqlParameter("@name", name));
            }
        }

        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // Empties the whole table in one step instead of deleting rows one by one.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
