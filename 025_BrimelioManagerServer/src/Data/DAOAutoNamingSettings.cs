/*
 * Stores per-device auto-naming and domain-join settings in the autonaming_settings MySQL table,
 * one row per mac, through the shared DBConnection singleton. Init must run first: it drops the
 * older rename_settings table and creates the current one when it is missing. The read methods
 * build AutoNamingSettings objects from rows, and the write methods send their properties back as
 * parameters. Every method except Init checks DBConnection.Instance.Connected first; when the
 * connection is down, it does nothing or returns an empty list, false or null.
 */
using MySql.Data.MySqlClient;

using System;
using System.Collections.Generic;

using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    public class DAOAutoNamingSettings
    {
        /// <summary>
        /// Former table name. Init drops it on every run, and nothing here copies its rows into the
        /// new table.
        /// </summary>
        private const string OLD_TABLE_NAME = "rename_settings";
        /// <summary>
        /// Clear passes this constant to TruncateTable, but the SQL strings below spell the name
        /// out, so renaming the table means changing both.
        /// </summary>
        public const string TABLE_NAME = "autonaming_settings";

        /// <summary>
        /// Returns true once the old table is dropped and the current one exists. Any database
        /// exception is logged and turns into false, so callers have to check the result rather
        /// than catch.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // Runs before the existence check on every call, not only on first setup.
                DBConnection.Instance.DropTable(OLD_TABLE_NAME, "BrimelioMgr");

                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    // mac is the primary key, so each device has at most one row. The password
                    // column stores EncryptedPass exactly as given, and this class never decrypts
                    // it.
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `autonaming_settings` (
    `mac` VARCHAR(17) NOT NULL PRIMARY KEY,
    `new_name` VARCHAR(64) NOT NULL,
    `join_domain` TINYINT(1) NOT NULL,
    `domain_name` VARCHAR(256) NOT NULL,
    `username` VARCHAR(256) NOT NULL,
    `password` VARCHAR(256) NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
");
                }

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        public static List<AutoNamingSettings> GetList()
        {
            var list = new List<AutoNamingSettings>();

            // When disconnected the result is an empty list, which looks the same as an empty
            // table.
            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM autonaming_settings ORDER BY `new_name`"))
                {
                    // For an empty result HasRows is false, so the loop ends before Read is
                    // called.
                    while (reader.HasRows && reader.Read())
                    {
                        var mac = reader.GetStringOrDefault("mac");

                        // Rows with an empty mac are skipped, so the list can be shorter than the
                        // table.
                        if (!mac.IsEmpty())
                        {
                            AutoNamingSettings macSetting = new AutoNamingSettings(mac)
                            {
                                NewName = reader.GetStringOrDefault("new_name"),
                                JoinDomain = reader.GetBooleanOrDefault("join_domain"),
                                DomainName = reader.GetStringOrDefault("domain_name"),
                                Username = reader.GetStringOrDefault("username"),
                                EncryptedPass = reader.GetStringOrDefault("password")
                            };

                            list.Add(macSetting);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// mac must not be null, because ToUpper is called on it. SELECT EXISTS yields 1 or 0,
        /// which Convert.ToBoolean maps to true or false. When disconnected, &amp;&amp;
        /// short-circuits and no query runs.
        /// </summary>
        public static bool Exists(string mac)
        {
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM autonaming_settings WHERE `mac` = @mac LIMIT 1)",
                new MySqlParameter("@mac", mac.ToUpper())));
        }

        public static bool Exists(AutoNamingSettings settings)
        {
            return Exists(settings.Mac);
        }

        /// <summary>
        /// Returns null when disconnected, when no row matches the upper-cased mac, or when the
        /// stored mac is empty. Only the first row is read, since mac is the primary key.
        /// </summary>
        public static AutoNamingSettings Get(string mac)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM autonaming_settings WHERE `mac` = @mac",
                    new MySqlParameter("@mac", mac.ToUpper())))
                {
                    if (reader.HasRows && reader.Read())
                    {
                        var setMac = reader.GetStringOrDefault("mac");

                        if (!setMac.IsEmpty())
                        {
                            return new AutoNamingSettings(setMac)
                            {
                                NewName = reader.GetStringOrDefault("new_name"),
                                JoinDomain = reader.GetBooleanOrDefault("join_domain"),
                                DomainName = reader.GetStringOrDefault("domain_name"),
                                Username = reader.GetStringOrDefault("username"),
                                EncryptedPass = reader.GetStringOrDefault("password")
                            };
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Acts as an upsert. For an existing mac, ON DUPLICATE KEY UPDATE overwrites all the other
        /// columns, so saving a known device replaces its settings instead of failing.
        /// </summary>
        public static void Insert(AutoNamingSettings settings)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
@"
INSERT IGNORE INTO autonaming_settings (`mac`, `new_name`, `join_domain`, `domain_name`, `username`, `password`)
    VALUES(@mac, @new_name, @join_domain, @domain_name, @username, @password)
ON DUPLICATE KEY UPDATE `new_name` = @new_name, `join_domain` = @join_domain, `domain_name` = @domain_name,
    `username` = @username, `password` = @password",
                    new MySqlParameter("@mac", settings.Mac),
                    new MySqlParameter("@new_name", settings.NewName),
                    new MySqlParameter("@join_domain", settings.JoinDomain),
                    new MySqlParameter("@domain_name", settings.DomainName),
                    new MySqlParameter("@username", settings.Username),
                    new MySqlParameter("@password", settings.EncryptedPass));
            }
        }

        /// <summary>
        /// Changes only the row whose mac equals settings.Mac. If none matches, the statement
        /// affects no rows and, unlike Insert, adds nothing.
        /// </summary>
        public static void Update(AutoNamingSettings settings)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
@"
UPDATE autonaming_settings SET `new_name` = @new_name, `join_domain` = @join_domain, `domain_name` = @domain_name,
    `username` = @username, `password` = @password WHERE `mac` = @mac",
                    new MySqlParameter("@mac", settings.Mac),
                    new MySqlParameter("@new_name", settings.NewName),
                    new MySqlParameter("@join_domain", settings.JoinDomain),
                    new MySqlParameter("@domain_name", settings.DomainName),
                    new MySqlParameter("@username", settings.Username),
                    new MySqlParameter("@password", settings.EncryptedPass));
            }
        }

        /// <summary>
        /// Upper-cases mac in the same way as Exists and Get; a mac without a row deletes nothing.
        /// </summary>
        public static void Remove(string mac)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM autonaming_settings WHERE `mac` = @mac",
                    new MySqlParameter("@mac", mac.ToUpper()));
            }
        }

        public static void Remove(AutoNamingSettings settings)
        {
            Remove(settings.Mac);
        }

        /// <summary>
        /// Removes all known settings.
        /// </summary>
        public static void Clear()
        {
            // Empties the table through DBConnection's truncate helper rather than a DELETE
            // statement.
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
