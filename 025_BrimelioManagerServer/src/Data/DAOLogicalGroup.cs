/*
 * Reads and writes a tree of groups in logical_group, where each row's pid holds its parent's
 * grpid and id 0 stands for a root that is built in code rather than read from the table. Get,
 * Insert and Update map rows to LogicalGroup objects. Delete and Duplicate walk the tree
 * recursively through GetIdList, and both also act on client membership through
 * DAOLogicalThinClientBase. Duplicate calls IsChild, which climbs parent links, so that a group is
 * never copied into its own subtree.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.Data
{
    [Obsolete("Use ThinClientGroup object instead")]
    public class DAOLogicalGroup
    {
        public const string TABLE_NAME = "logical_group";

        /// <summary>
        /// Id 0 never reaches the database. Otherwise the first matching row fills a LogicalGroup,
        /// with defaults for any empty columns. Returns null when disconnected or when no row
        /// matches.
        /// </summary>
        public static LogicalGroup Get(int groupId)
        {
            // Special case for root instance
            if (groupId == 0) {
                return LogicalGroup.RootInstance();
            }

            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader(String.Format("SELECT * FROM {0} WHERE `grpid` = {1}", TABLE_NAME, groupId)))
                {
                    if (rdr.HasRows && rdr.Read())
                    {
                        return new LogicalGroup(rdr.GetIntOrDefault("grpid", 0))
                        {
                            ParentId = rdr.GetIntOrDefault("pid", 0),
                            Type = rdr.GetStringOrDefault("type", ""),
                            UseIpFilter = rdr.GetBooleanOrDefault("useFilter", false),
                            StartIP = rdr.GetStringOrDefault("ip1", ""),
                            EndIP = rdr.GetStringOrDefault("ip2", ""),
                            Name = rdr.GetStringOrDefault("name", ""),
                            Description = rdr.GetStringOrDefault("desc", "")
                        };
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Duplicate uses the returned value as the grpid of the new row. Returns -1 without
        /// touching the table when disconnected.
        /// </summary>
        public static int Insert(int pid, string type, string name, string desc)
        {
            if (DBConnection.Instance.Connected)
            {
                return DBConnection.Instance.ExecuteInsert(
@"
INSERT IGNORE INTO logical_group (`pid`, `type`, `name`, `desc`) VALUES(@pid, @type, @name, @desc)
ON DUPLICATE KEY UPDATE `pid` = @pid, `type` = @type, `name` = @name, `desc` = @desc",
                    new MySqlParameter("@pid", pid), new MySqlParameter("@type", type), new MySqlParameter("@name", name), new MySqlParameter("@desc", desc));
            }
            return -1;
        }
        
        public static int Insert(LogicalGroup group)
        {
            return Insert(group.ParentId, group.Type, group.Name, group.Description);
        }

        public static void Update(LogicalGroup group)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(
@"
UPDATE logical_group SET `pid` = @pid, `type` = @type, `useFilter` = @useFilter, `ip1` = @ip1, `ip2` = @ip2,
    `name` = @name, `desc` = @desc WHERE `grpid` = @grpid",
                    new MySqlParameter("@pid", group.ParentId), new MySqlParameter("@type", group.Type), new MySqlParameter("@useFilter", group.UseIpFilter),
                    new MySqlParameter("@ip1", group.StartIP), new MySqlParameter("@ip2", group.EndIP), new MySqlParameter("@name", group.Name),
                    new MySqlParameter("@desc", group.Description), new MySqlParameter("@grpid", group.Id));
            }
        }

        /// <summary>
        /// Children still point to this group through their pid, so its whole subtree moves with
        /// it.
        /// </summary>
        public static void ChangeParent(int groupId, int newParentId)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand(String.Format("UPDATE {0} SET `pid` = {1} WHERE `grpid` = {2}", TABLE_NAME, newParentId, groupId));
            }
        }

        /// <summary>
        /// Deletes depth-first: with 9 under 7 under 5, Delete(5) first removes 9 and clears its
        /// clients, then does the same for 7 and finally for 5.
        /// </summary>
        public static void Delete(int groupId)
        {
            if (DBConnection.Instance.Connected)
            {
                foreach (var child in DAOLogicalGroup.GetIdList(groupId))
                {
                    DAOLogicalGroup.Delete(child);
                }
                DBConnection.Instance.ExecuteCommand(String.Format("DELETE FROM {0} WHERE `grpid` = {1}", TABLE_NAME, groupId));

                DAOLogicalThinClientBase.ClearGroup(groupId);
            }
        }

        public static int Duplicate(int groupId, int dstParentId)
        {
            return Duplicate(groupId, dstParentId, true);
        }
        /// <summary>
        /// Only the top-level call (root true) adds the "Copy of " prefix; the recursive calls copy
        /// their names unchanged. Returns -1 when disconnected or when the target is the group
        /// itself or lies inside its subtree.
        /// </summary>
        public static int Duplicate(int groupId, int dstParentId, bool root)
        {
            // Example: if 4 has pid 2, then Duplicate(2, 4) is refused because IsChild(4, 2) is
            // true; otherwise the recursion would keep copying new children of 2.
            if (DBConnection.Instance.Connected && dstParentId != groupId && !IsChild(dstParentId, groupId))
            {
                var oldGroup = Get(groupId);
                oldGroup.ParentId = dstParentId;
                if (root) {
                    oldGroup.Name = "Copy of " + oldGroup.Name;
                }
                
                // The filter fields are not among Insert's columns, so Update writes them to the copy.
                int groupIdCopy = Insert(oldGroup);
                oldGroup.Id = groupIdCopy;
                Update(oldGroup);

                // Copy registered thin and thick clients
                foreach (var client in DAOLogicalThinClientBase.GetLogicalClientList(groupId))
                {
                    client.GroupId = groupIdCopy;
                    DAOLogicalThinClientBase.Insert(client);
                }

                // Performing a Depth-first-search of groups and duplicating it
                foreach (int childGroupId in DAOLogicalGroup.GetIdList(groupId)) {
                    // Each child is copied under the new copy rather than the original parent, so
                    // the copied subtree keeps its shape.
                    Duplicate(childGroupId, groupIdCopy, false);
                }
                return groupIdCopy;
            }
            return -1;
        }

        /// <summary>
        /// Climbs from groupId1 through ParentId and stops at a missing group or at one whose
        /// parent is 0. Example: 9 has pid 7, 7 has pid 5, 5 has pid 0, so IsChild(9, 5) matches on
        /// the second step. A groupId2 of 0 never matches.
        /// </summary>
        public static bool IsChild(int groupId1, int groupId2)
        {
            for (LogicalGroup group = Get(groupId1); null != group && group.ParentId != 0; group = Get(group.ParentId))
            {
                if (group.ParentId == groupId2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// criteria is placed as raw SQL directly after WHERE, so it must be a complete condition.
        /// Ids come back sorted by name.
        /// </summary>
        public static List<int> GetIdList(string criteria)
        {
            List<int> idlist = new List<int>();
            if (DBConnection.Instance.Connected)
            {
                using (MySqlDataReader rdr = DBConnection.Instance.ExecuteReader("SELECT `grpid` FROM logical_group WHERE " + criteria + " ORDER BY `name`"))
                {
                    while (rdr.HasRows && rdr.Read())
                    {
                        idlist.Add(rdr.GetInt32("grpid"));
                    }
                }
            }
            return idlist;
        }

        /// <summary>
        /// Returns only the direct children, not deeper descendants; a parentId of 0 lists the
        /// top-level groups.
        /// </summary>
        public static List<int> GetIdList(int parentId)
        {
            return DAOLogicalGroup.GetIdList("pid = " + parentId.ToString());
        }
    }
}
