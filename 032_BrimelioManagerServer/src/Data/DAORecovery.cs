/*
 * Keeps a per-MAC list in the mac_filter table, where each row holds a MAC address, a pxe flag and
 * an active flag. EnablePXE and DisableMAC write a whole row with REPLACE, IsEnabled reads the pxe
 * flag of an active row, GetMacList lists addresses, and ClearPXEFilter deactivates every row at
 * once. Each method does nothing, or returns an empty list or false, while the shared DBConnection
 * is not connected.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace Brimelio.Manager.Server.Data
{
    public class DAORecovery
    {
        public const string TABLE_NAME = "mac_filter";

        public static bool Init()
        {
            DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
            return true;
        }
         
        /// <summary>
        /// With history true the WHERE clause is left out, so inactive rows kept by DisableMAC and
        /// ClearPXEFilter are listed too. Otherwise only active addresses are returned, and both
        /// cases are sorted by mac.
        /// </summary>
        public static List<string> GetMacList(bool history)
        {
            var mlist = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                using (var reader = DBConnection.Instance.ExecuteReader(String.Concat("SELECT `mac` FROM mac_filter ", (history ? "" : "WHERE `active` = 1"), " ORDER BY `mac`")))
                {
                    while (reader != null && reader.HasRows && reader.Read())
                        mlist.Add(reader.GetString(0));
                }
            }
            return mlist;
        }

        /// <summary>
        /// Returns false when not connected, when the MAC is not active, or when the stored pxe
        /// column is NULL.
        /// </summary>
        public static bool IsEnabled(string mac)
        {
            if (DBConnection.Instance.Connected)
            {
                var result = DBConnection.Instance.ExecuteScalar("SELECT `pxe` FROM mac_filter WHERE `mac` = @mac AND `active` = 1",
                        new MySqlParameter("@mac", mac));
                if (!Object.Equals(result, System.Convert.DBNull))
                    return Convert.ToBoolean(result);
            }
            return false;
        }

        public static void EnablePXE(string mac, bool pxe)
        {
            if (DBConnection.Instance.Connected)
            {
                // REPLACE overwrites any existing row for this MAC, so calling this again just
                // updates the pxe flag and reactivates the address.
                DBConnection.Instance.ExecuteCommand("REPLACE INTO mac_filter SET `mac` = @mac, `pxe` = @pxe, `active` = 1",
                        new MySqlParameter("@mac", mac),
                        new MySqlParameter("@pxe", pxe));
            }
        }

        /// <summary>
        /// The row is kept rather than deleted, with both flags cleared, so the address still shows
        /// up in GetMacList(true).
        /// </summary>
        public static void DisableMAC(string mac)
        {
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand("REPLACE INTO mac_filter SET `mac` = @mac, `pxe` = 0, `active` = 0",
                        new MySqlParameter("@mac", mac));
        }

        public static void ClearPXEFilter()
        {
            // Deactivates all rows in one statement and removes none of them, so they remain in
            // the history list.
            if (DBConnection.Instance.Connected)
                DBConnection.Instance.ExecuteCommand("UPDATE mac_filter SET `active` = 0");
        }
    }
}
