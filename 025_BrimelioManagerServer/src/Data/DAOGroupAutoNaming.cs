/*
 * Stores and reads per-group automatic computer naming settings in the MySQL table
 * group_autonaming, where a unique index on group_id allows only one row per group. Init creates
 * the table or brings an older one up to date, and the queries below rely on the columns it
 * ensures. Reads join thinclient_group to fill in the group name. When DBConnection.Instance is
 * not connected, read methods return an empty list, null, false, -1 or an empty string, and write
 * methods do nothing. The next_index column is a per-group counter: Update resets it to 1 when the
 * naming pattern changes, and GetUpdatedIndex and UpdateIndex read and write it directly.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{

    public class DAOGroupAutoNaming
    {
        public const string TABLE_NAME = "group_autonaming";

		/// <summary>
		/// Creates the table with next_index defaulting to 1; the unique index on group_id makes a
		/// second row for the same group fail.
		/// </summary>
		private static void CreateGroupAutoNamingTable()
		{
			DBConnection.Instance.ExecSQL(@"
CREATE TABLE `group_autonaming` (
    `group_id` INT(11) NOT NULL,
    `naming_pattern` TEXT NULL,
    `join_domain` TINYINT(1) NULL DEFAULT NULL,
    `domain_name` VARCHAR(256) NULL DEFAULT NULL,
    `username` VARCHAR(256) NULL DEFAULT NULL,
    `password` VARCHAR(256) NULL DEFAULT NULL,
    `domain_ou` TEXT NULL,
    `next_index` INT(11) NULL DEFAULT '1',
    UNIQUE INDEX `group_id` (`group_id`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;", TABLE_NAME);
		}

		/// <summary>
		/// Returns true once the table and all columns are in place; any exception is logged and
		/// turned into false rather than thrown.
		/// </summary>
		public static bool Init()
		{
			try
			{
				if (!DBConnection.Instance.TableExists(TABLE_NAME))
				{
					CreateGroupAutoNamingTable();
				}
				else if (DBConnection.Instance.ColumnExists(TABLE_NAME, "name_pattern"))
				{
					DBConnection.Instance.ChangeColumn(TABLE_NAME, "name_pattern", "naming_pattern", "TEXT", false, "group_id");
				}
				// Each column is checked after the one before it to keep the column order.
				// next_index is verified last, so a table that lacks it is given the column.
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "naming_pattern", "TEXT", false, "group_id");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "join_domain", "TINYINT(1)", false, "naming_pattern");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "domain_name", "VARCHAR(256)", false, "join_domain");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "username", "VARCHAR(256)", false, "domain_name");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "password", "VARCHAR(256)", false, "username");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "domain_ou", "TEXT", false, "password");
				DBConnection.Instance.VerifyColumn(TABLE_NAME, "next_index", "INT(11)", false, "domain_ou");

				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			return false;
		}

		/// <summary>
		/// Returns one settings object per row, ordered by group id; an empty table or a lost
		/// connection gives an empty list, never null.
		/// </summary>
		public static List<GroupAutoNamingSettings> GetList()
		{
			var settings = new List<GroupAutoNamingSettings>();

			if (DBConnection.Instance.Connected)
			{
				using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name` AS `groupName`
FROM group_autonaming as t1
LEFT JOIN thinclient_group as t2 ON t1.`group_id` = t2.`id`
ORDER BY `group_id`"))
				{
					while (reader.HasRows && reader.Read())
					{
						var groupId = reader.GetIntOrDefault("group_id", -1);
						// Rows whose group_id is missing or not positive are skipped, since -1 is
						// the fallback for a missing value.
						if (groupId > 0)
						{
							// next_index is not read here, so NextIndex keeps whatever value the
							// constructor gives it; use Get or GetUpdatedIndex when the counter
							// matters.
							var groupSettings = new GroupAutoNamingSettings(groupId)
							{
								GroupName = reader.GetStringOrDefault("groupName"),
								NamingPattern = reader.GetStringOrDefault("naming_pattern"),
								JoinDomain = reader.GetBooleanOrDefault("join_domain"),
								DomainName = reader.GetStringOrDefault("domain_name"),
								DomainOu = reader.GetStringOrDefault("domain_ou"),
								Username = reader.GetStringOrDefault("username"),
								EncryptedPass = reader.GetStringOrDefault("password")
							};

							settings.Add(groupSettings);
						}
					}
				}
			}

			return settings;
		}

		public static bool Exists(int groupId)
		{
			if (DBConnection.Instance.Connected)
			{
				// EXISTS yields 0 or 1, which Convert.ToBoolean maps to false or true.
				return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `group_id` = {groupId} LIMIT 1)"));
			}
			return false;
		}

		public static bool Exists(GroupAutoNamingSettings settings)
		{
			// A null settings object counts as not existing, so no query is sent.
			return settings != null && Exists(settings.GroupId);
		}

		/// <summary>
		/// Returns null when the connection is down, no row matches, or the stored group_id is not
		/// positive.
		/// </summary>
		public static GroupAutoNamingSettings Get(int groupId)
		{
			GroupAutoNamingSettings settings = null;

			if (DBConnection.Instance.Connected)
			{
				using (MySqlDataReader reader = DBConnection.Instance.ExecuteReader(
					$@"
SELECT t1.`group_id`, t2.`name` AS `groupName`, t1.`naming_pattern`, t1.`join_domain`, t1.`domain_name`,
    t1.`username`, t1.`password`,
    t1.`domain_ou`, t1.`next_index`
FROM {TABLE_NAME} as t1
LEFT JOIN thinclient_group as t2 ON t1.`group_id` = t2.`id`
WHERE t1.`group_id` = {groupId}")
				)
				{
					if (reader.HasRows && reader.Read())
					{
						var gId = reader.GetIntOrDefault("group_id", -1);
						if (gId > 0)
						{
							settings = new GroupAutoNamingSettings(gId)
							{
								GroupName = reader.GetStringOrDefault("groupName"),
								NamingPattern = reader.GetStringOrDefault("naming_pattern"),
								JoinDomain = reader.GetBooleanOrDefault("join_domain"),
								DomainName = reader.GetStringOrDefault("domain_name"),
								DomainOu = reader.GetStringOrDefault("domain_ou"),
								Username = reader.GetStringOrDefault("username"),
								EncryptedPass = reader.GetStringOrDefault("password"),
								NextIndex = reader.GetIntOrDefault("next_index", 1)
							};
						}
					}
				}
			}

			return settings;
		}

		/// <summary>
		/// Gets the client group auto naming settings that is applied for the given TC.
		/// </summary>
		/// <param name="tcid">The id of the TC.</param>
		/// <returns>The auto naming settings of the group applied for the given TC, otherwise null if no group
		/// apply auto naming to the TC.</returns>
		public static GroupAutoNamingSettings GetClientGroupSettings(string tcid)
		{
			// Only a group whose autoNameClients flag is true and whose naming pattern is neither
			// NULL nor empty can match; the conditions on t2 and t3 in WHERE drop rows the LEFT
			// JOINs left empty.
			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT t3.*, t2.`name` FROM logical_client AS t1
LEFT JOIN thinclient_group AS t2 ON t1.`grpid` = t2.`id`
LEFT JOIN group_autonaming AS t3 ON t1.`grpid` = t3.`group_id`
WHERE t1.`id` = @tcid AND t2.`autoNameClients` = @autoNameClients
AND t3.`naming_pattern` IS NOT NULL
AND t3.`naming_pattern` <> ''
ORDER BY t1.`grpid` DESC LIMIT 1",
					new MySqlParameter("@tcid", tcid),
					new MySqlParameter("@autoNameClients", true)
				))
				{
					if (reader.HasRows && reader.Read())
					{
						// group_id comes from t3.*, and the group name comes from the `name`
						// column of thinclient_group.
						var groupId = reader.GetIntOrDefault("group_id", -1);
						if (groupId > 0)
						{
							GroupAutoNamingSettings settings = new GroupAutoNamingSettings(groupId)
							{
								GroupName = reader.GetStringOrDefault("name"),
								NamingPattern = reader.GetStringOrDefault("naming_pattern"),
								JoinDomain = reader.GetBooleanOrDefault("join_domain"),
								DomainName = reader.GetStringOrDefault("domain_name"),
								DomainOu = reader.GetStringOrDefault("domain_ou"),
								Username = reader.GetStringOrDefault("username"),
								EncryptedPass = reader.GetStringOrDefault("password"),
								NextIndex = reader.GetIntOrDefault("next_index", 1)
							};
							return settings;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the updated index to apply for a client.
		/// </summary>
		/// <param name="groupId">The id of the group to get the index.</param>
		/// <returns>The index to apply for the client if the group with the group id exists.</returns>
		public static int GetUpdatedIndex(int groupId)
		{
			// Returns -1 when disconnected or when the group has no row; a NULL next_index becomes
			// 1.
			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT `next_index` FROM {TABLE_NAME} WHERE `group_id` = {groupId}"))
				{
					if (reader.HasRows && reader.Read())
					{
						return reader.GetIntOrDefault("next_index", 1);
					}
				}
			}

			return -1;
		}

		public static void InsertOrUpdate(int groupId, GroupAutoNamingSettings settings)
		{
			if (DBConnection.Instance.Connected)
			{
				// The existence check and the inserted group_id both use settings.GroupId.
				if (!Exists(settings.GroupId))
				{
					// next_index is not in the column list, so a new row gets the column default,
					// which is 1 in a table built by CreateGroupAutoNamingTable.
					DBConnection.Instance.ExecuteCommand(@"
INSERT INTO group_autonaming (`group_id`, `naming_pattern`, `join_domain`, `domain_name`, `username`, `password`, `domain_ou`)
VALUES (@group_id, @naming_pattern, @join_domain, @domain_name, @username, @password, @domain_ou)",
						new MySqlParameter("@group_id", settings.GroupId),
						new MySqlParameter("@naming_pattern", settings.NamingPattern),
						new MySqlParameter("@join_domain", settings.JoinDomain),
						new MySqlParameter("@domain_name", settings.DomainName),
						new MySqlParameter("@username", settings.Username),
						new MySqlParameter("@password", settings.EncryptedPass),
						new MySqlParameter("@domain_ou", settings.DomainOu)
					);
				}
				else
				{
					Update(settings);
				}
			}
		}

		public static void Update(GroupAutoNamingSettings settings)
		{
			// The stored pattern is read first so the update can tell whether the naming pattern
			// changed; if no row exists it stays empty and the UPDATE below matches nothing.
			string oldNamingPattern = "";
			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT `naming_pattern` FROM {TABLE_NAME} WHERE `group_id` = {settings.GroupId}"))
				{
					if (reader.HasRows && reader.Read())
					{
						oldNamingPattern = reader.GetStringOrDefault("naming_pattern");
					}
				}

				DBConnection.Instance.ExecuteCommand(@"
UPDATE group_autonaming SET `naming_pattern` = @naming_pattern, `join_domain` = @join_domain, `domain_name` = @domain_name,
    `username` = @username, `password` = @password, `domain_ou` = @domain_ou,
    `next_index` = @next_index
WHERE `group_id` = @group_id",
					new MySqlParameter("@group_id", settings.GroupId),
					new MySqlParameter("@naming_pattern", settings.NamingPattern),
					new MySqlParameter("@join_domain", settings.JoinDomain),
					new MySqlParameter("@domain_name", settings.DomainName),
					new MySqlParameter("@username", settings.Username),
					new MySqlParameter("@password", settings.EncryptedPass),
					new MySqlParameter("@domain_ou", settings.DomainOu),
					new MySqlParameter("@next_index", !settings.NamingPattern.EqualsIgnoreCase(oldNamingPattern) ? 1 :
                        (settings.NextIndex > 0 ? settings.NextIndex : 1))
				);
			}
		}

		/// <summary>
		/// Writes the index as given, with no range check.
		/// </summary>
		public static void UpdateIndex(int groupId, int index)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand(
                    "UPDATE group_autonaming SET `next_index` = @index WHERE `group_id` = @group_id",
                    new MySqlParameter("@index", index), new MySqlParameter("@group_id", groupId));
			}
		}

		/// <summary>
		/// Gets a computer name from the settings formatted name that has not been used.
		/// </summary>
		/// <param name="settings">The settings of the group computer</param>
		/// <returns>A formatted name with an index applied that has not been used within the client list in the system.</returns>
		public static string GetAvailableIndexedName(GroupAutoNamingSettings settings)
		{
			// Returns an empty string for null settings or a lost connection.
			if (settings != null && DBConnection.Instance.Connected)
			{
				// Starts at 1 on each call and ignores NextIndex, so the result is the lowest free
				// index; sends one query per index tried.
				int index = 1;
				while (true)
				{
					string name = settings.GetFormattedName(index);
					// LIKE is used, so any % or _ in the formatted name acts as a wildcard, and a
					// name counts as taken if it matches any client name under the column's
					// comparison rules.
					if (!Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
						$"SELECT EXISTS (SELECT 1 FROM client WHERE `name` LIKE @name LIMIT 1)", new MySqlParameter("@name", name))))
					{
						return name;
					}
					// The loop has no upper bound; it ends only when a formatted name matches no
					// client.
					index++;
				}
			}
			return string.Empty;
		}

		public static void Remove(int groupId)
		{
			if (DBConnection.Instance.Connected)
			{
				// Deleting a group that has no row does nothing.
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `group_id` = {groupId}");
			}
		}

		public static void Remove(GroupAutoNamingSettings settings)
		{
			if (settings != null)
			{
				Remove(settings.GroupId);
			}
		}

		public static void Clear()
		{
			if (DBConnection.Instance.Connected)
			{
				// Empties the whole table, removing the settings of every group at once.
				DBConnection.Instance.TruncateTable(TABLE_NAME);
			}
		}
	}
}
