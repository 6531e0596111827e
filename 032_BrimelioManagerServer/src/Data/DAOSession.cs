/*
 * Keeps a table of (rule, idx) pairs in the BrimelioMgr database that serve as simple markers.
 * Init creates the table, or brings an existing one into shape, and then Exists, Set and Delete
 * test, add and remove one pair each through the shared DBConnection.Instance. Every query method
 * does nothing while that connection is down, and Exists then reports false.
 */
using System;
using MySqlConnector;

namespace Brimelio.Manager.Server.Data
{
    public class DAOSession
    {
        public const string TABLE_NAME = "session";

        public static bool Init()
        {
            if (DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
            {
                DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");

                // Any index named rule is dropped before the primary key on (rule, idx) is
                // checked; the key's leading column already serves lookups by rule alone.
                if (DBConnection.Instance.IndexExists(TABLE_NAME, "rule", "BrimelioMgr"))
                {
                    DBConnection.Instance.DropIndex(TABLE_NAME, "rule", "BrimelioMgr");
                }

                DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, "rule", "idx");
            }
            else
            {
                DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `session` (
	`rule` CHAR(10) NOT NULL,
	`idx` SMALLINT(6) NOT NULL,
    PRIMARY KEY (`rule`, `idx`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }

            return true;
        }

        public static bool Exists(string rule, int idx)
        {
            if (DBConnection.Instance.Connected)
            {
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                    "SELECT EXISTS (SELECT 1 FROM session WHERE `rule` = @rule AND `idx` = @idx LIMIT 1)",
                    new MySqlParameter("@rule", rule),
                    new MySqlParameter("@idx", idx)));
            }
            return false;
        }

        public static void Set(string rule, int idx)
        {
            if (DBConnection.Instance.Connected)
            {
                // REPLACE works on the (rule, idx) primary key, so setting a pair that already
                // exists leaves a single row instead of failing on a duplicate.
                DBConnection.Instance.ExecuteCommand("REPLACE INTO session SET `rule` = @rule, `idx` = @idx",
                    new MySqlParameter("@rule", rule),
                    new MySqlParameter("@idx", idx));
            }
        }

        public static void Delete(string rule, int idx)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM session WHERE `rule` = @rule AND `idx` = @idx",
                    new MySqlParameter("@rule", rule),
                    new MySqlParameter("@idx", idx));
            }
        }
    }
}
