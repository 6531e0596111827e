/*
 * Records (rule, idx) pairs in the session table. Set writes a pair with REPLACE INTO, Exists
 * checks for it and Delete removes it. Every call does nothing, or returns false, when the
 * database is not connected.
 */
using System;
using System.Data.Odbc;
using MySql.Data.MySqlClient;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data {
    public class DAOSession {
        public const string TABLE_NAME = "session";

        /// <summary>
        /// There is nothing to prepare, so this always reports success.
        /// </summary>
        public static bool Init() {
            return true;
        }

        /// <summary>
        /// EXISTS returns 0 or 1, and Convert.ToBoolean maps that result to false or true.
        /// </summary>
        public static  bool Exists(string rule, int idx) {
            return DBConnection.Instance.Connected
                   && Convert.ToBoolean(
                       DBConnection.Instance.ExecuteScalar(
                           @"SELECT EXISTS (SELECT 1 FROM session WHERE `rule` = @rule AND `idx` = @idx LIMIT 1)",
                           new MySqlParameter("@rule", rule),
                           new MySqlParameter("@idx", idx)
                           ));
        }

        public static void Set(string rule, int idx) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    "REPLACE INTO session SET `rule` = @rule, `idx` = @idx",
                    new MySqlParameter("@rule", rule), 
                    new MySqlParameter("@idx", idx)
                    );
            }
        }

        public static void Delete(string rule, int idx) {
            if (DBConnection.Instance.Connected) {
                DBConnection.Instance.ExecuteCommand(
                    "DELETE FROM session WHERE `rule` = @rule AND `idx` = @idx",
                    new MySqlParameter("@rule", rule),
                    new MySqlParameter("@idx", idx)
                    );
            }
        }
    }
}
