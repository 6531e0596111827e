/*
 * Stores IP ranges as text rows in the ip_range table and turns them back into IpRange objects for
 * lookups. Init creates the table or upgrades an older layout. Every reader parses the `range`
 * column through IpRange.Parse and skips rows that fail to parse. Lookups and broadcast queries
 * all start from GetList, which reads the whole table on each call, so nothing is cached. Writes
 * find rows by RangeString, so a range must match its stored text exactly to be found, updated or
 * deleted. When the database is disconnected, readers return empty lists, false, null or a
 * fallback address, and writes do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using MySqlConnector;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
	public class DAOIPRange
	{
		private const string TABLE_NAME = "ip_range";

		public static bool Init()
		{
			try
			{
				if (!DBConnection.Instance.TableExists(TABLE_NAME))
				{
					DBConnection.Instance.ExecSQL($@"
CREATE TABLE IF NOT EXISTS `{TABLE_NAME}` (
    `range` VARCHAR(64) NOT NULL PRIMARY KEY,
    `enabled` TINYINT(1) NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
				}
				else
				{
					// On an existing table the engine is checked first. A missing `enabled` column
					// marks the older layout that needs the upgrade below.
					DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB");

					if (!DBConnection.Instance.ColumnExists(TABLE_NAME, "enabled"))
					{
						// Upgrade table from pre-4.0.7
						DBConnection.Instance.ModifyColumn(TABLE_NAME, "range", "VARCHAR(64)", true);
						DBConnection.Instance.AddColumn(TABLE_NAME, "enabled", "TINYINT(1)", true);
						DBConnection.Instance.AddUniqueKey(TABLE_NAME, "range", "range");

						// Update range definitions
						Dictionary<string, IpRange> ranges = new Dictionary<string, IpRange>();
						// Rows are collected into the dictionary first and rewritten only after
						// the reader is disposed, so no UPDATE is issued while the reader is still
						// open. Keying by the stored text means each distinct old value is
						// rewritten once.
						using (var reader = DBConnection.Instance.ExecuteReader("SELECT `range` FROM ip_range"))
						{
							while (reader?.HasRows == true && reader.Read())
							{
								string old = reader.GetString(0);
								IpRange r = IpRange.Parse(old);
								if (r != null)
									ranges[old] = r;
							}
						}
						foreach (var range in ranges)
						{
							// Each old row is matched by its stored text and rewritten to the
							// canonical RangeString and enabled. Values that fail to parse are
							// left as they are.
							DBConnection.Instance.ExecuteCommand("UPDATE ip_range SET `range` = @range, `enabled` = 1 WHERE `range` = @old",
								new MySqlParameter("@range", range.Value.RangeString),
								new MySqlParameter("@old", range.Key));
						}
					}
				}

				// True means every schema step completed. Any exception is logged through
				// ServerLog.LogException and turns into false.
				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex, true);
			}

			return false;
		}

		/// <summary>
		/// Returns every parsable row, enabled or not, sorted by the stored text. Ordinal 0 is read
		/// as the range and ordinal 1 as the enabled flag, so this relies on SELECT * returning
		/// `range` before `enabled`.
		/// </summary>
		public static List<IpRange> GetList()
		{
			List<IpRange> ranges = new List<IpRange>();

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM ip_range ORDER BY `range`"))
				{
					while (reader?.HasRows == true && reader.Read())
					{
						IpRange r = IpRange.Parse(reader.GetString(0));
						if (r != null)
						{
							r.Enabled = reader.GetBoolean(1);
							ranges.Add(r);
						}
					}
				}
			}

			return ranges;
		}

		/// <summary>
		/// Unlike GetList, only enabled rows are read. Each range is expanded through GetIpList
		/// into single address strings, which are appended in range order. AddRange does no
		/// de-duplication, so overlapping ranges can add the same string twice.
		/// </summary>
		public static List<string> GetIpList()
		{
			List<string> list = new List<string>();

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM ip_range WHERE `enabled` = 1 ORDER BY `range`"))
				{
					while (reader?.HasRows == true && reader.Read())
					{
						IpRange range = IpRange.Parse(reader.GetString(0));
						if (range != null && reader.GetBoolean(1))
							list.AddRange(range.GetIpList());
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Searches all ranges, including disabled ones, and returns the first in `range` text
		/// order whose Contains accepts the given strings. Returns null when disconnected, when
		/// given no input, or when nothing matches.
		/// </summary>
		public static IpRange FindIpRange(params string[] ipStrings)
		{
			if (DBConnection.Instance.Connected && ipStrings != null && ipStrings.Length > 0)
			{
				return GetList().FirstOrDefault(r => r.Contains(ipStrings));
			}

			return null;
		}

		public static IpRange FindIpRange(params IPAddress[] addresses)
		{
			if (DBConnection.Instance.Connected && addresses != null && addresses.Length > 0)
			{
				return GetList().FirstOrDefault(r => r.Contains(addresses));
			}

			return null;
		}

		/// <summary>
		/// Differs from FindIpRange in two ways: disabled ranges are skipped, and ContainsAny is
		/// used instead of Contains.
		/// </summary>
		public static bool IsInExplicitRange(params string[] ipStrings)
		{
			return DBConnection.Instance.Connected && ipStrings != null && ipStrings.Length > 0 && GetList().Any(r => r.Enabled && r.ContainsAny(ipStrings));
		}

		public static bool IsInExplicitRange(params IPAddress[] addresses)
		{
			return DBConnection.Instance.Connected && addresses != null && addresses.Length > 0 && GetList().Any(r => r.Enabled && r.ContainsAny(addresses));
		}

		/// <summary>
		/// Adds one BroadcastAddress string per enabled range, in `range` order.
		/// </summary>
		public static List<string> GetBroadcastList()
		{
			List<string> list = new List<string>();

			if (DBConnection.Instance.Connected)
			{
				foreach (IpRange range in GetList())
				{
					if (range.Enabled)
						list.Add(range.BroadcastAddress);
				}
			}

			return list;
		}

		public static IPAddress RetrievBroadcastAddress(IPAddress ip)
		{
			if (DBConnection.Instance.Connected)
			{
				foreach (IpRange range in GetList())
				{
					if (range.GetIpList().Contains(ip.ToString()))
						return IPAddress.Parse(range.BroadcastAddress);
				}
			}
			return IPAddress.Broadcast;
		}

		public static string RetrievBroadcastAddress(string ip)
		{
			if (DBConnection.Instance.Connected)
			{
				foreach (IpRange range in GetList())
				{
					if (range.GetIpList().Contains(ip))
						return range.BroadcastAddress;
				}
			}

			return IpRange.GetBroadcastAddress(ip, "255.255.255.0");
		}

		/// <summary>
		/// Matches on RangeString only, so the enabled flag plays no part. Returns false when
		/// disconnected.
		/// </summary>
		public static bool Exists(IpRange range)
		{
			return DBConnection.Instance.Connected &&
				Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM ip_range WHERE `range` = @range LIMIT 1)", new MySqlParameter("@range", range.RangeString)));
		}

		/// <summary>
		/// INSERT IGNORE turns a second insert of the same RangeString into a silent no-op, keeping
		/// the existing row and its enabled value.
		/// </summary>
		public static void Insert(IpRange range)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteInsert($"INSERT IGNORE INTO {TABLE_NAME} (`range`, `enabled`) VALUES(@range, {ConfigBool.ToInt32(range.Enabled)})", new MySqlParameter("@range", range.RangeString));
			}
		}

		/// <summary>
		/// Finds the row by oldRange.RangeString and replaces both its key and its flag. If no row
		/// has that text, nothing changes.
		/// </summary>
		public static void Update(IpRange oldRange, IpRange newRange)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand(
					$@"
UPDATE {TABLE_NAME} SET `range` = @newRange, `enabled` = {ConfigBool.ToInt32(newRange.Enabled)}
WHERE `range` = @oldRange",
					new MySqlParameter("@newRange", newRange.RangeString),
					new MySqlParameter("@oldRange", oldRange.RangeString));
			}
		}

		/// <summary>
		/// Only the flag changes. The value from ConfigBool.ToInt32 is placed into the SQL text,
		/// not passed as a parameter.
		/// </summary>
		public static void Enable(IpRange range, bool enabled)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `enabled` = {ConfigBool.ToInt32(enabled)} WHERE `range` = @range", new MySqlParameter("@range", range.RangeString));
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
