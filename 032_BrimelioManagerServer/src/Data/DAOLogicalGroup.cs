/*
 * Reads and writes the logical_group tree. Each row holds an id, a parent id `pid`, and the
 * group's filter, IP and naming fields; id 0 stands for a root that is never stored. Get loads one
 * group, and Insert and Update write one. Delete and Duplicate walk the tree recursively through
 * GetIdList, which lists the direct children of a parent, and call DAOLogicalThinClient for each
 * group they touch. IsChild walks parent links upward and keeps Duplicate from copying a group
 * into its own subtree.
 */
using System;
using System.Collections.Generic;
using Brimelio.Manager.Common;
using MySqlConnector;

namespace Brimelio.Manager.Server.Data
{
	/// <summary>
	/// DAOLogicalGroup has been merged into ThinClientGroup
	/// </summary>
	[Obsolete("Use ThinClientGroup object instead")]
	public class DAOLogicalGroup
	{
		public const string TABLE_NAME = "logical_group";

		/// <summary>
		/// Id 0 is answered with LogicalGroup.RootInstance without touching the database. Otherwise
		/// null is returned when disconnected or when no row has that id.
		/// </summary>
		public static LogicalGroup Get(int groupId)
		{
			if (groupId == 0)
				return LogicalGroup.RootInstance();

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT * FROM {TABLE_NAME} WHERE `grpid` = {groupId}"))
				{
					if (reader?.HasRows == true && reader.Read())
					{
						return new LogicalGroup(reader.GetIntOrDefault("grpid"))
						{
							ParentId = reader.GetIntOrDefault("pid"),
							Type = reader.GetStringOrDefault("type"),
							UseIpFilter = reader.GetBooleanOrDefault("useFilter"),
							StartIP = reader.GetStringOrDefault("ip1"),
							EndIP = reader.GetStringOrDefault("ip2"),
							Name = reader.GetStringOrDefault("name"),
							Description = reader.GetStringOrDefault("desc")
						};
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns whatever ExecuteInsert gives back, which Duplicate uses as the new group's id,
		/// or -1 when disconnected. Only pid, type, name and desc are written.
		/// </summary>
		public static int Insert(int pid, string type, string name, string desc)
		{
			if (DBConnection.Instance.Connected)
			{
				return DBConnection.Instance.ExecuteInsert(
					@"
INSERT IGNORE INTO logical_group (`pid`, `type`, `name`, `desc`) VALUES(@pid, @type, @name, @desc)
ON DUPLICATE KEY UPDATE `pid` = @pid, `type` = @type, `name` = @name, `desc` = @desc",
					new MySqlParameter("@pid", pid),
					new MySqlParameter("@type", type),
					new MySqlParameter("@name", name),
					new MySqlParameter("@desc", desc)
				);
			}
			return -1;
		}

		/// <summary>
		/// Only four fields are passed, so useFilter, ip1 and ip2 are not written by an insert;
		/// callers that need them follow with Update.
		/// </summary>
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
					new MySqlParameter("@pid", group.ParentId),
					new MySqlParameter("@type", group.Type),
					new MySqlParameter("@useFilter", group.UseIpFilter),
					new MySqlParameter("@ip1", group.StartIP),
					new MySqlParameter("@ip2", group.EndIP),
					new MySqlParameter("@name", group.Name),
					new MySqlParameter("@desc", group.Description),
					new MySqlParameter("@grpid", group.Id)
				);
			}
		}

		/// <summary>
		/// Only `pid` changes. Descendants keep pointing at this id, so they move with it.
		/// </summary>
		public static void ChangeParent(int groupId, int newParentId)
		{
			if (DBConnection.Instance.Connected)
			{
				DBConnection.Instance.ExecuteCommand($"UPDATE {TABLE_NAME} SET `pid` = {newParentId} WHERE `grpid` = {groupId}");
			}
		}

