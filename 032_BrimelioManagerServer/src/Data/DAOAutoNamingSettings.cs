/*
 * Stores per-device naming and domain-join settings in a MySQL table keyed by mac, through the
 * shared DBConnection instance. Init runs first. It asks to drop the older rename_settings table,
 * then either creates autonaming_settings or checks the existing one. The read methods turn each
 * row into an AutoNamingSettings, and the password column maps to EncryptedPass in both
 * directions. Each data method first checks Connected. When disconnected it returns an empty list,
 * false or null, or does nothing.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// Per-device renaming and domain-join settings, one row per mac, in the BrimelioMgr schema.
	/// </summary>
	public class DAOAutoNamingSettings
	{
		private const string OLD_TABLE_NAME = "rename_settings";
		public const string TABLE_NAME = "autonaming_settings";

		public static bool Init()
		{
			try
			{
				// This runs before the existence check, so every Init asks to drop rename_settings
				// whether or not autonaming_settings already exists.
				DBConnection.Instance.DropTable(OLD_TABLE_NAME, "BrimelioMgr");
				// Only a missing table is created. An existing table is only checked for its
				// engine and its mac width.
				if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
				{
					DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `autonaming_settings` (
	`mac` VARCHAR(17) NOT NULL PRIMARY KEY,
	`new_name` VARCHAR(64) NOT NULL,
	`join_domain` TINYINT(1) NOT NULL,
	`domain_name` VARCHAR(256) NOT NULL,
	`username` VARCHAR(256) NOT NULL,
	`password` VARCHAR(256) NOT NULL
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
				}
				else
				{
					// If one of these checks throws, the catch below logs the exception and Init
					// returns false.
					DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
					DBConnection.Instance.VerifyColumn(TABLE_NAME, "mac", "VARCHAR(17)");
				}

				return true;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e, true);
			}

			return false;
		}

		/// <summary>
		/// Returns one entry per row, sorted by new_name. Rows with an empty mac are skipped. A
		/// null reader or an empty result gives an empty list.
		/// </summary>
		public static List<AutoNamingSettings> GetList()
		{
			var settings = new List<AutoNamingSettings>();
			if (!DBConnection.Instance.Connected)
				return settings;

			using (var reader = DBConnection.Instance.ExecuteReader("SELECT * FROM autonaming_settings ORDER BY `new_name`"))
			{
				// If the reader is null, the null-conditional check ends the loop at once instead
				// of throwing.
				while (reader?.HasRows == true && reader.Read())
				{
					var mac = reader.GetStringOrDefault("mac", "");
					if (mac.IsEmpty()) continue;

					// join_domain is a TINYINT(1) column read as a boolean, with false as the
					// default.
					var item = new AutoNamingSettings(mac)
					{
						NewName = reader.GetStringOrDefault("new_name", ""),
						JoinDomain = reader.GetBooleanOrDefault("join_domain", false),
						DomainName = reader.GetStringOrDefault("domain_name", ""),
						Username = reader.GetStringOrDefault("username", ""),
						EncryptedPass = reader.GetStringOrDefault("password", "")
					};
					settings.Add(item);
				}
			}

			return settings;
		}

		/// <summary>
		/// The mac is upper-cased before matching, so "aa:bb:cc:dd:ee:ff" finds a stored
		/// "AA:BB:CC:DD:EE:FF". SELECT EXISTS yields 1 or 0, which Convert.ToBoolean turns into
		/// true or false.
		/// </summary>
		public static bool Exists(string mac)
		{
			if (!DBConnection.Instance.Connected)
				return false;

			var value = DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `mac` = @mac LIMIT 1)",
				new MySqlParameter("@mac", mac.ToUpper()));
			return Convert.ToBoolean(value);
		}

		public static bool Exists(AutoNamingSettings settings)
		{
			return Exists(settings.Mac);
		}

		// Expects the mac to be in upper case and delimited by the colon character.
		public static AutoNamingSettings Get(string mac)
		{
			// Returns null when disconnected, when no row matches, or when the stored mac is
			// empty. Only the first row read is used.
			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} WHERE `mac` = @mac",
					new MySqlParameter("@mac", mac.ToUpper())))
				{
					if (reader?.HasRows == true && reader.Read())
					{
						var deviceMac = reader.GetStringOrDefault("mac", "");
						if (!deviceMac.IsEmpty())
						{
							var settings = new AutoNamingSettings(deviceMac)
							{
								NewName = reader.GetStringOrDefault("new_name", ""),
								JoinDomain = reader.GetBooleanOrDefault("join_domain", false),
								DomainName = reader.GetStringOrDefault("domain_name", ""),
								Username = reader.GetStringOrDefault("username", ""),
								EncryptedPass = reader.GetStringOrDefault("password", "")
							};
							return settings;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// mac is the primary key, so inserting a mac that already exists takes the ON DUPLICATE
		/// KEY UPDATE branch and overwrites the other five columns. This makes the method an
		/// insert-or-update.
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
		/// Only changes an existing row. If no row has this mac, nothing is written.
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
		/// Asks DBConnection to truncate the table in the BrimelioMgr schema, which removes all
		/// settings rows at once.
		/// </summary>
		public static void Clear()
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
			}
		}
	}
}
