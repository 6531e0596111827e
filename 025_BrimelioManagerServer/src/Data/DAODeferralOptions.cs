using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Class for handling the deferral options for each group.
    /// </summary>
    public class DAODeferralOptions
    {
		public const string TABLE_NAME = "deferral_options";

		/// <summary>
		/// Boolean flag indicating whether the table is present or not.
		/// </summary>
		public static bool TableExists { get; private set; }

		/// <summary>
		/// Creates the table if required.
		/// </summary>
		private static void CreateTable()
		{
			DBConnection.Instance.ExecSQL(@"
CREATE TABLE `deferral_options` (
    `groupId` INT(11) NOT NULL,
    `canDefer` TINYINT(1) NULL DEFAULT '0',
    `acceptTimeout` INT(11) NULL DEFAULT '0',
    `idlePeriod` INT(11) NULL DEFAULT '0',
    `onReboot` TINYINT(1) NULL DEFAULT '0',
    `maxDeferralTime` INT(11) NULL DEFAULT '0',
    UNIQUE INDEX `groupId` (`groupId`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;", TABLE_NAME);
		}

		/// <summary>
		/// Initialises this class.
		/// </summary>
		/// <returns>True if the table was initialised, false otherwise.</returns>
		public static bool Init()
		{
			try
			{
				if (!DBConnection.Instance.TableExists(TABLE_NAME))
				{
					CreateTable();
				}

				// Columns are checked in table order, each placed after the one before it, so a
				// table from an older schema gets any missing column added in its right place with
				// a default of 0.
				DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "canDefer", "TINYINT(1)", false, "0", "groupId");
				DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "acceptTimeout", "INT(11)", false, "0", "canDefer");
				DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "idlePeriod", "INT(11)", false, "0", "acceptTimeout");
				DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "onReboot", "TINYINT(1)", false, "0", "idlePeriod");
				DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "maxDeferralTime", "INT(11)", false, "0", "onReboot");

				// Read back from the database rather than set to true, so the flag reflects the
				// table as it is after creation and column checks.
				TableExists = DBConnection.Instance.TableExists(TABLE_NAME);

				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);
			}
			// Any failure while creating or verifying is logged and reported as false instead of
			// thrown, so the caller decides whether to continue.
			return false;
		}

		/// <summary>
		/// Gets the list of deferral options for the client groups.
		/// </summary>
		/// <returns>A list of deferral options, the list may be empty if there are not deferral options set.</returns>
		public static List<DeferralOptions> GetList()
		{
			var options = new List<DeferralOptions>();

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name` AS `groupName`
FROM deferral_options as t1
LEFT JOIN client as t2 ON t1.`groupId` = t2.`id`
ORDER BY `groupId`"))
				{
					// Rows whose groupId is missing or not positive are skipped, so a bad row
					// never yields options with an invalid group.
					while (reader.HasRows && reader.Read())
					{
						var groupId = reader.GetIntOrDefault("groupId", -1);
						if (groupId > 0)
						{
							// GroupName comes from a LEFT JOIN and is empty or default when the
							// client row is gone; the options are still returned.
							options.Add(new DeferralOptions(
								groupId, 
								reader.GetBooleanOrDefault("canDefer"), 
								reader.GetIntOrDefault("acceptTimeout"), 
								reader.GetIntOrDefault("idlePeriod"),
								reader.GetBooleanOrDefault("onReboot"),
								reader.GetIntOrDefault("maxDeferralTime")
							)
							{
								GroupName = reader.GetStringOrDefault("groupName")
							});
						}
					}
				}
			}

			return options;
		}

		/// <summary>
		/// Checks if the given groupId has deferral options.
		/// </summary>
		/// <param name="groupId">The id of the group to check.</param>
		/// <returns>True if the group has deferral options, false otherwise.</returns>
		public static bool Exists(int groupId)
		{
			if (DBConnection.Instance.Connected)
			{
				// groupId is an int, so putting it straight into the SQL text can only produce a
				// number. EXISTS returns 0 or 1, which Convert.ToBoolean maps to false or true.
				return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `groupId` = {groupId} LIMIT 1)"));
			}
			// With no connection, false is returned, so callers cannot tell "no row" from "no
			// database".
			return false;
		}

		/// <summary>
		/// Checks if the given deferral option has a group id that exists or not.
		/// </summary>
		/// <param name="settings">The deferral options to check.</param>
		/// <returns>True if the groupId exists on the deferral options, false otherwise.</returns>
		public static bool Exists(DeferralOptions settings)
		{
			// A null settings object counts as not existing rather than throwing.
			return settings != null && Exists(settings.GroupId);
		}

		/// <summary>
		/// Gets the deferral options of the given groupId.
		/// </summary>
		/// <param name="groupId">The id of the group to get the deferral options.</param>
		/// <returns>The deferral options, null if it does not exist for the given groupId.</returns>
		public static DeferralOptions Get(int groupId)
		{
			DeferralOptions options = null;

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader(
					$@"
SELECT t1.*, t2.`name` AS `groupName`
FROM {TABLE_NAME} as t1
LEFT JOIN client as t2 ON t1.`groupId` = t2.`id`
WHERE t1.`groupId` = {groupId}")
				)
				{
					// groupId is unique, so at most one row is read.
					if (reader.HasRows && reader.Read())
					{
						var gId = reader.GetIntOrDefault("groupId", -1);
						if (gId > 0)
						{
							options = new DeferralOptions(
								gId, 
								reader.GetBooleanOrDefault("canDefer"), 
								reader.GetIntOrDefault("acceptTimeout"),
								reader.GetIntOrDefault("idlePeriod"),
								reader.GetBooleanOrDefault("onReboot"),
								reader.GetIntOrDefault("maxDeferralTime")
							)
							{
								GroupName = reader.GetStringOrDefault("groupName")
							};
						}
					}
				}
			}

			// Null when disconnected, when no row matches, or when the stored groupId is not
			// positive.
			return options;
		}

		/// <summary>
		/// Inserts or updates the deferral options depending of whether the group id is linked to a deferral option or not.
		/// </summary>
		/// <param name="groupId">The id of the group to link the deferral options.</param>
		/// <param name="settings">The deferral options.</param>
		public static void InsertOrUpdate(int groupId, DeferralOptions settings)
		{
			if (DBConnection.Instance.Connected)
			{
				// The existence check uses settings.GroupId but the insert uses the groupId
				// argument; the two are expected to be equal. Settings must not be null.
				if (!Exists(settings.GroupId))
				{
					DBConnection.Instance.ExecuteCommand(@"
INSERT INTO deferral_options (`groupId`, `canDefer`, `acceptTimeout`, `idlePeriod`, `onReboot`, `maxDeferralTime`)
    VALUES(@groupId, @canDefer, @acceptTimeout, @idlePeriod, @onReboot, @maxDeferralTime)",
						new MySqlParameter("@groupId", groupId),
						new MySqlParameter("@canDefer", settings.CanDefer),
						new MySqlParameter("@acceptTimeout", settings.AcceptTimeout),
						new MySqlParameter("@idlePeriod", settings.IdlePeriod),
						new MySqlParameter("@onReboot", settings.OnReboot),
						new MySqlParameter("@maxDeferralTime", settings.MaxDeferralTime)
					);
				}
				else
				{
					// The update keys on settings.GroupId, not on the groupId argument.
					Update(settings);
				}
			}
		}

		/// <summary>
		/// Updates the deferral options for a given groupId.
		/// </summary>
		/// <param name="settings">The deferral options to update.</param>
		public static void Update(DeferralOptions settings)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand(@"
UPDATE deferral_options SET `canDefer` = @canDefer, `acceptTimeout` = @acceptTimeout, `idlePeriod` = @idlePeriod, `onReboot` = @onReboot,
    `maxDeferralTime` = @maxDeferralTime
WHERE `groupId` = @groupId",
					new MySqlParameter("@groupId", settings.GroupId),
					new MySqlParameter("@canDefer", settings.CanDefer),
					new MySqlParameter("@acceptTimeout", settings.AcceptTimeout),
					new MySqlParameter("@idlePeriod", settings.IdlePeriod),
					new MySqlParameter("@onReboot", settings.OnReboot),
					new MySqlParameter("@maxDeferralTime", settings.MaxDeferralTime)
				);
			}
		}

		/// <summary>
		/// Removes the deferral options for the given groupId.
		/// </summary>
		/// <param name="groupId">Id of the group to remove the deferral options.</param>
		public static void Remove(int groupId)
		{
			if (DBConnection.Instance.Connected)
			{
				// Deleting a groupId with no row does nothing and raises no error.
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `groupId` = {groupId}");
			}
		}

		/// <summary>
		/// Removes the deferral options.
		/// </summary>
		/// <param name="settings">The deferral options to remove.</param>
		public static void Remove(DeferralOptions settings)
		{
			// A null argument is ignored.
			if (settings != null)
			{
				Remove(settings.GroupId);
			}
		}

		/// <summary>
		/// Clears all deferral options on the table.
		/// </summary>
		public static void Clear()
		{
			if (DBConnection.Instance.Connected)
			{
				// Removes every row for all groups, not only one group.
				DBConnection.Instance.TruncateTable(TABLE_NAME);
			}
		}
    }
}