		/// <summary>
		/// Deletion is depth-first: each child subtree goes before this group's own row, and
		/// ClearGroup runs for every group in the subtree.
		/// </summary>
		public static void Delete(int groupId)
		{
			if (DBConnection.Instance.Connected)
			{
				//delete all child groups
				foreach (int child in GetIdList(groupId))
				{
					Delete(child);
				}

				//delete the group
				DBConnection.Instance.ExecuteCommand($"DELETE FROM {TABLE_NAME} WHERE `grpid` = {groupId}");

				//delete the child clients
				DAOLogicalThinClient.ClearGroup(groupId);
			}
		}

		/// <summary>
		/// Creates a duplicate of the specified group and places it under the specified parent group.
		/// </summary>
		public static int Duplicate(int groupId, int dstParentId)
		{
			return Duplicate(groupId, dstParentId, true);
		}

		/// <summary>
		/// `root` is true only for the top call, so only the top copy gets the "Copy of " prefix;
		/// recursive calls pass false. Returns the new id, or -1 when disconnected or when the
		/// target lies in the source's subtree.
		/// </summary>
		public static int Duplicate(int groupId, int dstParentId, bool root)
		{
			// Stops a group being copied beneath itself or its own subtree. IsChild(dstParentId,
			// groupId) is true when groupId is an ancestor of dstParentId.
			if (DBConnection.Instance.Connected && dstParentId != groupId && !IsChild(dstParentId, groupId))
			{
				// retrieve the source group
				LogicalGroup source = Get(groupId);

				// insert a copy of the source group
				source.ParentId = dstParentId;
				if (root)
					source.Name = $"Copy of {source.Name}";
				// Insert is followed by Update because the insert writes only four columns.
				// Update, using the new id, fills in useFilter, ip1 and ip2 from the source.
				int debug = Insert(source);
				source.Id = debug;
				Update(source);

				// recreate all listed nodes
				var list = DAOLogicalThinClient.GetLogicalClientList(groupId);
				// Each client object from the source list is re-pointed at the new group id and
				// inserted again.
				foreach (LogicalClient c in list)
				{
					c.GroupId = debug;
					DAOLogicalThinClient.Insert(c);
				}

				// recursively copies all child groups
				foreach (int child in GetIdList(groupId))
				{
					// Children are read from the source group, and the copy sits under
					// dstParentId, never under the source, so the copy is not among them. Each
					// child is copied under the new id.
					Duplicate(child, debug, false);
				}
				return debug;
			}

			return -1;
		}

		/// <summary>
		/// True when groupId2 is a proper ancestor of groupId1. Example with groups 1 (pid 0), 2
		/// (pid 1) and 3 (pid 2): IsChild(3, 1) reads 3, sees pid 2, moves to 2, sees pid 1 and
		/// returns true; IsChild(1, 3) stops at pid 0 and returns false. The loop ends on pid 0
		/// before comparing, so IsChild(x, 0) is always false. False is also returned if a group in
		/// the chain is missing.
		/// </summary>
		public static bool IsChild(int groupId1, int groupId2)
		{
			LogicalGroup srcGroup = null;
			while ((null != (srcGroup = Get(groupId1))) && srcGroup.ParentId != 0)
			{
				if (srcGroup.ParentId == groupId2)
					return true;
				groupId1 = srcGroup.ParentId;
			}

			return false;
		}

		/// <summary>
		/// criteria is placed into the WHERE clause as SQL text, and the ids come back ordered by
		/// name.
		/// </summary>
		public static List<int> GetIdList(string criteria)
		{
			List<int> groups = new List<int>();

			if (DBConnection.Instance.Connected)
			{
				using (var reader = DBConnection.Instance.ExecuteReader($"SELECT `grpid` FROM logical_group WHERE {criteria} ORDER BY `name`"))
				{
					while (reader?.HasRows == true && reader.Read())
                        groups.Add(reader.GetInt32("grpid"));
				}
			}

			return groups;
		}

		/// <summary>
		/// Returns direct children only. Grandchildren need further calls, which Delete and
		/// Duplicate make recursively.
		/// </summary>
		public static List<int> GetIdList(int parentId)
		{
			return GetIdList("pid = " + parentId);
		}
	}
}
