using MySql.Data.MySqlClient;
using System;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Reference-counted operation locks, keyed by the pair name and tag; an empty tag is a lock of
    /// its own.
    /// </summary>
    public class DAOLocks
    {
        public const string TABLE_NAME = "locks";

        /// <summary>
        /// Initialize the Locks.  Only needs to be done once at server initialization
        /// and verifies the necessary database table exists
        /// </summary>
        /// <returns>True if successful, otherwise False</returns>
        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    string sql = @"
CREATE TABLE IF NOT EXISTS `locks` (
    `name` VARCHAR(64) NOT NULL,
    `ref` INT NOT NULL DEFAULT 1,
    `tag` VARCHAR(64) NOT NULL DEFAULT '',
    UNIQUE KEY `name_tag` (`name`, `tag`)
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
";
		            DBConnection.Instance.ExecSQL(sql);
                }
                else
                {
                    if (!DBConnection.Instance.ColumnExists(TABLE_NAME, "ref", "BrimelioMgr"))
                    {
                        // Columns are added before the old keys are dropped and the composite key
                        // is created.
                        DBConnection.Instance.InsertColumn(TABLE_NAME, "ref", "int NOT NULL DEFAULT 1", false, "name");
                    }
                    if (!DBConnection.Instance.ColumnExists(TABLE_NAME, "tag", "BrimelioMgr"))
                    {
                        DBConnection.Instance.InsertColumn(TABLE_NAME, "tag", "VARCHAR(64) NOT NULL DEFAULT ''", false, "ref");
                    }
                    // Older single-column keys on name would block several tags under one name, so
                    // they are removed before name_tag is added.
                    if (DBConnection.Instance.KeyExists(TABLE_NAME, "name", "BrimelioMgr"))
                    {
                        DBConnection.Instance.DropKey(TABLE_NAME, "name", "BrimelioMgr");
                    }
                    if (DBConnection.Instance.KeyExists(TABLE_NAME, "PRIMARY", "BrimelioMgr"))
                    {
                        DBConnection.Instance.DropKey(TABLE_NAME, "PRIMARY", "BrimelioMgr");
                    }
                    if (!DBConnection.Instance.KeyExists(TABLE_NAME, "name_tag", "BrimelioMgr"))
                    {
                        DBConnection.Instance.AddUniqueKey(TABLE_NAME, "name_tag", "name", "tag");
                    }
                }
                
                // Due to previous errors (and server shutdown before lock released)
                // locks could remain in the database and cause issues with upgrades.  All locks should be released on startup
                // and so we clear the lock list on server initialization
                Clear();
                return true;
            }
            catch (System.Exception ex)
            {
                ServerLog.LogException(ex, true);   
            }
            return false;
        }

        /// <summary>
        /// Sets an operation lock
        /// </summary>
        /// <param name="name">The name of the type of operation being locked</param>
        /// <param name="tag">An optional tag to associate with the lock</param>
        public static void Set(string name, string tag = "")
        {
            if (DBConnection.Instance.Connected)
            {
                // The first Set inserts ref 1 by column default; each repeat for the same name and
                // tag raises ref by one.
                DBConnection.Instance.ExecuteCommand(
@"
INSERT INTO locks (`name`, `tag`)
    VALUES(@name, @tag)
ON DUPLICATE KEY UPDATE `ref` = `ref` + 1",
                    new MySqlParameter("@name", name), new MySqlParameter("@tag", !tag.IsEmpty() ? tag : string.Empty));
            }
        }

        /// <summary>
        /// Clears the operation lock for a specific name:tag pair
        /// </summary>
        /// <param name="name">The name of the type of operation being unlocked</param>
        /// <param name="tag">The tag used when the lock was set</param>
        public static void Unset(string name, string tag = "")
        {
            if (DBConnection.Instance.Connected)
            {
                // With no tag, the untagged lock is decremented if one exists; otherwise every tag
                // under the name is decremented together.
                if (tag.IsEmpty())
                {
                    if (Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                        "SELECT EXISTS(SELECT 1 FROM locks WHERE `name` = @name AND `tag` = '' AND `ref` >= 1 LIMIT 1)",
                        new MySqlParameter("@name", name))))
                    {
                        // Rows at ref 1 are not decremented; the DELETE removes them instead, so
                        // ref never reaches 0 in the table.
                        DBConnection.Instance.ExecuteCommand(@"
DELETE FROM locks WHERE `name` = @name AND `tag` = '' AND (`ref` - 1) < 1;
UPDATE locks SET `ref` = (`ref` - 1) WHERE `name` = @name AND `tag` = '' AND (`ref` - 1) >= 1;",
                            new MySqlParameter("@name", name));
                    }
                    else
                    {
                        DBConnection.Instance.ExecuteCommand(@"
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
                        new MySqlParameter("@name", name), new MySqlParameter("@tag", tag));
                }
                // Runs on every path and removes any row under this name whose count has fallen
                // below 1; rows still at ref 1 are kept.
                DBConnection.Instance.ExecuteCommand(
                    "DELETE FROM locks WHERE `name` = @name AND `ref` < 1;", new MySqlParameter("@name", name));
            }
        }

        public static void Remove(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM locks WHERE `name` = @name;", new MySqlParameter("@name", name));
            }
        }

        /// <summary>
        /// Checks if the operation lock is set for a specific name
        /// </summary>
        /// <param name="name">The name of the type of operation to check</param>
        /// <param name="tag">An optional tag, associated with the lock</param>
        public static bool IsSet(string name, string tag = "")
        {
            if (DBConnection.Instance.Connected)
            {
                // With an empty tag any tag matches; the tag parameter is bound either way.
                return Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
@"
SELECT EXISTS (
    SELECT 1 FROM locks
    WHERE `name` = @name AND `ref` >= 1
    " + (!tag.IsEmpty() ? "AND `tag` = @tag" : "") + @"
    LIMIT 1)",
                    new MySqlParameter("@name", name), new MySqlParameter("@tag", tag)));
            }
            return false;
        }

        /// <summary>
        /// Checks if the operation lock is set for a specific name
        /// and retrieve the tag of the first lock with the name
        /// </summary>
        /// <param name="name">The name of the type of operation to check</param>
        /// <param name="tag">An optional tag, associated with the lock</param>
        public static bool IsSet(string name, out string tag)
        {
            tag = string.Empty;
            if (DBConnection.Instance.Connected)
            {
                // Descending order returns a non-empty tag before the empty one when both exist.
                using (var rdr = DBConnection.Instance.ExecuteReader("SELECT `tag` FROM `locks` WHERE `name` = @name AND `ref` >= 1 ORDER BY `tag` DESC LIMIT 1",
                    new MySqlParameter("@name", name)))
                {
                    if (rdr.HasRows && rdr.Read())
                    {
                        tag = rdr.GetStringOrDefault("tag", "");
                        return true;
                    }
                }
            }
            return false;
        }

        public static void SetTag(string name, string tag)
        {
            // Discards every count and tag under the name, then starts afresh at ref 1 with the
            // given tag.
            Remove(name);
            Set(name, tag);
        }

        public static bool TryGetTag(string name, out string tag)
        {
            tag = string.Empty;
            bool foundTag = false;
            try
            {
                if (DBConnection.Instance.Connected)
                {
                    using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT `tag` FROM locks WHERE `name` = @name", new MySqlParameter("@name", name)))
                    {
                        // Every row is read, so when several non-empty tags exist, the last one
                        // returned wins.
                        while (rdr.HasRows && rdr.Read())
                        {
                            string t = rdr.GetStringOrDefault("tag", "");
                            if (!t.IsEmpty())
                            {
                                tag = t;
                                foundTag = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ServerLog.LogException(ex, true);
                return false;
            }
            return foundTag;
        }

        /// <summary>
        /// Gets the reference count of the operation lock for a specific name/tag pair
        /// </summary>
        /// <param name="name">The name of the type of operation locked</param>
        /// <param name="tag">An optional tag, associated with the lock</param>
        public static int GetRefCount(string name, string tag = "")
        {
            if (DBConnection.Instance.Connected)
            {
                object count = DBConnection.Instance.ExecuteScalar("SELECT `ref` FROM locks WHERE `name` = @name AND `tag` = @tag", new MySqlParameter("@name", name), new MySqlParameter("@tag", !tag.IsEmpty() ? tag : string.Empty));
                // ExecuteScalar can return null or DBNull when no row matches.
                if (!System.Convert.DBNull.Equals(count))
                {
                    return System.Convert.ToInt32(count);
                }
            }
            return 0;
        }

        /// <summary>
        /// Clears all locks in the database.  This should only be done during
        /// server restart
        /// </summary>
        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes all rows regardless of count; Init calls it so leftover locks do not
                // survive a restart.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
