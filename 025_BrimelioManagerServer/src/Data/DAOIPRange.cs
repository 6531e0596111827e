using MySql.Data.MySqlClient;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

using System.Net;
using System.Linq;
using System;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Reads and writes the ip_range table, one row per range string with an enabled flag; every
    /// call but Init does nothing and returns an empty result when the connection is down.
    /// </summary>
    public class DAOIPRange
    {
        private const string TABLE_NAME = "ip_range";

        public static bool Init()
        {
            try
            {
                // A fresh install gets the current layout at once, so the upgrade branch below
                // runs only for tables that predate the enabled column.
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    string sql = @"
CREATE TABLE IF NOT EXISTS `ip_range` (
    `range` VARCHAR(64) NOT NULL PRIMARY KEY,
    `enabled` TINYINT(1) NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
                    DBConnection.Instance.ExecSQL(sql);
                }
                else if (!DBConnection.Instance.ColumnExists(TABLE_NAME, "enabled", "BrimelioMgr"))
                {
                    // Convert the IpRange table to the newer format that requires unique range values
                    // and adds the enabled column
                    DBConnection.Instance.ModifyColumn(TABLE_NAME, "range", "VARCHAR(64)", true);
                    // Order matters: the range column is reshaped before the unique key is added,
                    // and rows are rewritten only after both schema changes.
                    DBConnection.Instance.AddColumn(TABLE_NAME, "enabled", "TINYINT(1)", true);
                    DBConnection.Instance.AddUniqueKey(TABLE_NAME, "range", "range");

                    // Rows are collected first and updated after the reader is disposed, since the
                    // update runs on the same connection.
                    var rowsToUpdate = new List<KeyValuePair<string, IpRange>>();
                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT `range` FROM ip_range"))
                    {
                        while (rdr.HasRows && rdr.Read())
                        {
                            // Rows that IpRange.Parse rejects return null, are skipped, and keep
                            // their old text.
                            string oldText = rdr.GetString(0);
                            var range = IpRange.Parse(oldText);
                            if (range != null)
                            {
                                rowsToUpdate.Add(new KeyValuePair<string, IpRange>(oldText, range));
                            }
                        }
                    }

                    // Update the rows to the newer format
                    foreach(var oldRange in rowsToUpdate)
                    {
                        // Each old row is matched by its exact stored text and is rewritten to
                        // the parsed string and enabled.
                        DBConnection.Instance.ExecuteCommand("UPDATE ip_range SET `range` = @range, `enabled` = 1 WHERE `range` = @oldRange",
                            new MySqlParameter("@range", oldRange.Value.RangeString), new MySqlParameter("@oldRange", oldRange.Key));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure during creation or upgrade is logged and reported as false rather
                // than thrown.
                ServerLog.LogException(ex, true);
            }
            return false;
        }

        /// <summary>
        /// Gets a list of all IP Ranges regardless of whether they are enabled or not
        /// </summary>
        public static List<IpRange> GetList()
        {
            var ranges = new List<IpRange>();
            if (DBConnection.Instance.Connected)
            {
                // Column 0 is the range text and column 1 the enabled flag, as defined in Init.
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT * FROM ip_range ORDER BY `range`"))
                {
                    while (rdr.HasRows && rdr.Read())
                    {
                        var range = IpRange.Parse(rdr.GetString(0));
                        if (range != null)
                        {
                            range.Enabled = rdr.GetBoolean(1);
                            ranges.Add(range);
                        }
                    }
                }
            }
            // Disabled ranges are included; callers filter on Enabled where they need to.
            return ranges;
        }

        /// <summary>
        /// Gets a complete list of all IPs from enabled ranges
        /// </summary>
        public static List<string> GetIpList()
        {
            var ips = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT * FROM ip_range WHERE `enabled` = 1 ORDER BY `range`"))
                {
                    while (rdr.HasRows && rdr.Read())
                    {
                        var range = IpRange.Parse(rdr.GetString(0));
                        // The SQL already filters on enabled; the flag is checked again before the
                        // range is expanded.
                        if (range != null && rdr.GetBoolean(1))
                        {
                            ips.AddRange(range.GetIpList());
                        }
                    }
                }
            }
            return ips;
        }

        /// <summary>
        /// Gets an IP Range from the table for which any one of it's IPs are
        /// among those of the passed IP.
        /// </summary>
        /// <param name="ipStrings">The IPv4 addresses to find a match for.</param>
        /// <returns>An IpRange object identifying the matched range or null if no such range is found</returns>
        public static IpRange FindIpRange(params string[] ipStrings)
        {
            // A null or empty argument list returns null without querying.
            if (DBConnection.Instance.Connected && ipStrings != null && ipStrings.Length > 0)
            {
                // Matches on any range, enabled or not, and returns the first in range-string
                // order.
                return GetList().FirstOrDefault(r => r.Contains(ipStrings));
            }
            return null; // not found
        }

        /// <summary>
        /// Gets an IP Range from the table for which any one of it's IPs are
        /// among those of the passed IP.
        /// </summary>
        /// <param name="addresses">The IP address to find a match for.</param>
        /// <returns>An IpRange object identifying the matched range or null if no such range is found</returns>
        public static IpRange FindIpRange(params IPAddress[] addresses)
        {
            if (DBConnection.Instance.Connected && addresses != null && addresses.Length > 0)
            {
                return GetList().FirstOrDefault(r => r.Contains(addresses));
            }
            return null; // not found
        }

        /// <summary>
        /// Checks if the IP is in the range of any explicitly defined IP Ranges
        /// </summary>
        /// <param name="ipStrings">The IP addresses to check</param>
        /// <returns>True if the IPs are in the range, otherwise false</returns>
        public static bool IsInExplicitRange(params string[] ipStrings)
        {
            // Unlike FindIpRange, only enabled ranges count here.
            return DBConnection.Instance.Connected && ipStrings != null && ipStrings.Length > 0 &&
                GetList().Any(r => r.Enabled && r.ContainsAny(ipStrings));
        }

        /// <summary>
        /// Checks if the IP is in the range of any explicitly defined IP Ranges
        /// </summary>
        /// <param name="addresses">The IP address to check</param>
        /// <returns>True if the IP is in the range, otherwise false</returns>
        public static bool IsInExplicitRange(params IPAddress[] addresses)
        {
            return DBConnection.Instance.Connected && addresses != null && addresses.Length > 0 && 
                GetList().Any(r => r.Enabled && r.ContainsAny(addresses));
        }

        /// <summary>
        /// Returns one broadcast address for each enabled range, in range order; duplicates are
        /// kept.
        /// </summary>
        public static List<string> GetBroadcastList()
        {
            var broadcasts = new List<string>();
            if (DBConnection.Instance.Connected)
            {
                broadcasts.AddRange(from r in GetList() where r.Enabled select r.BroadcastAddress);
            }
            return broadcasts;
        }

        /// <summary>
        /// Gets a broadcast address from the table for which any one of it's IPs are
        /// matched by the passed IP.  If no broadcast address
        /// is found, the total broadcast address (255.255.255.255) is returned. 
        /// </summary>
        /// <param name="ip">The IP accress to find a match for.</param>
        public static IPAddress RetrievBroadcastAddress(IPAddress ip)
        {
            // Every range is expanded to its full address list for each lookup, and disabled
            // ranges are included in the search.
            if (DBConnection.Instance.Connected)
            {
                foreach (var range in GetList())
                {
                    if (range.GetIpList().Contains(ip.ToString()))
                    {
                        return IPAddress.Parse(range.BroadcastAddress);
                    }
                }
            }
            return IPAddress.Broadcast;
        }
        public static string RetrievBroadcastAddress(string ip)
        {
            if (DBConnection.Instance.Connected)
            {
                foreach (var range in GetList())
                {
                    if (range.GetIpList().Contains(ip))
                    {
                        return range.BroadcastAddress;
                    }
                }
            }
            // Use default subnet
            return IpRange.GetBroadcastAddress(ip, "255.255.255.0");
        }

        public static bool Exists(IpRange range)
        {
            // Compares the exact stored string, so ranges that are equivalent but written
            // differently do not match.
            return DBConnection.Instance.Connected &&
                Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM ip_range WHERE `range` = @range LIMIT 1)",
                    new MySqlParameter("@range", range.RangeString)));
        }

        public static void Insert(IpRange range)
        {
            if (DBConnection.Instance.Connected)
            {
                // INSERT IGNORE leaves an existing row with the same range string untouched,
                // including its enabled flag.
                DBConnection.Instance.ExecuteInsert(
                    String.Format("INSERT IGNORE INTO {0} (`range`, `enabled`) VALUES(@range, {1})",
                        TABLE_NAME, ConfigBool.ToInt32(range.Enabled)),
                    new MySqlParameter("@range", range.RangeString));
            }
        }

        public static void Update(IpRange oldRange, IpRange newRange)
        {
            if (DBConnection.Instance.Connected)
            {
                // Rewrites the key itself; if no row holds the old range string, nothing changes.
                DBConnection.Instance.ExecuteCommand(String.Format(@"
UPDATE {0} SET `range` = @newRange, `enabled` = {1}
WHERE `range` = @oldRange",
                    TABLE_NAME, ConfigBool.ToInt32(newRange.Enabled)),
                    new MySqlParameter("@newRange", newRange.RangeString), new MySqlParameter("@oldRange", oldRange.RangeString));
            }
        }

        public static void Enable(IpRange range, bool enabled)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(String.Format("UPDATE {0} SET `enabled` = {1} WHERE `range` = @range", TABLE_NAME, ConfigBool.ToInt32(enabled)),
                    new MySqlParameter("@range", range.RangeString));
            }
        }

        public static void Delete(IpRange range)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM ip_range WHERE `range` = @range", new MySqlParameter("@range", range.RangeString));
            }
        }
    }
}
