/*
 * Keeps a MAC filter table whose rows hold a MAC, a pxe flag and an active flag. EnablePXE and
 * DisableMAC write rows with REPLACE INTO, and ClearPXEFilter deactivates all of them. GetMacList
 * and IsEnabled read them back, ignoring inactive rows except in history listings. Each method
 * does nothing, or returns an empty or false result, when the database is disconnected.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
    public class DAORecovery
    {
        public const string TABLE_NAME = "mac_filter";

        /// <summary>
        /// Needs no setup and always returns true.
        /// </summary>
        public static bool Init()
        {
            return true;
        }

        public static List<string> GetMacList(bool history)
        {
            var list = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                // With history true every row is listed, inactive ones included; otherwise only
                // active MACs are listed, sorted by mac.
                using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader($"SELECT `mac` FROM {TABLE_NAME} " + (history ? "" : "WHERE `active` = 1") + " ORDER BY `mac`"))
                {
                    while (reader.HasRows && reader.Read())
                    {
                        list.Add(reader.GetString(0));
                    }
                }
            }
            return list;
        }

        public static bool IsEnabled(string mac)
        {
            if (DBConnection.Instance.Connected)
            {
                object obj = DBConnection.Instance.ExecuteScalar($"SELECT `pxe` FROM {TABLE_NAME} WHERE `mac` = @mac AND `active` = 1",
                    new MySqlParameter("@mac", mac));
                // A NULL pxe value gives false.
                if (!Convert.DBNull.Equals(obj))
                {
                    return Convert.ToBoolean(obj);
                }
            }
            return false;
        }

        public static void EnablePXE(string mac, bool pxe)
        {
            if (DBConnection.Instance.Connected)
            {
                // REPLACE INTO deletes any row clashing on a unique key before inserting the new
                // one.
                DBConnection.Instance.ExecuteCommand($"REPLACE INTO {TABLE_NAME} SET `mac` = @mac, `pxe` = @pxe, `active` = 1",
                    new MySqlParameter("@mac", mac),
                    new MySqlParameter("@pxe", pxe));
            }
        }

        public static void DisableMAC(string mac)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"REPLACE INTO {TABLE_NAME} SET `mac` = @mac, `pxe` = 0, `active` = 0",
                    new MySqlParameter("@mac", mac));
            }
        }

        public static void ClearPXEFilter()
        {
            if (DBConnection.Instance.Connected)
            {
                // Rows are kept, not deleted, so they still appear when GetMacList is called with
                // history.
                DBConnection.Instance.ExecuteCommand($@"UPDATE {TABLE_NAME} SET `active` = 0");
            }
        }
    }
}
