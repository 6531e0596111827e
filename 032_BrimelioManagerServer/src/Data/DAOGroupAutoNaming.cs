/*
 * Stores per-group automatic naming settings in the group_autonaming table, including a counter of
 * the next index to use. Init must run before the other methods: it creates the table or brings an
 * existing one to the current layout. Reads join thinclient_group to add the group name and build
 * GroupAutoNamingSettings objects. The counter in next_index is handled in three places: Update
 * resets it to 1 when the naming pattern changes, UpdateIndex sets it directly, and
 * GetUpdatedIndex reads it. GetAvailableIndexedName does not use the counter; it finds a free name
 * by checking the client table directly.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
    public class DAOGroupAutoNaming
    {
        public const string TABLE_NAME = "group_autonaming";

        /// <summary>
        /// group_id is the primary key, so each group has at most one row. next_index starts at 1
        /// for new rows. The other columns may be NULL.
        /// </summary>
        private static void CreateGroupAutoNamingTable()
        {
            string sql = @"
CREATE TABLE `group_autonaming` (
	`group_id` INT NOT NULL PRIMARY KEY,
	`naming_pattern` TEXT NULL,
	`join_domain` TINYINT(1) NULL DEFAULT NULL,
	`domain_name` VARCHAR(256) NULL DEFAULT NULL,
	`username` VARCHAR(256) NULL DEFAULT NULL,
	`password` VARCHAR(256) NULL DEFAULT NULL,
	`domain_ou` TEXT NULL,
	`next_index` INT NULL DEFAULT '1'
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
";

            DBConnection.Instance.ExecSQL(sql);
        }

        public static bool Init()
        {
            try
            {
                if (!DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
                {
                    CreateGroupAutoNamingTable();
                }
                else
                {
                    DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
                    // A column with the older name name_pattern is changed to naming_pattern
                    // before that column is checked, so the check that follows finds it under its
                    // current name.
                    if (DBConnection.Instance.ColumnExists(TABLE_NAME, "name_pattern", "BrimelioMgr"))
                        DBConnection.Instance.ChangeColumn(TABLE_NAME, "name_pattern", "naming_pattern", "TEXT", false, "group_id");
                    // The column checks run in table order, and each call passes the name of the
                    // column before it; only next_index also has its default value checked.
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "naming_pattern", "TEXT", false, "group_id");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "join_domain", "TINYINT(1)", false, "naming_pattern");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "domain_name", "VARCHAR(256)", false, "join_domain");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "username", "VARCHAR(256)", false, "domain_name");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "password", "VARCHAR(256)", false, "username");
                    DBConnection.Instance.VerifyColumn(TABLE_NAME, "domain_ou", "TEXT", false, "password");
                    DBConnection.Instance.VerifyColumnAndDefaultValue(TABLE_NAME, "next_index", "INT(11)", false, "1", "domain_ou");
                    // A separate index named group_id is dropped before the primary key on
                    // group_id is ensured.
                    if (DBConnection.Instance.IndexExists(TABLE_NAME, "group_id", "BrimelioMgr"))
                        DBConnection.Instance.DropIndex(TABLE_NAME, "group_id", "BrimelioMgr");
                    DBConnection.Instance.VerifyPrimaryKey(TABLE_NAME, new string[] { "group_id" });
                }

                // Unlike DAODeferralOptions.Init, this does not record whether the table exists
                // afterwards.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure above is logged and reported as false to the caller.
                ServerLog.LogException(ex, true);
            }

            return false;
        }

        public static List<GroupAutoNamingSettings> GetList()
        {
            List<GroupAutoNamingSettings> retVal = new List<GroupAutoNamingSettings>();
            if (DBConnection.Instance.Connected)
            {
                using (var dr = DBConnection.Instance.ExecuteReader(@"
SELECT t1.*, t2.`name` AS `groupName`
FROM group_autonaming as t1
LEFT JOIN thinclient_group as t2 ON t1.`group_id` = t2.`id`
ORDER BY `group_id`"))
                {
                    // Rows with a missing (-1) or non-positive group_id are skipped. Results come
                    // back in ascending group_id order, and the list is empty when not connected.
                    while (dr != null && dr.HasRows && dr.Read())
                    {
                        int group_id = dr.GetIntOrDefault("group_id", -1);
                        if (group_id > 0)
                        {
                            // The values passed to the constructor are replaced by the initializer
                            // for each property it sets. NextIndex is not set here, so list
                            // entries carry whatever the constructor gives it; use Get or
                            // GetUpdatedIndex when the counter matters.
                            GroupAutoNamingSettings reg = new GroupAutoNamingSettings(group_id, "", false, "", "", "", "")
                            {
                                GroupName = dr.GetStringOrDefault("groupName", ""),
                                NamingPattern = dr.GetStringOrDefault("naming_pattern", ""),
                                JoinDomain = dr.GetBooleanOrDefault("join_domain", false),
                                DomainName = dr.GetStringOrDefault("domain_name", ""),
                                DomainOu = dr.GetStringOrDefault("domain_ou", ""),
                                Username = dr.GetStringOrDefault("username", ""),
                                EncryptedPass = dr.GetStringOrDefault("password", ""),
                            };
                            retVal.Add(reg);
                        }
                    }
                }
            }
            
            return retVal;
        }

        public static bool Exists(int groupId)
        {
            // Returns false without querying when disconnected; otherwise the 0 or 1 from SELECT
            // EXISTS becomes the result.
            return DBConnection.Instance.Connected && Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
                $"SELECT EXISTS (SELECT 1 FROM {TABLE_NAME} WHERE `group_id` = {groupId} LIMIT 1)"));
        }

        public static bool Exists(GroupAutoNamingSettings settings)
        {
            // A null settings object counts as not existing.
            return settings != null && Exists(settings.GroupId);
        }

        public static GroupAutoNamingSettings Get(int groupId)
        {
            GroupAutoNamingSettings retVal = null;
            if (DBConnection.Instance.Connected)
            {
                // The columns are listed explicitly, and next_index is among them, so the result
                // from Get, unlike the GetList entries, carries the stored counter.
                using (var dr = DBConnection.Instance.ExecuteReader(@"
SELECT t1.`group_id`, t2.`name` AS `groupName`, t1.`naming_pattern`, t1.`join_domain`, t1.`domain_name`,
    t1.`username`, t1.`password`,
    t1.`domain_ou`, t1.`next_index`
FROM " + TABLE_NAME + @" as t1
LEFT JOIN " + "thinclient_group" + @" as t2 ON t1.`group_id` = t2.`id`
WHERE t1.`group_id` = " + groupId))
                {
                    if (dr != null && dr.HasRows && dr.Read())
                    {
                        int groupId2 = dr.GetIntOrDefault("group_id", -1);
                        if (groupId2 > 0)
                        {
                            // NextIndex falls back to 1 when next_index cannot be read.
                            retVal = new GroupAutoNamingSettings(groupId2, "", false, "", "", "", "")
                            {
                                GroupName = dr.GetStringOrDefault("groupName", ""),
                                NamingPattern = dr.GetStringOrDefault("naming_pattern", ""),
                                JoinDomain = dr.GetBooleanOrDefault("join_domain", false),
                                DomainName = dr.GetStringOrDefault("domain_name", ""),
                                DomainOu = dr.GetStringOrDefault("domain_ou", ""),
                                Username = dr.GetStringOrDefault("username", ""),
                                EncryptedPass = dr.GetStringOrDefault("password", ""),
                                NextIndex = dr.GetIntOrDefault("next_index", 1),
                            };
                        }
                    }
                }
            }

            return retVal;
        }

        public static GroupAutoNamingSettings GetClientGroupSettings(string tcid)
        {
            if (DBConnection.Instance.Connected)
            {
                // tcid is matched against logical_client.id. The WHERE conditions on t2 and t3
                // mean a result comes only when the client's group exists, has autoNameClients set
                // to true, and has a non-empty naming pattern, so the LEFT JOINs act as inner
                // joins here.
                using (var dr = DBConnection.Instance.ExecuteReader(@"
SELECT t3.*, t2.`name` FROM logical_client AS t1
LEFT JOIN thinclient_group AS t2 ON t1.`grpid` = t2.`id`
LEFT JOIN group_autonaming AS t3 ON t1.`grpid` = t3.`group_id`
WHERE t1.`id` = @tcid AND t2.`autoNameClients` = @autoNameClients
AND t3.`naming_pattern` IS NOT NULL
AND t3.`naming_pattern` <> ''
ORDER BY t1.`grpid` DESC LIMIT 1", new [] {
                            new MySqlParameter("@tcid", tcid),
                            new MySqlParameter("@autoNameClients", true),
                        }))
                {
                    if (dr != null && dr.HasRows && dr.Read())
                    {
                        // group_id comes from group_autonaming through t3.*, while the group name
                        // comes from the name column of thinclient_group.
                        int groupId = dr.GetIntOrDefault("group_id", -1);
                        if (groupId > 0)
                        {
                            return new GroupAutoNamingSettings(groupId, "", false, "", "", "", "")
                            {
                                GroupName = dr.GetStringOrDefault("name", ""),
                                NamingPattern = dr.GetStringOrDefault("naming_pattern", ""),
                                JoinDomain = dr.GetBooleanOrDefault("join_domain", false),
                                DomainName = dr.GetStringOrDefault("domain_name", ""),
                                DomainOu = dr.GetStringOrDefault("domain_ou", ""),
                                Username = dr.GetStringOrDefault("username", ""),
                                EncryptedPass = dr.GetStringOrDefault("password", ""),
                                NextIndex = dr.GetIntOrDefault("next_index", 1),
                            };
                        }
                    }
                }
            }

            // null means the client has no usable naming settings, or there is no connection.
            return null;
        }

        /// <summary>
        /// Only reads the counter and never changes it. Returns the stored next_index, 1 if that
        /// value cannot be read, and -1 when disconnected or when the group has no row.
        /// </summary>
        public static int GetUpdatedIndex(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                using (var dr = DBConnection.Instance.ExecuteReader($"SELECT `next_index` FROM {TABLE_NAME} WHERE `group_id` = {groupId}"))
                {
                    if (dr != null && dr.HasRows && dr.Read())
                    {
                        return dr.GetIntOrDefault("next_index", 1);
                    }
                }
            }

            return -1;
        }

        public static void InsertOrUpdate(int groupId, GroupAutoNamingSettings settings)
        {
            if (DBConnection.Instance.Connected)
            {
                if (!Exists(settings.GroupId))
                {
                    // next_index is not in the column list, so a new row starts at the column
                    // default of 1.
                    DBConnection.Instance.ExecuteCommand(@"
INSERT INTO group_autonaming (`group_id`, `naming_pattern`, `join_domain`, `domain_name`, `username`, `password`, `domain_ou`)
VALUES (@group_id, @naming_pattern, @join_domain, @domain_name, @username, @password, @domain_ou)", new [] {
                            new MySqlParameter("@group_id", settings.GroupId),
                            new MySqlParameter("@naming_pattern", settings.NamingPattern),
                            new MySqlParameter("@join_domain", settings.JoinDomain),
                            new MySqlParameter("@domain_name", settings.DomainName),
                            new MySqlParameter("@username", settings.Username),
                            new MySqlParameter("@password", settings.EncryptedPass),
                            new MySqlParameter("@domain_ou", settings.DomainOu)
                        });
                }
                else
                {
                    Update(settings);
                }
            }
        }

        public static void Update(GroupAutoNamingSettings settings)
        {
            // These values apply when no row is found; the UPDATE below then matches nothing
            // anyway.
            string namingPattern = string.Empty;
            int nextIndex = 1;

            if (DBConnection.Instance.Connected)
            {
                using (var dr = DBConnection.Instance.ExecuteReader($"SELECT `naming_pattern`, `next_index` FROM {TABLE_NAME} WHERE `group_id` = {settings.GroupId}"))
                {
                    if (dr != null && dr.HasRows && dr.Read())
                    {
                        namingPattern = dr.GetStringOrDefault("naming_pattern", "");
                        nextIndex = dr.GetIntOrDefault("next_index", 0);
                        // A NULL, zero or negative stored counter is treated as 1.
                        if (nextIndex <= 0)
                            nextIndex = 1;
                    }
                }

                // The counter is kept only when the new pattern is equivalent to the stored one.
                // For example, with a stored next_index of 7, an equivalent pattern writes 7 back,
                // while a different pattern writes 1.
                int index = !GroupAutoNamingSettings.ArePatternsEquivalent(settings.NamingPattern, namingPattern) ? 1 : nextIndex;

                DBConnection.Instance.ExecuteCommand(@"
UPDATE group_autonaming SET `naming_pattern` = @naming_pattern, `join_domain` = @join_domain, `domain_name` = @domain_name,
    `username` = @username, `password` = @password, `domain_ou` = @domain_ou,
    `next_index` = @next_index
WHERE `group_id` = @group_id", new [] {
                        new MySqlParameter("@group_id", settings.GroupId),
                        new MySqlParameter("@naming_pattern", settings.NamingPattern),
                        new MySqlParameter("@join_domain", settings.JoinDomain),
                        new MySqlParameter("@domain_name", settings.DomainName),
                        new MySqlParameter("@username", settings.Username),
                        new MySqlParameter("@password", settings.EncryptedPass),
                        new MySqlParameter("@domain_ou", settings.DomainOu),
                        new MySqlParameter("@next_index", index),
                    });
            }
        }

        public static void UpdateIndex(int groupId, int index)
        {
            if (DBConnection.Instance.Connected)
            {
                // Sets the counter to the given value without any check; a group with no row is
                // left unchanged.
                DBConnection.Instance.ExecuteCommand("UPDATE group_autonaming SET `next_index` = @index WHERE `group_id` = @group_id", new [] {
                            new MySqlParameter("@index", index),
                           new MySqlParameter("@group_id", groupId)
                        });
            }
        }

        public static string GetAvailableIndexedName(GroupAutoNamingSettings settings)
        {
            if (settings != null && DBConnection.Instance.Connected)
            {
                // The search always starts at 1 and ignores next_index, so gaps left by deleted
                // clients are filled first.
                int index = 1;
                // The loop has no upper bound; it ends only when a formatted name is not found.
                while (true)
                {
                    string name = settings.GetFormattedName(index);
                    // Each candidate costs one query against client.name. Because the comparison
                    // uses LIKE, any % or _ in the formatted name works as a wildcard. For
                    // example, if the names for indexes 1 and 2 are taken and 3 is free, the name
                    // for 3 is returned.
                    if (!Convert.ToBoolean(DBConnection.Instance.ExecuteScalar("SELECT EXISTS (SELECT 1 FROM client WHERE `name` LIKE @name LIMIT 1)", new[] {
                                new MySqlParameter("@name", name),
                            })))
                    {
                        return name;
                    }

                    index++;
                }
            }

            // An empty string means settings was null or there was no connection.
            return string.Empty;
        }

        public static void Remove(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                // Deleting a group with no row has no effect.
                DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `group_id` = {groupId}");
            }
        }

        public static void Remove(GroupAutoNamingSettings settings)
        {
            // A null settings object is ignored.
            if (settings != null)
            {
                Remove(settings.GroupId);
            }
        }

        public static void Clear()
        {
            if (DBConnection.Instance.Connected)
            {
                // Removes the naming settings of every group.
                DBConnection.Instance.TruncateTable(TABLE_NAME, "BrimelioMgr");
            }
        }
    }
}
