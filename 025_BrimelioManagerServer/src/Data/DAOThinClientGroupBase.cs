/*
 * Static MySQL helpers for a tree of thin-client groups stored in one table, where each row points
 * to its parent through `pid` and id 0 is the root. Almost every method first checks
 * DBConnection.Instance.Connected and otherwise returns a fallback such as an empty list, -1, an
 * empty string or null. Upward walks use GroupHierarchySubQuery, which follows `pid` with session
 * variables. Downward walks use the stored function tcgroup_descendant_subquery, and the
 * descendant queries create it first if it is missing. Each group also keeps a semicolon-joined
 * list of configured client ids, which the Add/Remove/Delete methods update by reading it,
 * changing it in memory and writing it back.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.Data
{
  public class DAOThinClientGroupBase
  {
    public const string TABLE_NAME = "thinclient_group";
    public const string GROUP_FILTER_TABLE_NAME = "group_filters";
    public const string DESCENDANT_SUBQUERY_FUNCTION_NAME = "tcgroup_descendant_subquery";

    /// <summary>
    /// Id of the top group: FindGroupId returns it for the name "Thin Clients", GetNameList labels
    /// it specially, and FindRootGroupId falls back to it.
    /// </summary>
    protected const int DEFAULT_ROOT_GROUP_ID = 0;
    protected const int DEFAULT_ROOT_GROUP_PID = -1;
    protected const string DUMMY_NAME = "dummy";
    protected const string TCGROUP_UUID_TRIGGER_NAME = "init_tcgroup_uuid";

    /// <summary>
    /// CREATE TABLE IF NOT EXISTS makes repeated calls harmless, and failures are logged instead of
    /// thrown. With the defaults, a new row sits under the root (pid 0) with type 1, all filter
    /// flags off and the filter texts NULL.
    /// </summary>
    public static void CreateDatabaseTable()
    {
      try
      {
        DBConnection.Instance.ExecSQL(
      @"
CREATE TABLE IF NOT EXISTS `thinclient_group` (
	`id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
	`pid` INT NOT NULL DEFAULT 0,
	`type` TINYINT NOT NULL DEFAULT 1,
	`name` VARCHAR(64) NOT NULL,
	`desc` VARCHAR(128) NOT NULL DEFAULT '',
	`usePlatformFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`platform` TINYINT NOT NULL DEFAULT 0,
	`agentType` TINYINT NOT NULL DEFAULT 0,
	`useModelFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useVersionFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useMacFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useNameFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useIpFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`useRegCodeFilter` TINYINT(1) NOT NULL DEFAULT 0,
	`autoNameClients` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwUpdate` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwVersion` VARCHAR(128) NOT NULL DEFAULT '',
	`autoFwDoFactory` TINYINT(1) NOT NULL DEFAULT 0,
	`autoFwUsePeer` TINYINT(1) NOT NULL DEFAULT 0,
	`configGroupIds` TEXT NULL DEFAULT NULL,
    `xmlConfigObjectIds` TEXT NULL DEFAULT NULL,
	`modelFilter` TEXT NULL DEFAULT NULL,
	`versionFilter` TEXT NULL DEFAULT NULL,
	`macFilter` TEXT NULL DEFAULT NULL,
	`nameFilter` TEXT NULL DEFAULT NULL,
	`ipAddressFilter` TEXT NULL DEFAULT NULL,
	`regCodeFilter` TEXT NULL DEFAULT NULL,
	`dfwOptions` TEXT NULL DEFAULT NULL,
	`configuredIds` TEXT NULL DEFAULT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
");
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true);
      }
    }

    [Obsolete("The filters have been migrated to the main thinclient_group table, and the group_filters table will no longer be used.")]
    public static void CreateGroupFilterDatabaseTable()
    {
      try
      {
        DBConnection.Instance.ExecSQL(
      @"
CREATE TABLE IF NOT EXISTS `group_filters` (
    `groupId` INT NOT NULL PRIMARY KEY,
    `useRegCodeFilter` TINYINT(1) NOT NULL,
    `regCodeFilter` TEXT NOT NULL,
    `ipAddressFilter` TEXT NOT NULL
) ENGINE = MyISAM DEFAULT CHARSET = latin1;
");
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true);
      }
    }

    public static void CreateDescendantSubQueryFunction()
    {
      try
      {
        if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME, "BrimelioMgr"))
        {
          // Function
          DBConnection.Instance.ExecuteCommand(@"
DROP FUNCTION IF EXISTS tcgroup_descendant_subquery;

CREATE FUNCTION tcgroup_descendant_subquery(value INT) RETURNS INT
NOT DETERMINISTIC
READS SQL DATA
BEGIN
    DECLARE _id INT;
    DECLARE _pid INT;
    DECLARE _next INT;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET @id = NULL;

	SET _pid = @id;
	SET _id = -1;

	IF @id IS NULL THEN
		RETURN NULL;
	END IF;

	LOOP
		SELECT MIN(`id`)
		INTO @id
		FROM thinclient_group
		WHERE `pid` = _pid
		AND `id` > _id;

        IF @id IS NOT NULL OR _pid = @start_with THEN
            SET @lvl = @lvl + 1;
            RETURN @id;
        END IF;

        SET @lvl := @lvl - 1;

        SELECT `id`, `pid`
		INTO _id, _pid
		FROM thinclient_group
		WHERE `id` = _pid;
	END LOOP;
END
");
        }
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true);
      }
    }

    /// <summary>
    /// Writes an empty string, not NULL, so later reads through GetStringOrDefault give an empty
    /// list. Does nothing when disconnected.
    /// </summary>
    public static void ClearConfiguredClients(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        DBConnection.Instance.ExecuteCommand(
          String.Format(@"UPDATE {0} SET `configuredIds` = '' WHERE `id` = {1}",
            TABLE_NAME, groupId));
      }
    }

    /// <summary>
    /// Returns -1 both when disconnected and when no row has that id. IsChild depends on that value
    /// being ≤ 0 to end its walk.
    /// </summary>
    public static int GetParentId(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          String.Format(@"SELECT `pid` FROM {0} WHERE `id` = {1}",
            TABLE_NAME, groupId)))
        {
          if (dataReader != null && dataReader.Read())
          {
            return dataReader.GetInt32("pid");
          }
        }
      }
      return -1;
    }

    public static void ChangeParent(int groupId, int newParentId)
    {
      if (DBConnection.Instance.Connected)
      {
        DBConnection.Instance.ExecuteCommand(
          String.Format(@"UPDATE {0} SET `pid` = {1} WHERE `id` = {2}",
            TABLE_NAME, newParentId, groupId));
      }
    }

    public static string GetGroupName(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          String.Format(@"SELECT `name` FROM {0} WHERE `id` = {1}",
            TABLE_NAME, groupId)))
        {
          if (dataReader != null && dataReader.Read())
          {
            return dataReader.GetStringOrDefault("name", "");
          }
        }
      }
      return String.Empty;
    }

    /// <summary>
    /// Concatenates names along the ancestor chain, topmost first, because the subquery includes
    /// the root and sorts by level in descending order. In the SQL text, '\\' is MySQL's escape for
    /// one backslash. If 7 is under 3, which is under 0, and those rows are named Row A, Lab and
    /// Thin Clients, the result is "Thin Clients\Lab\Row A". Ids ≤ 0 return an empty string, so the
    /// root gets no path here.
    /// </summary>
    public static string GetGroupNamePath(int groupId)
    {
      if (DBConnection.Instance.Connected && groupId > 0)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT GROUP_CONCAT(`name` SEPARATOR '\\') AS namePath
FROM (" + GroupHierarchySubQuery(groupId, true, true) + @") AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
        {
          if (dataReader != null && dataReader.Read())
          {
            return dataReader.GetStringOrDefault("namePath", "");
          }
        }
      }
      return String.Empty;
    }

    /// <summary>
    /// Builds one display string per group, in name order. The root is labelled "Thin Clients"
    /// because GetGroupNamePath returns an empty string for id 0. Every other group costs one
    /// additional query.
    /// </summary>
    public static List<string> GetNameList()
    {
      List<string> retList = new List<string>();
      if (DBConnection.Instance.Connected)
      {
        List<int> tcGroupIdList = GetIdList();
        foreach (int groupId in tcGroupIdList)
        {
          if (groupId == DEFAULT_ROOT_GROUP_ID)
          {
            retList.Add("Thin Clients");
            continue;
          }
          retList.Add(GetGroupNamePath(groupId)); 
        }
      }
      return retList;
    }

    /// <summary>
    /// Null means either disconnected or no such row. The stored TINYINT is cast straight to the
    /// enum without any range check.
    /// </summary>
    public static ThinClientGroupType? GetGroupType(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          String.Format(@"SELECT `type` FROM {0} WHERE `id` = {1}",
            TABLE_NAME, groupId)))
        {
          if (dataReader != null && dataReader.Read())
          {
            return (ThinClientGroupType)dataReader.GetInt32("type");
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns true when groupId2 appears anywhere in groupId1's ancestor chain, not only as its
    /// direct parent. The comparison runs before the loop condition, so root 0 can match. Example:
    /// with 7 → 3 → 0, IsChild(7, 0) reads 3, then 0, and returns true. The walk ends when it
    /// reaches a pid ≤ 0 or a missing row (-1). A group does not count as its own child.
    /// </summary>
    public static bool IsChild(int groupId1, int groupId2)
    {
      int parentId = groupId1;
      while (parentId > 0)
      {
        parentId = GetParentId(parentId);
        if (parentId == groupId2)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null when disconnected, when the id has no row or when the query throws. A row with
    /// an empty or NULL column still yields a list, built from "".
    /// </summary>
    public static List<string> GetConfiguredClientList(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        try
        {
          using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
            String.Format(@"SELECT `configuredIds` FROM {0} WHERE `id` = {1} ORDER BY `id`",
              TABLE_NAME, groupId)))
          {
            if (dataReader != null && dataReader.Read())
            {
              return dataReader.GetStringOrDefault("configuredIds", "").CsvStringToStringList();
            }
          }
        }
        catch (Exception ex) { ServerLog.LogException(ex, true); }
      }
      return null;
    }

    /// <summary>
    /// Returns direct children only, sorted by name. The default parent is the root.
    /// </summary>
    public static List<int> GetSubGroupIdList(int pid = DEFAULT_ROOT_GROUP_ID)
    {
      List<int> retList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          String.Format(@"SELECT `id` FROM {0} WHERE `pid` = {1} ORDER BY `name`",
            TABLE_NAME, pid)))
        {
          while (dataReader != null && dataReader.Read())
          {
            retList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return retList;
    }

    public static List<int> GetIdList()
    {
      List<int> tcGroupIdList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          "SELECT `id` FROM thinclient_group ORDER BY `name`"))
        {
          while (dataReader != null && dataReader.Read())
          {
            tcGroupIdList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return tcGroupIdList;
    }

    /// <summary>
    /// Inserts the criteria text into the WHERE clause as given. String.Format is applied only when
    /// args are present, so criteria that contain braces but come without args are left untouched.
    /// </summary>
    public static List<int> GetIdList(string criteriaOrFormat, params object[] args)
    {
      List<int> tcGroupIdList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        string criteria = (args != null && args.Length > 0) ? String.Format(criteriaOrFormat, args) : criteriaOrFormat;
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          "SELECT `id` FROM thinclient_group WHERE " + criteria + " ORDER BY `name`"))
        {
          while (dataReader != null && dataReader.Read())
          {
            tcGroupIdList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return tcGroupIdList;
    }

    public static List<int> GetAllDescendantsIdList(int pid = 0, bool includeOriginal = false)
    {
      List<int> retList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME, "BrimelioMgr")) { CreateDescendantSubQueryFunction(); }

        if (includeOriginal) { retList.Add(pid); }

        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `level`, grp.`pid`, pgrp.`name` AS `pname`, grp.`id`, grp.`name`
FROM thinclient_group AS grp
JOIN (
	SELECT tcgroup_descendant_subquery(id) AS id, @lvl AS `level`
	FROM (
		SELECT  @start_with := @pid,
				@id := @start_with,
				@lvl := 0
    ) AS vars, thinclient_group
	WHERE   @id IS NOT NULL
) AS dsc ON grp.`id` = dsc.`id`
LEFT JOIN thinclient_group AS pgrp ON grp.`pid` = pgrp.`id`
ORDER BY `level`, `pname`, `name`",
          new MySqlParameter("@pid", pid)))
        {
          if (dataReader != null && dataReader.HasRows)
          {
            while (dataReader.Read())
            {
              retList.Add(dataReader.GetInt32("id"));
            }
          }
        }
      }
      return retList;
    }

    /// <summary>
    /// Returns direct children that have at least one filter switched on with a non-empty value.
    /// The platform filter counts when platform &gt; 0.
    /// </summary>
    public static List<int> GetAutoPopSubGroupIdList(int pid = 0)
    {
      List<int> retList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `id`, `name`
FROM thinclient_group
WHERE `pid` = @pid
AND ((`usePlatformFilter` = 1 AND `platform` > 0)
OR (`useModelFilter` = 1 AND `modelFilter` IS NOT NULL AND `modelFilter` != '')
OR (`useVersionFilter` = 1 AND `versionFilter` IS NOT NULL AND `versionFilter` != '')
OR (`useMacFilter` = 1 AND `macFilter` IS NOT NULL AND `macFilter` != '')
OR (`useNameFilter` = 1 AND `nameFilter` IS NOT NULL AND `nameFilter` != '')
OR (`useIpFilter` = 1 AND `ipAddressFilter` IS NOT NULL AND `ipAddressFilter` != '')
OR (`useRegCodeFilter` = 1 AND `regCodeFilter` IS NOT NULL AND `regCodeFilter` != ''))
ORDER BY `name`",
          new MySqlParameter("@pid", pid)))
        {
          while (dataReader != null && dataReader.HasRows && dataReader.Read())
          {
            retList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return retList;
    }

    /// <summary>
    /// Applies the same descendant walk as GetAllDescendantsIdList with the filter test of
    /// GetAutoPopSubGroupIdList. When includeOriginal is set, pid is added even if that group has
    /// no filters.
    /// </summary>
    public static List<int> GetAutoPopDescendantsIdList(int pid = 0, bool includeOriginal = false)
    {
      List<int> retList = new List<int>();
      if (DBConnection.Instance.Connected)
      {
        if (includeOriginal) { retList.Add(pid); }

        if (!DBConnection.Instance.FunctionExists(DESCENDANT_SUBQUERY_FUNCTION_NAME, "BrimelioMgr")) { CreateDescendantSubQueryFunction(); }

        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `level`, grp.`pid`, pgrp.`name` AS `pname`, grp.`id`, grp.`name`
FROM thinclient_group AS grp
JOIN (
	SELECT tcgroup_descendant_subquery(id) AS id, @lvl AS `level`
	FROM (
		SELECT  @start_with := @pid,
				@id := @start_with,
				@lvl := 0
    ) AS vars, thinclient_group
	WHERE @id IS NOT NULL
) AS dsc ON grp.`id` = dsc.`id`
LEFT JOIN thinclient_group AS pgrp ON grp.`pid` = pgrp.`id`
WHERE (grp.`usePlatformFilter` = 1 AND grp.`platform` > 0)
OR (grp.`useModelFilter` = 1 AND grp.`modelFilter` IS NOT NULL AND grp.`modelFilter` != '')
OR (grp.`useVersionFilter` = 1 AND grp.`versionFilter` IS NOT NULL AND grp.`versionFilter` != '')
OR (grp.`useMacFilter` = 1 AND grp.`macFilter` IS NOT NULL AND grp.`macFilter` != '')
OR (grp.`useNameFilter` = 1 AND grp.`nameFilter` IS NOT NULL AND grp.`nameFilter` != '')
OR (grp.`useIpFilter` = 1 AND grp.`ipAddressFilter` IS NOT NULL AND grp.`ipAddressFilter` != '')
OR (grp.`useRegCodeFilter` = 1 AND grp.`regCodeFilter` IS NOT NULL AND grp.`regCodeFilter` != '')
ORDER BY `level`, `pname`, grp.`name`",
          new MySqlParameter("@pid", pid)))
        {
          if (dataReader != null && dataReader.HasRows)
          {
            while (dataReader.Read())
            {
              retList.Add(dataReader.GetInt32("id"));
            }
          }
        }
      }
      return retList;
    }

    public static string GroupHierarchySubQuery(int groupId, bool includeRoot = false, bool descending = true)
    {
      return String.Format(
        @"
    SELECT
        @r AS _id,
        (SELECT @r := `pid` FROM {0} WHERE `id` = _id) AS _pid,
        @l := @l + 1 AS _lvl
    FROM
        (SELECT @r := {1}, @l := 0) AS vars,
        {2}
    WHERE @r {3} 0
    GROUP BY _pid
    ORDER BY _lvl {4}",
        TABLE_NAME, groupId, TABLE_NAME, (includeRoot ? ">=" : "<>"),
        (descending ? "DESC" : "ASC"));
    }

    /// <summary>
    /// The join drops any ids that have no row. A groupId ≤ 0 returns an empty list without running
    /// a query.
    /// </summary>
    public static List<int> GetHierarchicalIdList(int groupId, bool includeRoot = false, bool descending = true)
    {
      List<int> groupIdList = new List<int>();
      if (DBConnection.Instance.Connected && groupId > 0)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `id`
FROM (" + GroupHierarchySubQuery(groupId, includeRoot, descending) + @") AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
        {
          while (dataReader != null && dataReader.HasRows && dataReader.Read())
          {
            groupIdList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return groupIdList;
    }

    /// <summary>
    /// Keeps only the group and its ancestors whose type is AUTO_CONFIG. The root is always
    /// excluded because includeRoot is passed as false.
    /// </summary>
    public static List<int> GetHierarchicalAutoConfigIdList(int groupId, bool descending = true)
    {
      List<int> groupIdList = new List<int>();
      if (DBConnection.Instance.Connected && groupId > 0)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `id`
FROM (" + GroupHierarchySubQuery(groupId, false, descending) + @") AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`
WHERE grp.`type` = @type",
          new MySqlParameter("@type", (int)ThinClientGroupType.AUTO_CONFIG)))
        {
          while (dataReader != null && dataReader.HasRows && dataReader.Read())
          {
            groupIdList.Add(dataReader.GetInt32("id"));
          }
        }
      }
      return groupIdList;
    }

    /// <summary>
    /// Replaces the whole stored list with the given ids joined by semicolons. That is the same
    /// format the Add/Remove methods write.
    /// </summary>
    public static void UpdateConfiguredClientList(int groupId, List<string> tcidList)
    {
      if (DBConnection.Instance.Connected)
      {
        DBConnection.Instance.ExecuteCommand(
          String.Format(@"UPDATE {0} SET `configuredIds` = @configuredIds WHERE `id` = {1}", 
            TABLE_NAME, groupId),
          new MySqlParameter("@configuredIds", tcidList.StringJoin(";")));
      }
    }

    /// <summary>
    /// Adds tcid only if it is not already present, so repeated calls never create duplicates. When
    /// the stored list is null (no row, or an error) or empty, tcid alone is written as the new
    /// value.
    /// </summary>
    public static void AddConfiguredClient(int groupId, string tcid)
    {
      if (DBConnection.Instance.Connected)
      {
        // Get current configured list
        List<string> configuredList = GetConfiguredClientList(groupId);
        if (configuredList != null && configuredList.Count > 0)
        {
          if (!configuredList.Contains(tcid))
          {
            configuredList.Add(tcid);
            DBConnection.Instance.ExecuteCommand(
              String.Format(@"UPDATE {0} SET `configuredIds` = @configuredIds WHERE `id` = {1}", 
                TABLE_NAME, groupId),
              new MySqlParameter("@configuredIds", configuredList.StringJoin(";")));
          }
        }
        else
        {
          DBConnection.Instance.ExecuteCommand(
            String.Format(@"UPDATE {0} SET `configuredIds` = @configuredIds WHERE `id` = {1}", TABLE_NAME, groupId),
            new MySqlParameter("@configuredIds", tcid));
        }
      }
    }

    /// <summary>
    /// Writes only when tcid is present. List.Remove deletes only the first occurrence.
    /// </summary>
    public static void RemoveConfiguredClient(int groupId, string tcid)
    {
      if (DBConnection.Instance.Connected)
      {
        // Get current configured list
        List<string> configuredList = GetConfiguredClientList(groupId);
        if (configuredList != null && configuredList.Contains(tcid))
        {
          configuredList.Remove(tcid);
          DBConnection.Instance.ExecuteCommand(
            String.Format(@"UPDATE {0} SET `configuredIds` = @configuredIds WHERE `id` = {1}",
              TABLE_NAME, groupId),
            new MySqlParameter("@configuredIds", configuredList.StringJoin(";")));
        }
      }
    }

    /// <summary>
    /// LIKE '%tcid%' is only a broad first filter: "AB1" also matches a row containing "XAB12". The
    /// exact List.Remove then skips such rows, so only groups with a real entry get rewritten. All
    /// matches are collected before any update runs, so the reader is closed before ExecuteCommand
    /// is called again.
    /// </summary>
    public static void DeleteConfiguredClient(string tcid)
    {
      if (DBConnection.Instance.Connected)
      {
        Dictionary<int, List<string>> configuredListDict = new Dictionary<int, List<string>>();
        try
        {
          using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
            "SELECT `id`, `configuredIds` FROM thinclient_group WHERE `configuredIds` LIKE @tcid ORDER BY `id`",
            new MySqlParameter("@tcid", "%" + tcid + "%")))
          {
            while (dataReader != null && dataReader.HasRows && dataReader.Read())
            {
              configuredListDict[dataReader.GetInt32("id")] =
                dataReader.GetStringOrDefault("configuredIds", "").CsvStringToStringList();
            }
          }
          foreach (int groupId in configuredListDict.Keys)
          {
            List<string> configuredList = configuredListDict[groupId];
            if (configuredList.Remove(tcid))
            {
              DBConnection.Instance.ExecuteCommand(
                String.Format(@"UPDATE {0} SET `configuredIds` = @configuredIds WHERE `id` = {1}", 
                  TABLE_NAME, groupId),
                new MySqlParameter("@configuredIds", configuredList.StringJoin(";")));
            }
          }
        }
        catch (Exception ex) { ServerLog.LogException(ex, true); }
      }
    }

    /// <summary>
    /// The &amp;&amp; short-circuit returns false without querying when disconnected.
    /// </summary>
    public static bool Exists(int groupId)
    {
      return DBConnection.Instance.Connected &&
        Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
          String.Format(@"SELECT EXISTS (SELECT 1 FROM {0} WHERE `id` = {1} LIMIT 1)", TABLE_NAME, groupId)));
    }

    /// <summary>
    /// Checks only the use* flags. A group with useMacFilter = 1 but an empty macFilter counts
    /// here, but is excluded by the GetAutoPop* queries, which also require a non-empty value.
    /// </summary>
    public static bool IsAutoPopulated(int groupId)
    {
      if (DBConnection.Instance.Connected)
      {
        object result = DBConnection.Instance.ExecuteScalar(String.Format(
          @"
SELECT EXISTS (
    SELECT 1 FROM {0}
    WHERE `id` = {1}
    AND (`usePlatformFilter` = 1
        OR `useModelFilter` = 1
        OR `useVersionFilter` = 1
        OR `useMacFilter` = 1
        OR `useNameFilter` = 1
        OR `useIpFilter` = 1
        OR `useRegCodeFilter` = 1)
    LIMIT 1)", TABLE_NAME, groupId));
        if (result != null)
        {
          return Convert.ToBoolean(result);
        }
      }
      return false;
    }

    [Obsolete("The filters have been migrated to the main thinclient_group table, and the group_filters table will no longer be used.")]
    public static bool FilterExists(int groupId)
    {
      return DBConnection.Instance.Connected &&
        Convert.ToBoolean(DBConnection.Instance.ExecuteScalar(
          String.Format(@"SELECT EXISTS (SELECT 1 FROM {0} WHERE groupId = {1} LIMIT 1)",
            GROUP_FILTER_TABLE_NAME, groupId)));
    }

    /// <summary>
    /// INSERT IGNORE turns key conflicts into a skipped row instead of an exception. A null or
    /// empty name or desc is stored as an empty string. Returns -1 when disconnected.
    /// </summary>
    public static int Insert(int pid, ThinClientGroupType type, string name, string desc)
    {
      if (DBConnection.Instance.Connected)
      {
        return DBConnection.Instance.ExecuteInsert(
          "INSERT IGNORE INTO thinclient_group (`pid`, `type`, `name`, `desc`) VALUES(@pid, @type, @name, @desc)",
          new MySqlParameter("@pid", pid),
          new MySqlParameter("@type", (int)type),
          new MySqlParameter("@name", (!name.IsEmpty() ? name : String.Empty)),
          new MySqlParameter("@desc", (!desc.IsEmpty() ? desc : String.Empty)));
      }
      return -1;
    }

    /// <summary>
    /// Resolves a name or a path split on '\' or '/'. For a path, it nests one subquery per step,
    /// each child looked up by name under the id of the previous step. For "Thin Clients\Lab\Row
    /// A", the first step selects the row named 'Thin Clients', and each later step requires `pid`
    /// = (previous query). A leading separator also starts at that root row, and a trailing
    /// separator adds an empty last step. Returns -1 when not found.
    /// </summary>
    public static int FindGroupId(string groupName, int pid = -1)
    {
      int groupId = -1;
      // NOTE: Does not support two groups having the same pid and the same name
      if (!groupName.IsEmpty() && DBConnection.Instance.Connected)
      {
        var steps = groupName.Split(new [] { '\\', '/' });
        if (steps != null && steps.Length > 1)
        {
          string cmdString = String.Empty;
          List<MySqlParameter> parameters = new List<MySqlParameter>();
          if (String.IsNullOrWhiteSpace(steps[0]) ||
            steps[0].Equals("Thin Clients", StringComparison.OrdinalIgnoreCase))
          {
            cmdString = "SELECT `id` FROM thinclient_group WHERE `name` = 'Thin Clients'";
          }
          else
          {
            // A pid filter applies only to the first step, and only when pid > 0.
            cmdString = "SELECT `id` FROM thinclient_group WHERE `name` = @name0" +
              (pid > 0 ? String.Format(" AND `pid` = {0}", pid) : "");
            parameters.Add(new MySqlParameter("@name0", steps[0]));
          }
          for (int idx = 1; idx < steps.Length; idx++)
          {
            cmdString = "SELECT `id` FROM thinclient_group WHERE `name` = @name" +
              idx + " AND `pid` = (" + cmdString + ")";
            parameters.Add(new MySqlParameter("@name" + idx, steps[idx]));
          }
          using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(cmdString, parameters.ToArray()))
          {
            if (dataReader != null && dataReader.Read())
            {
              groupId = dataReader.GetInt32("id");
            }
          }
        }
        else
        {
          // Return immediately if the main root group is being requested
          if (groupName.Equals("Thin Clients", StringComparison.OrdinalIgnoreCase))
          {
            // The single-name root lookup returns the constant without querying. The path form, by
            // contrast, looks up a row named 'Thin Clients'.
            return DEFAULT_ROOT_GROUP_ID;
          }
          // The default pid of -1 searches every parent, and the first matching row wins. A pid ≥
          // 0, including the root, restricts the search to that parent's children.
          string cmdString = pid >= 0 ?
            String.Format(@"SELECT `id` FROM {0} WHERE `pid` = {1} AND `name` = @name",
              TABLE_NAME, pid) :
            "SELECT `id` FROM thinclient_group WHERE `name` = @name";
          using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(cmdString,
            new MySqlParameter("@name", groupName)))
          {
            if (dataReader != null && dataReader.Read())
            {
              groupId = dataReader.GetInt32("id");
            }
          }
        }
      }
      return groupId;
    }

    /// <summary>
    /// Because the hierarchy excludes the root and is sorted by level in descending order, the
    /// first row is the topmost group below the root in the chain. If 7 → 3 → 0, the result is 3,
    /// and a group directly under the root returns itself. The method returns 0 when disconnected,
    /// when the id is ≤ 0 or when there are no rows, and returns -1 if the id column is NULL.
    /// </summary>
    public static int FindRootGroupId(int descendantGroupId)
    {
      if (DBConnection.Instance.Connected && descendantGroupId > 0)
      {
        using (MySqlDataReader dataReader = DBConnection.Instance.ExecuteReader(
          @"
SELECT `_lvl`, `pid`, `id`
FROM (" + GroupHierarchySubQuery(descendantGroupId) + @") AS hi
JOIN thinclient_group AS grp ON hi._id = grp.`id`"))
        {
          if (dataReader != null && dataReader.HasRows && dataReader.Read())
          {
            return dataReader.GetIntOrDefault("id", -1);
          }
        }
      }
      return DEFAULT_ROOT_GROUP_ID;
    }
  }
}
