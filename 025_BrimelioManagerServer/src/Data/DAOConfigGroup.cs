/*
 * Provides static data access for the config_group table, a tree of configuration groups in which
 * each row points to its parent through pid and carries a numeric type, a platform, a label, a
 * name, a domain and a description. MigrateTable either renames the legacy group table into
 * config_group or creates or updates config_group. Init then seeds the three root groups with pid
 * 0 and moves template registry keys under new template groups. Lookups go through
 * FindGroupIdWhere, which returns the first matching id or -1. List methods first collect ids with
 * GetIdList and then load rows with Get or GetList. Most query and update methods check
 * DBConnection.Instance.Connected and fall back to -1, NONE, an empty list or a new ConfigGroup
 * when there is no connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// All members are static and work through the shared DBConnection.Instance, so the class holds
    /// no per-instance state.
    /// </summary>
    public class DAOConfigGroup
    {
        /// <summary>
        /// Legacy table name; when this table exists, MigrateTable verifies its columns, rewrites
        /// it and renames it to TABLE_NAME.
        /// </summary>
        private const string OLD_TABLE_NAME = "group";
        private const string TABLE_NAME = "config_group";

        /// <summary>
        /// Description written on groups created from registry templates; Get, GetList and
        /// FindTemplate replace it with an empty string when reading, comparing case-insensitively.
        /// </summary>
        private const string CONFIG_TEMPLATE_DESC = "Configuration Template";

        /// <summary>
        /// Maps the string values in the legacy table's type column to the numbers that
        /// MigrateTable casts to ConfigGroupType; a legacy row whose type string is not a key here
        /// makes the dictionary lookup throw, and the migration stops.
        /// </summary>
        private static Dictionary<string, int> typeList = new Dictionary<string, int>
        {
            { "none",   0 },
            { "tcroot", 1 },
            { "droot",  2 },
            { "tmproot",3 },
            { "tcgrp",  4 },
            { "autocfg",5 },
            { "dgrp",   6 },
            { "tc",     7 },
            { "lusr",   8 },
            { "dusr",   9 },
            { "rusr",   10 },
            { "tmp",    11 }
        };

        /// <summary>
        /// Returns true only when every step finishes without throwing; any exception is logged and
        /// false is returned. GetRootId returns -1 when no row of that type exists, so each root is
        /// inserted at most once across restarts.
        /// </summary>
        public static bool Init()
        {
            try
            {
                // We need root group for TCGRP and DGRP
                if (DAOConfigGroup.GetRootId(ConfigGroupType.TCROOT) == -1)
                    DAOConfigGroup.Insert(0, ConfigGroupType.TCROOT, "ThinClients", "Default", string.Empty);

                if (DAOConfigGroup.GetRootId(ConfigGroupType.DROOT) == -1)
                    DAOConfigGroup.Insert(0, ConfigGroupType.DROOT, "Users", "Domain/Roaming", string.Empty);

                if (DAOConfigGroup.GetRootId(ConfigGroupType.TMPROOT) == -1)
                    DAOConfigGroup.Insert(0, ConfigGroupType.TMPROOT, "Templates", "Templates", string.Empty);

                // Runs after TMPROOT is guaranteed to exist, because each template group is
                // parented under GetRootId(TMPROOT).
                DAOConfigGroup.MigrateTemplateRegKeys();

                DBConnection.Instance.ResetAutoIncrement(DAOConfigGroup.TABLE_NAME, "BrimelioMgr");

                return true;
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns early when TableExists reports the table, and IF NOT EXISTS covers the same case
        /// in SQL. Errors are logged and not rethrown, so a caller cannot tell whether creation
        /// succeeded. Root groups are stored with pid 0, as Init inserts them.
        /// </summary>
        public static void CreateDatabaseTable()
        {
            try
            {
                if (DBConnection.Instance.TableExists(DAOConfigGroup.TABLE_NAME, "BrimelioMgr"))
                    return;

                DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `config_group` (
    `id` INT(11) AUTO_INCREMENT PRIMARY KEY,
    `pid` INT(11) NOT NULL,
    `platform` TINYINT NOT NULL,
    `type` TINYINT NOT NULL,
    `label` VARCHAR(64) NOT NULL DEFAULT '',
    `name` VARCHAR(64) NOT NULL DEFAULT '',
    `domain` VARCHAR(64) NOT NULL DEFAULT '',
    `desc` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
");
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// For each subkey under the ConfigTemplates registry root, creates a TMP group under the
        /// template root that uses the subkey name as both label and name and is marked with the
        /// template description and the WINDOWS platform. Exceptions are logged and end the loop
        /// early.
        /// </summary>
        public static void MigrateTemplateRegKeys()
        {
            int root = -1;
            int key = -1;
            int grpid = -1;
            int id = -1;
            bool skipped = false;

            try
            {
                root = DAORegKeys.OpenOrCreateRoot("ConfigTemplates", false);

                // A root of -1 means no ConfigTemplates root was obtained, and nothing is
                // migrated.
                if (root != -1)
                {
                    foreach (string name in DAORegKeys.EnumerateSubKeys(root))
                    {
                        id = DAOConfigGroup.Insert(DAOConfigGroup.GetRootId(ConfigGroupType.TMPROOT), ConfigGroupType.TMP, name, name,
                            string.Empty, DAOConfigGroup.CONFIG_TEMPLATE_DESC, ClientPlatform.WINDOWS);

                        // Insert returns -1 when disconnected, so any id of 0 or below counts as
                        // failure. The registry key is then left in place, and the skipped flag
                        // keeps the root from being deleted.
                        if (id <= 0)
                        {
                            ServerLog.LogError($"Failed tor create group entry for '{name}'.");
                            skipped = true;
                            continue;
                        }

                        key = DAORegKeys.OpenOrCreateKey(root, name, false);

                        if (key > 0)
                        {
                            // Registry content of each template key is moved under a new root
                            // keyed by the group id and the template key is removed; the
                            // ConfigTemplates root is deleted only when no key was skipped.
                            grpid = DAORegKeys.OpenOrCreateRoot(id, true);
                            DAORegKeys.MoveSubKeys(key, grpid);
                            DAORegKeys.DeleteKey(key);
                        }
                    }

                    if (!skipped)
                        DAORegKeys.DeleteKey(root);
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex);
            }
        }

        /// <summary>
        /// Update database columns
        /// </summary>
        public static void UpdateColumns(string tableName)
        {
            DBConnection.Instance.VerifyColumn(tableName, "type", "TINYINT", true, null);
            DBConnection.Instance.VerifyColumn(tableName, "desc", "TEXT", true, null);
        }

        /// <summary>
        /// Migrate group table to config_group table
        /// </summary>
        public static void MigrateTable()
        {
            if (!DBConnection.Instance.Connected)
                return;

            // When the legacy table exists, its branch returns without running the config_group
            // checks further down.
            if (DBConnection.Instance.TableExists(DAOConfigGroup.OLD_TABLE_NAME, "BrimelioMgr"))
            {
                // update column if necessary
                DAOConfigGroup.UpdateColumns(DAOConfigGroup.OLD_TABLE_NAME);

                // All rows are read into memory before any UPDATE runs, because the connector
                // allows only one open data reader per connection and the reader must be closed
                // before commands are issued.
                List<ConfigGroup> list = new List<ConfigGroup>();

                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($"SELECT * FROM `{DAOConfigGroup.OLD_TABLE_NAME}`"))
                {
                    while (dr.HasRows && dr.Read())
                    {
                        // Reads columns by position in the legacy layout: id, pid, platform,
                        // string type, label, name and domain. The desc column is not read here.
                        var group = new ConfigGroup(dr.GetInt32(0))
                        {
                            ParentId = dr.GetInt32(1),
                            Platform = (ClientPlatform)dr.GetInt16(2),
                            Type = (ConfigGroupType)DAOConfigGroup.typeList[dr.GetString(3)],
                            Label = dr.GetString(4),
                            Name = dr.GetString(5),
                            Domain = dr.GetString(6),
                        };

                        list.Add(group);
                    }
                }

                foreach (var group in list)
                {
                    // For thin client rows, the label is replaced by
                    // DAOThinClientBase.GetName(domain), and name and domain are swapped because
                    // @domain is written into name and @name into domain. A legacy row with name A
                    // and domain B ends with name B and domain A, which matches Get joining
                    // client.id on the name column.
                    if (group.Type == ConfigGroupType.TC)
                    {
                        group.Label = DAOThinClientBase.GetName(group.Domain);
                        DBConnection.Instance.ExecuteCommand($"UPDATE `{DAOConfigGroup.OLD_TABLE_NAME}` SET `label` = @label, `name` = @domain, `domain` = @name WHERE `id` = @id",
                            new MySqlParameter("@id", group.Id),
                            new MySqlParameter("@label", group.Label),
                            new MySqlParameter("@domain", group.Domain),
                            new MySqlParameter("@name", group.Name));
                    }
                }

                // Drop then rename: any existing config_group is discarded and replaced wholesale
                // by the old table, so the UPDATEs above target the old table, whose rows
                // survive the rename.
                DBConnection.Instance.DropTable(DAOConfigGroup.TABLE_NAME, "BrimelioMgr");
                DBConnection.Instance.RenameTable(DAOConfigGroup.OLD_TABLE_NAME, DAOConfigGroup.TABLE_NAME, "BrimelioMgr");

                return;
            }

            // With no legacy table, config_group is created when missing; otherwise its columns
            // are verified.
            if (!DBConnection.Instance.TableExists(DAOConfigGroup.TABLE_NAME, "BrimelioMgr"))
            {
                DAOConfigGroup.CreateDatabaseTable();
            }
            else
            {
                DAOConfigGroup.UpdateColumns(DAOConfigGroup.TABLE_NAME);
            }
        }

        /// <summary>
        /// Updates only the pid of this row, so its children keep pointing at it and move with it.
        /// A request to make a group its own parent is ignored.
        /// </summary>
        public static void ChangeParent(int grpid, int npid)
        {
            if (DBConnection.Instance.Connected && grpid != npid)
            {
                DBConnection.Instance.ExecuteCommand($"UPDATE config_group SET `pid` = @pid WHERE `id` = @id",
                    new MySqlParameter("@id", grpid),
                    new MySqlParameter("@pid", npid));
            }
        }

        /// <summary>
        /// INSERT IGNORE makes MySQL skip a row that would break a unique key instead of raising an
        /// error. The method returns the result of ExecuteInsert, or -1 when disconnected;
        /// MigrateTemplateRegKeys treats any value of 0 or below as failure.
        /// </summary>
        public static int Insert(int pid, ConfigGroupType type,
                                string label, string name, string domain, string desc = "", ClientPlatform platform = ClientPlatform.OTHER)
        {
            if (DBConnection.Instance.Connected)
            {
                return DBConnection.Instance.ExecuteInsert($@"
INSERT IGNORE INTO config_group (`pid`, `platform`, `type`, `label`, `name`, `domain`, `desc`)
VALUES (@pid, @platform, @type, @label, @name, @domain, @desc)",
                        new MySqlParameter("@pid", pid),
                        new MySqlParameter("@platform", (int)platform),
                        new MySqlParameter("@type", (int)type),
                        new MySqlParameter("@label", label),
                        new MySqlParameter("@name", name),
                        new MySqlParameter("@domain", domain),
                        new MySqlParameter("@desc", desc));
            }

            return -1;
        }

        public static void UpdateInfo(int id, ConfigGroupType type,
                                    string label, string name, string domain, string desc = "", ClientPlatform platform = ClientPlatform.OTHER)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($@"
UPDATE config_group SET `type` = @type, `label` = @label, `name` = @name, `domain` = @domain, `desc` = @desc
    {((platform != ClientPlatform.OTHER) ? ", `platform` = @platform" : "")}
WHERE `id` = @id",
                    new MySqlParameter("@id", id),
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@label", label),
                    new MySqlParameter("@name", name),
                    new MySqlParameter("@domain", domain),
                    new MySqlParameter("@desc", desc),
                    new MySqlParameter("@platform", (int)platform));
            }
        }

        /// <summary>
        /// Passes grp.Platform, so a group whose Platform is OTHER keeps its stored platform. A
        /// template group loaded through Get has an empty Description, so saving it back stores the
        /// empty string.
        /// </summary>
        public static void UpdateInfo(ConfigGroup grp)
        {
            UpdateInfo(grp.Id, grp.Type, grp.Label, grp.Name, grp.Domain, grp.Description, grp.Platform);
        }

        /// <summary>
        /// Sets label and name to the same value on the single row with this id.
        /// </summary>
        public static void SetName(int id, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"UPDATE config_group SET `label` = @name, `name` = @name WHERE `id` = @id",
                        new MySqlParameter("@id", id),
                        new MySqlParameter("@name", name));
            }
        }

        /// <summary>
        /// Matches on name alone, so every row with that name is renamed, whatever its type or
        /// parent.
        /// </summary>
        public static void Rename(string name, string newName)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand($"UPDATE config_group SET `label` = @newname, `name` = @newname WHERE `name` = @name",
                        new MySqlParameter("@name", name),
                        new MySqlParameter("@newname", newName));
            }
        }

        /// <summary>
        /// An id of 0 returns NONE at once, because 0 is the pid that root groups point to, not a
        /// row id. A missing row or a lost connection also returns NONE.
        /// </summary>
        public static ConfigGroupType GetType(int grpid)
        {
            if (DBConnection.Instance.Connected && grpid != 0)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($"SELECT `type` FROM {DAOConfigGroup.TABLE_NAME} WHERE `id` = {grpid}"))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        return (ConfigGroupType)dr.GetInt16(0);
                    }
                }
            }

            return ConfigGroupType.NONE;
        }

        /// <summary>
        /// The criteria text is appended unchanged after WHERE. Only the first returned row is
        /// used, and with no ORDER BY the server decides which row comes first when several match.
        /// Returns -1 when nothing matches or when disconnected.
        /// </summary>
        public static int FindGroupIdWhere(string criteria)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($"SELECT `id` FROM {DAOConfigGroup.TABLE_NAME} WHERE " + criteria))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        return dr.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        public static int FindGroupIdWhere(string criteria, params MySqlParameter[] odbcParams)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($"SELECT `id` FROM {DAOConfigGroup.TABLE_NAME} WHERE " + criteria, odbcParams))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        return dr.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Matches on pid, type and name together, so the same name may appear under different
        /// parents or with different types.
        /// </summary>
        public static int FindExistingGroupId(int pid, ConfigGroupType type, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return DAOConfigGroup.FindGroupIdWhere($"`pid` = @pid AND `type` = @type AND `name` = @name",
                    new MySqlParameter("@pid", pid),
                    new MySqlParameter("@type", (int)type),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        /// <summary>
        /// EXISTS yields 0 or 1, which Convert.ToBoolean turns into false or true. Returns false
        /// when disconnected.
        /// </summary>
        public static bool Exists(int grpid)
        {
            return DBConnection.Instance.Connected &&
                    Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {DAOConfigGroup.TABLE_NAME} WHERE id = {grpid} LIMIT 1)"));
        }

        /// <summary>
        /// Loads one group. The LEFT JOIN matches client.id against the group's name column, so
        /// thin client rows take their label and agent type from the client table. hasChildren is
        /// computed in the same query by an EXISTS subquery over rows whose pid equals this id. A
        /// missing row or no connection returns a new ConfigGroup.
        /// </summary>
        public static ConfigGroup Get(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($@"
SELECT t1.*, t2.`name` AS `clientName`, t2.agent,
    (SELECT EXISTS (SELECT 1 FROM {DAOConfigGroup.TABLE_NAME} WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM {DAOConfigGroup.TABLE_NAME} AS t1
LEFT JOIN client as t2 ON t1.`name` = t2.`id`
WHERE t1.`id` = {grpid}"))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        var group = new ConfigGroup(dr.GetInt32("id"))
                        {
                            ParentId = dr.GetInt32("pid"),
                            Platform = (ClientPlatform)dr.GetInt16("platform"),
                            Type = (ConfigGroupType)dr.GetInt16("type"),
                            Label = dr.GetString("label"),
                            Name = dr.GetString("name"),
                            Domain = dr.GetString("domain"),
                            Description = dr.GetString("desc")
                        };

                        if (group.Description.Equals(DAOConfigGroup.CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                            group.Description = String.Empty;

                        // The LEFT JOIN gives NULL client columns when no client matches, and the
                        // stored label is then kept.
                        if (dr.HasColumnAndNotNull("clientName"))
                            group.Label = dr.GetString("clientName");

                        if (dr.HasColumnAndNotNull("agent"))
                            group.AgentType = (AgentType)dr.GetInt16("agent");

                        group.HasChildren = dr.GetBooleanOrDefault("hasChildren", false);

                        return group;
                    }
                }
            }

            return new ConfigGroup();
        }

        /// <summary>
        /// Returns the stored pid, which is 0 for root groups. Returns -1 for id 0, for a missing
        /// row or when disconnected.
        /// </summary>
        public static int GetParent(int grpid)
        {
            if (DBConnection.Instance.Connected && grpid != 0)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($"SELECT `pid` FROM {DAOConfigGroup.TABLE_NAME} WHERE `id` = {grpid}"))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        return dr.GetInt32(0);
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Counts every row whose pid is grpid, including rows of type 0, which GetIdList leaves
        /// out. Returns 0 when disconnected.
        /// </summary>
        public static int GetChildCount(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                object scalar = DBConnection.Instance.ExecuteScalar($"SELECT COUNT(*) FROM {DAOConfigGroup.TABLE_NAME} WHERE `pid` = {grpid}");

                if (!Convert.DBNull.Equals(scalar))
                {
                    return Convert.ToInt32(scalar);
                }
            }

            return 0;
        }

        public static bool HasChild(int grpid)
        {
            return (DAOConfigGroup.GetChildCount(grpid) > 0);
        }

        /// <summary>
        /// Deletes depth-first: each child returned by GetIdList is deleted recursively before this
        /// row, so descendants go before their ancestors. Because GetIdList only returns rows with
        /// type above 0, child rows of type 0 are not reached. Calling it with 0 walks every root
        /// group, since roots have pid 0.
        /// </summary>
        public static void Delete(int grpid)
        {
            if (DBConnection.Instance.Connected)
            {
                foreach (int id in DAOConfigGroup.GetIdList(grpid))
                {
                    Delete(id);
                }

                DBConnection.Instance.ExecuteCommand($"DELETE FROM {DAOConfigGroup.TABLE_NAME} WHERE `id` = {grpid}");
            }
        }

        /// <summary>
        /// The criteria text is appended unchanged after WHERE, and the ids come back sorted by
        /// name. Returns an empty list when disconnected.
        /// </summary>
        public static List<int> GetIdList(string criteria)
        {
            List<int> list = new List<int>();

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader("SELECT `id` FROM " + DAOConfigGroup.TABLE_NAME + " WHERE " + criteria + " ORDER BY `name`"))
                {
                    while (dr.HasRows && dr.Read())
                    {
                        list.Add(dr.GetInt32(0));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Direct children of pid, excluding type 0 rows and sorted by name.
        /// </summary>
        public static List<int> GetIdList(int pid)
        {
            return GetIdList("`type` > 0 AND `pid` = " + pid);
        }

        /// <summary>
        /// Returns the ids from idList that exist in the table, in idList order. Intersect also
        /// drops duplicates, so [5, 3, 5, 9] with 9 missing gives [5, 3]. A null or empty list, or
        /// no connection, returns an empty list.
        /// </summary>
        public static List<int> GetExistingIdList(List<int> idList)
        {
            if (idList != null && idList.Count > 0)
            {
                var allIds = idList.StringJoin(",");

                if (DBConnection.Instance.Connected && !allIds.IsEmpty())
                {
                    var list = new List<int>();

                    using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                        $"SELECT `id` FROM {DAOConfigGroup.TABLE_NAME} WHERE `id` IN ({allIds}) ORDER BY FIELD(`id`, {allIds})"))
                    {
                        while (dr.HasRows && dr.Read())
                        {
                            list.Add(dr.GetInt32(0));
                        }
                    }

                    return idList.Intersect(list).ToList();
                }
            }

            return new List<int>();
        }

        /// <summary>
        /// Every group whose type is above 0, sorted by name.
        /// </summary>
        public static List<int> GetIdList()
        {
            return GetIdList("`type` > 0");
        }

        /// <summary>
        /// Loads all requested groups in one query, using the same mapping as Get. ORDER BY FIELD
        /// returns them in idList order, ids with no row are skipped, and a repeated id still
        /// produces only one group because IN matches each row once.
        /// </summary>
        public static List<ConfigGroup> GetList(List<int> idList)
        {
            List<ConfigGroup> list = new List<ConfigGroup>();

            if (idList != null && idList.Count > 0)
            {
                string allIds = idList.StringJoin(",");

                if (DBConnection.Instance.Connected && !allIds.IsEmpty())
                {
                    using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($@"
SELECT t1.*, t2.`name` AS `clientName`, t2.agent,
    (SELECT EXISTS (SELECT 1 FROM {DAOConfigGroup.TABLE_NAME} WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM {DAOConfigGroup.TABLE_NAME} AS t1
LEFT JOIN client as t2 ON t1.`name` = t2.`id`
WHERE t1.`id` IN ({allIds})
ORDER BY FIELD(t1.`id`, {allIds})"))
                    {
                        while (dr.HasRows && dr.Read())
                        {
                            var group = new ConfigGroup(dr.GetInt32("id"))
                            {
                                ParentId = dr.GetInt32("pid"),
                                Platform = (ClientPlatform)dr.GetInt16("platform"),
                                Type = (ConfigGroupType)dr.GetInt16("type"),
                                Label = dr.GetString("label"),
                                Name = dr.GetString("name"),
                                Domain = dr.GetString("domain"),
                                Description = dr.GetString("desc")
                            };

                            if (group.Description.Equals(DAOConfigGroup.CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                                group.Description = String.Empty;

                            if (dr.HasColumnAndNotNull("clientName"))
                                group.Label = dr.GetString("clientName");

                            if (dr.HasColumnAndNotNull("agent"))
                                group.AgentType = (AgentType)dr.GetInt16("agent");

                            group.HasChildren = dr.GetBooleanOrDefault("hasChildren", false);

                            list.Add(group);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Issues one Get query for each child id, so the groups keep the name order from
        /// GetIdList.
        /// </summary>
        public static List<ConfigGroup> GetList(int pid)
        {
            List<ConfigGroup> list = new List<ConfigGroup>();

            foreach (int id in GetIdList(pid))
            {
                list.Add(DAOConfigGroup.Get(id));
            }

            return list;
        }

        /// <summary>
        /// Keeps children whose type value is below TC, plus TC rows that have children of their
        /// own; all other types are left out.
        /// </summary>
        public static List<ConfigGroup> GetSubGroupList(int pid)
        {
            List<ConfigGroup> list = new List<ConfigGroup>();

            foreach (int id in GetIdList(pid))
            {
                var group = DAOConfigGroup.Get(id);
                
                if (group.Type < ConfigGroupType.TC || (group.Type == ConfigGroupType.TC && group.HasChildren))
                {
                    list.Add(group);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the first row of the given type, or -1 if there is none. Init relies on the -1
        /// result to decide whether to create each root.
        /// </summary>
        public static int GetRootId(ConfigGroupType type)
        {
            return DAOConfigGroup.FindGroupIdWhere("`type` = " + ((int)type));
        }


        /// <summary>
        /// Roaming users are matched by name only, without a domain.
        /// </summary>
        public static int FindRoamingUser(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return FindGroupIdWhere($"`type` = @type AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.RUSR),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        /// <summary>
        /// The id argument is matched against the domain column of local user rows.
        /// </summary>
        public static int FindLocalUser(string id, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return FindGroupIdWhere($"`type` = @type AND `domain` = @domain AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.LUSR),
                    new MySqlParameter("@domain", id),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        public static int FindDomainUser(string domain, string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return FindGroupIdWhere($"`type` = @type AND `domain` = @domain AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.DUSR),
                    new MySqlParameter("@domain", domain),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        /// <summary>
        /// Thin client rows keep the client id in the name column, as set by the MigrateTable swap.
        /// </summary>
        public static int FindThinClient(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                return FindGroupIdWhere($"`type` = @type AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.TC),
                    new MySqlParameter("@name", id));
            }

            return -1;
        }

        public static int FindTemplateId(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                return FindGroupIdWhere($"`type` = @type AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.TMP),
                    new MySqlParameter("@name", name));
            }

            return -1;
        }

        /// <summary>
        /// Works like Get but without the client join. Domain and description are read with
        /// defaults, so NULL values become empty strings. A template description still matching the
        /// constant is cleared. Returns a new ConfigGroup when no match is found.
        /// </summary>
        public static ConfigGroup FindTemplate(string name)
        {
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader($@"
SELECT t1.*,
    (SELECT EXISTS (SELECT 1 FROM {DAOConfigGroup.TABLE_NAME} WHERE `pid` = t1.`id` LIMIT 1)) AS `hasChildren`
FROM {DAOConfigGroup.TABLE_NAME} AS t1
WHERE `type` = @type AND `name` = @name",
                    new MySqlParameter("@type", (int)ConfigGroupType.TMP),
                    new MySqlParameter("@name", name)))
                {
                    if (dr.HasRows && dr.Read())
                    {
                        var group = new ConfigGroup(dr.GetInt32("id"))
                        {
                            ParentId = dr.GetInt32("pid"),
                            Platform = (ClientPlatform)dr.GetInt16("platform"),
                            Type = (ConfigGroupType)dr.GetInt16("type"),
                            Label = dr.GetString("label"),
                            Name = dr.GetString("name"),
                            Domain = dr.GetStringOrDefault("domain", ""),
                            Description = dr.GetStringOrDefault("desc", "")
                        };

                        if (group.Description.Equals(DAOConfigGroup.CONFIG_TEMPLATE_DESC, StringComparison.OrdinalIgnoreCase))
                            group.Description = String.Empty;

                        group.HasChildren = dr.GetBooleanOrDefault("hasChildren", false);

                        return group;
                    }
                }
            }

            return new ConfigGroup();
        }


        /// <summary>
        /// Distinct domains of domain user rows, sorted alphabetically; returns an empty list when
        /// disconnected.
        /// </summary>
        public static List<string> GetDomainList()
        {
            List<string> list = new List<string>();

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader dr = DBConnection.Instance.ExecuteReader(
                    $"SELECT DISTINCT(`domain`) FROM {DAOConfigGroup.TABLE_NAME} WHERE `type` = {(int)ConfigGroupType.DUSR} ORDER BY `domain`"))
                {
                    while (dr.HasRows && dr.Read())
                    {
                        list.Add(dr.GetString(0));
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// True when at least one TC row has this client id in its name column; false when
        /// disconnected.
        /// </summary>
        public static bool ThinClientExist(string id)
        {
            return DBConnection.Instance.Connected &&
                    Convert.ToBoolean(DBConnection.Instance.ExecuteScalar($"SELECT EXISTS (SELECT 1 FROM {DAOConfigGroup.TABLE_NAME} WHERE `type` = {(int)ConfigGroupType.TC} AND `name` = @name LIMIT 1)",
                        new MySqlParameter("@name", id)));
        }
    }
}
