/*
 * Keeps authorization codes and their descriptions in the cc_authorization MySQL table, keyed by
 * code, through the DBConnection singleton. Init creates the table when it is missing. Every other
 * method checks the connection first and does nothing when it is down, returning an empty list or
 * false. A write method's true only means the connection was up and the statement was sent; it
 * does not mean a row changed.
 */
using MySql.Data.MySqlClient;

using System;
using System.Collections.Generic;
using System.Text;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    public class DAOCCAuthCode
    {
        private const string TABLE_NAME = "cc_authorization";

        /// <summary>
        /// Logs any exception and returns false instead of rethrowing it.
        /// </summary>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `cc_authorization` (
    `code` VARCHAR(64) NOT NULL PRIMARY KEY,
    `description` VARCHAR(128) NOT NULL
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
        
        public static List<AuthorizationCode> GetList()
        {
            List<AuthorizationCode> list = new List<AuthorizationCode>();

            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM cc_authorization ORDER BY `code`"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Reads columns by position, so it depends on SELECT * returning code and
                        // then description in the order the CREATE TABLE above declares. Adding or
                        // reordering columns would shift these indexes.
                        string code = reader.GetString(0);
                        string desc = reader.GetString(1);

                        AuthorizationCode newCode = new AuthorizationCode(code, desc);
                        list.Add(newCode);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns false when disconnected, without running a query; otherwise the 1 or 0 from
        /// SELECT EXISTS becomes true or false. code must not be null, since code.Code is read.
        /// </summary>
        public static bool Exists(AuthorizationCode code)
        {
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM cc_authorization WHERE `code` = @code LIMIT 1)",
                new MySqlParameter("@code", code.Code)));
        }

        /// <summary>
        /// INSERT IGNORE skips a code that already exists and leaves its old description, yet the
        /// method still returns true.
        /// </summary>
        public static bool Insert(AuthorizationCode code)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteInsert("INSERT IGNORE INTO cc_authorization (`code`, `description`) VALUES(@code, @description)",
                    new MySqlParameter("@code", code.Code),
                    new MySqlParameter("@description", code.Description));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Because the match is on oldCode.Code, both the code and its description can be replaced
        /// in one statement. If oldCode is not in the table, nothing changes and true is still
        /// returned.
        /// </summary>
        public static bool Update(AuthorizationCode oldCode, AuthorizationCode newCode)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("UPDATE cc_authorization SET `code` = @newCode, `description` = @description WHERE `code` = @oldCode",
                    new MySqlParameter("@newCode", newCode.Code),
                    new MySqlParameter("@description", newCode.Description),
                    new MySqlParameter("@oldCode", oldCode.Code));

                return true;
            }

            return false;
        }

        public static bool Delete(AuthorizationCode code)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM cc_authorization WHERE `code` = @code",
                    new MySqlParameter("@code", code.Code));

                return true;
            }

            return false;
        }

        /// <summary>
        /// A DELETE with no WHERE clause removes every row but keeps the table.
        /// </summary>
        public static bool DeleteAll()
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM cc_authorization");

                return true;
            }

            return false;
        }
    }
}
