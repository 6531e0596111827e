/*
 * Keeps reference-counted named locks in the locks table, one row per (`name`, `tag`) pair; an
 * empty tag means untagged. Set adds a row with `ref` 1 or increments an existing one. Unset
 * decrements and deletes any row whose count would reach zero. IsSet, TryGetTag and GetRefCount
 * read the current state, and Init empties the table through Clear on every initialisation. When
 * the database is disconnected, methods do nothing or return false, 0 or an empty tag.
 */
using System;
using MySqlConnector;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// Utility class for managing named locks.
	/// </summary>
	public class DAOLocks
	{
		public const string TABLE_NAME = "locks";

		public static bool Init()
		{
			try
			{
				if (!DBConnection.Instance.TableExists(TABLE_NAME))
				{
					DBConnection.Instance.ExecSQL($@"
CREATE TABLE IF NOT EXISTS `{TABLE_NAME}` (
	`name` VARCHAR(64) NOT NULL,
	`ref` INT NOT NULL DEFAULT 1,
	`tag` VARCHAR(64) NOT NULL DEFAULT '',
	PRIMARY KEY (`name`, `tag`),
	INDEX `idx_locks_name` (`name`),
	INDEX `idx_locks_ref` (`ref`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
				}
				else
				{
					// On an existing table, missing `ref` and `tag` columns are added. Older
					// indexes `name` and `name_tag` are then dropped before the primary key on
					// (`name`, `tag`) and the two secondary indexes are verified.
					DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB");

					//add missing ref column
					DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "ref", "INT", true, "1", "name");
					//add missing tag column
					DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "tag", "VARCHAR(64)", true, "''", "ref");

					if (DBConnection.Instance.IndexExists(TABLE_NAME, "name"))
						DBConnection.Instance.DropIndex(TABLE_NAME, "name");
					if (DBConnection.Instance.IndexExists(TABLE_NAME, "name_tag"))
						DBConnection.Instance.DropIndex(TABLE_NAME, "name_tag");
					DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, new string[] {"name", "tag"});
					DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_locks_name", new string[] {"name"});
					DBConnection.Instance.VerifyIndex(TABLE_NAME, "idx_locks_ref" , new string[] {"ref"});
				}

				//remove any locks that might have been left lingering after a Mgr crash
				Clear();

				return true;
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex, true);
			}

			return false;
		}

		/// <summary>
		/// A new row takes the column default `ref` of 1. A repeat call with the same name and tag
		/// hits the primary key and adds 1, so Set("a") twice leaves ref 2 and needs two Unset("a")
		/// calls to release.
		/// </summary>
		public static void Set(string name, string tag = "")
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand(
					@"
INSERT INTO locks (`name`, `tag`)
    VALUES(@name, @tag)
ON DUPLICATE KEY UPDATE `ref` = `ref` + 1",
					new MySqlParameter("@name", name),
					new MySqlParameter("@tag", tag.IsEmpty() ? string.Empty : tag)
				);
			}
		}

		/// <summary>
		/// In each branch the DELETE runs before the UPDATE. A row at ref 1 is deleted, while a row
		/// at ref 2 is decremented to 1 and kept. If the UPDATE ran first, the row at 2 would drop
		/// to 1 and then match the DELETE, losing two references in one call.
		/// </summary>
		public static void Unset(string name, string tag = "")
		{
			if (DBConnection.Instance.Connected)
			{
				if (tag.IsEmpty())
				{
					// With no tag given, an existing untagged row is released on its own. Only
					// when no untagged row exists does the else branch decrement every tagged row
					// of this name. Example: with rows ('a','x',1) and ('a','y',3), Unset("a")
					// deletes 'x' and leaves 'y' at 2.
					bool untagged_lock_exists = Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS(SELECT 1 FROM locks WHERE `name` = @name AND `tag` = '' AND `ref` >= 1 LIMIT 1)", new MySqlParameter("@name", name)));

					if (untagged_lock_exists)
					{
						DBConnection.Instance.ExecuteCommand(
						@"
DELETE FROM locks WHERE `name` = @name AND `tag` = '' AND (`ref` - 1) < 1;
UPDATE locks SET `ref` = (`ref` - 1) WHERE `name` = @name AND `tag` = '' AND (`ref` - 1) >= 1;",
						new MySqlParameter("@name", name));
					}
					else
					{
						DBConnection.Instance.ExecuteCommand(
						@"
DELETE FROM locks WHERE `name` = @name AND (`ref` - 1) < 1;
UPDATE locks SET `ref` = (`ref` - 1) WHERE `name` = @name AND (`ref` - 1) >= 1;",
						new MySqlParameter("@name", name));
					}
				}
				else
				{
					DBConnection.Instance.ExecuteCommand(
					@"
DELETE FROM locks WHERE `name` = @name AND `tag` = @tag AND (`ref` - 1) < 1;
UPDATE locks SET `ref` = (`ref` - 1) WHERE `name` = @name AND `tag` = @tag AND (`ref` - 1) >= 1;",
					new MySqlParameter("@name", name),
					new MySqlParameter("@tag", tag));
				}

				// This runs on every branch and removes any row of this name whose `ref` has fallen
				// below 1; rows still at 1 are kept.
				DBConnection.Instance.ExecuteCommand("DELETE FROM locks WHERE `name` = @name AND `ref` < 1;", new MySqlParameter("@name", name));
			}
		}

		/// <summary>
		/// Deletes every row of the name regardless of tag or count. Unset, by contrast, releases
		/// one reference.
		/// </summary>
		public static void Remove(string name)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand(
					@"
DELETE FROM locks WHERE `name` = @name;",
					new MySqlParameter("@name", name));
			}
		}

		public static bool IsSet(string name, string tag = "")
		{
			if (DBConnection.Instance.Connected)
			{
				return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
					$@"
SELECT EXISTS (
    SELECT 1 FROM locks
    WHERE `name` = @name AND `ref` >= 1
    {(!tag.IsEmpty() ? "AND `tag` = @tag" : "")}
    LIMIT 1)",
					new MySqlParameter("@name", name),
					new MySqlParameter("@tag", !tag.IsEmpty() ? tag : string.Empty)));
			}

			return false;
		}

		/// <summary>
		/// Descending order puts a non-empty tag ahead of the empty one, so with rows '' and 'x'
		/// this returns true with tag 'x'. The tag stays empty when the lock is not held or when
		/// only its untagged row is.
		/// </summary>
		public static bool IsSet(string name, out string tag)
		{
			tag = string.Empty;

			if (DBConnection.Instance.Connected)
			{
				using (var r = DBConnection.Instance.ExecuteReader("SELECT `tag` FROM `locks` WHERE `name` = @name AND `ref` >= 1 ORDER BY `tag` DESC LIMIT 1", new MySqlParameter("@name", name)))
				{
					if (r?.HasRows == true && r.Read())
					{
						tag = r.GetStringOrDefault("tag");
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Remove first drops every existing row and count. The name ends with one row holding this
		/// tag at ref 1.
		/// </summary>
		public static void SetTag(String name, String tag)
		{
			Remove(name);
			Set(name, tag);
		}

		/// <summary>
		/// Reads all rows of the name regardless of `ref` and without ORDER BY. Each non-empty tag
		/// overwrites the previous one, so with several tags the result follows the order the rows
		/// come back in. Returns false when only an untagged row or no row exists, and also after
		/// logging an exception.
		/// </summary>
		public static bool TryGetTag(String name, out String tag)
		{
			tag = string.Empty;
			bool selected = false;

			try
			{
				if (DBConnection.Instance.Connected)
				{
					using (var reader = DBConnection.Instance.ExecuteReader("SELECT `tag` FROM locks WHERE `name` = @name", new MySqlParameter("@name", name)))
					{
						while (reader?.HasRows == true && reader.Read())
						{
							string rtag = reader.GetStringOrDefault("tag");

							if (!rtag.IsEmpty())
							{
								tag = rtag;
								selected = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex, true);
				return false;
			}

			return selected;
		}

		/// <summary>
		/// Matches the exact pair, so an empty tag means the untagged row only, unlike IsSet. A
		/// DBNull result is caught by the check, and a null result converts to 0 through
		/// Convert.ToInt32, so a missing row gives 0.
		/// </summary>
		public static int GetRefCount(string name, string tag = "")
		{
			if (DBConnection.Instance.Connected)
			{
				var res = DBConnection.Instance.ExecuteScalar("SELECT `ref` FROM locks WHERE `name` = @name AND `tag` = @tag",
					new MySqlParameter("@name", name),
					new MySqlParameter("@tag", !tag.IsEmpty() ? tag : string.Empty)
				);

				if (!Convert.DBNull.Equals(res))
					return Convert.ToInt32(res);
			}

			return 0;
		}

		/// <summary>
		/// Drops every row for every name and tag in one TruncateTable call, whatever the reference
		/// counts.
		/// </summary>
		public static void Clear()
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.TruncateTable(TABLE_NAME);
			}
		}
	}
}
