/*
 * Reads and writes rows of the `group` table over the shared DBConnection instance. Each row
 * carries an id, a parent id (pid), a platform number, a type string, a label, a name, a domain
 * and a description, and the pid links make the rows a tree. GroupType values are stored as
 * strings through their position in typeList, so the enum and that list must stay aligned. Each
 * query path first checks Connected and returns early with a neutral result (-1, false, None, an
 * empty list or an empty UserGroup). The static constructor runs once, before first use, and moves
 * ConfigTemplates registry entries into new template groups.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Net.Sockets;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Server;

namespace Brimelio.Manager.Server.Data {
  public class DAOUserGroup {
    /// <summary>
    /// Indexed by (int)GroupType. Insert and UpdateInfo store typeList[(int)type], and GetType and
    /// Get turn the stored string back with IndexOf. A string that is not in the list therefore
    /// comes back as (GroupType)(-1). The Find methods also hard-code 'rusr', 'lusr', 'dusr', 'tc'
    /// and 'tmp', so those entries must keep their spelling.
    /// </summary>
    private static List<string> typeList = new List<string>();

    /// <summary>
    /// For each subkey of the ConfigTemplates root, this creates a Template group under the TmpRoot
    /// group and moves that subkey's children into the new group's own registry root. A -1 from
    /// OpenRoot means there is no such root, and then nothing happens.
    /// </summary>
    static DAOUserGroup() {
      int r;
      int grpid;
      int kid, pid;
      bool allMoved = true;

      // Position i holds the string stored for the GroupType whose value is i. Appending entries
      // keeps existing rows readable, but reordering them would change how every stored row is
      // read back.
      typeList.AddRange(new string[] { "none", "tcroot", "droot", "tmproot", "tcgrp", "dgrp", "tc", "lusr", "dusr", "rusr", "tmp" });

      // Create default configuration template directory.
      //
      if ((r = DAORegKeys.OpenRoot("ConfigTemplates", false)) != -1) {

        ArrayList sklist = DAORegKeys.EnumerateSubKeys(r);

        if (sklist != null) {
          foreach (string tname in sklist) {
            // Insert returns -1 when disconnected. Any -1 leaves allMoved false, which keeps the
            // ConfigTemplates root in place.
            if ((grpid = Insert(GetRootId(GroupType.TmpRoot), ThinClientPlatform.NxdRnd, GroupType.Template, tname, tname, "", "Configuration Template")) == -1) {
              ServerLog.LogError("Failed tor create group entry for '" + tname + "'");
              allMoved = false;
            } else {
              kid = DAORegKeys.OpenKey(r, tname);
              pid = DAORegKeys.OpenRoot(grpid);
              // OpenRoot(grpid) opens the registry root tied to the new group id, so the
              // template's settings end up keyed by that group.
              DAORegKeys.MoveSubKeys(kid, pid);
            }
          }
        }

        // The source root is deleted only when every template got a group row; otherwise it stays
        // so its entries are not lost.
        if (allMoved) {
          DAORegKeys.DeleteKey(r);
        }
      }
    }

    /// <summary>
    /// Re-parents a group by rewriting its pid. A request to make a group its own parent is
    /// ignored, so a row never points directly at itself.
    /// </summary>
    public static void ChangeParent(int grpid, int npid) {
      // ODBC '?' placeholders bind by position, so the array order must follow the order in the
      // SQL text; the @p names are not used for matching.
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", npid),
        new OdbcParameter("@p2", grpid)
      };

      if (!DBConnection.GetInstance().Connected) return;
      if (grpid != npid) {
        DBConnection.GetInstance().ExecuteNonQuery("UPDATE `group` SET pid=? WHERE `id`=?", parameters);
      }
    }

    /// <summary>
    /// Adds a row and returns the id from GetLastInsertId on the same connection, or -1 when
    /// disconnected. The type is written as its typeList string.
    /// </summary>
    public static int Insert(int pid, ThinClientPlatform platform, GroupType type, string label, string name, string domain, string desc) {
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", pid),
        new OdbcParameter("@p2", (int)platform),
        new OdbcParameter("@p3", typeList[(int)type]),
        new OdbcParameter("@p4", label),
        new OdbcParameter("@p5", name),
        new OdbcParameter("@p6", domain),
        new OdbcParameter("@p7", desc)
      };

      if (!DBConnection.GetInstance().Connected) return -1;
      DBConnection.GetInstance().ExecuteNonQuery("INSERT INTO `group`(pid,platform,type,label,name,domain,`desc`) VALUES(?,?,?,?,?,?,?)", parameters);
      return DBConnection.GetInstance().GetLastInsertId();
    }

    public static int Insert(int pid, GroupType type, string label, string name, string domain, string desc) {
      // Shorthand that always stores ThinClientPlatform.NxHC as the platform.
      return Insert(pid, ThinClientPlatform.NxHC, type, label, name, domain, desc);
    }

    public static void UpdateInfo(int id, GroupType type, string label, string name, string domain, string desc) {
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", typeList[(int)type]),
        new OdbcParameter("@p2", label),
        new OdbcParameter("@p3", name),
        new OdbcParameter("@p4", domain),
        new OdbcParameter("@p5", desc),
        new OdbcParameter("@p6", id)
      };

      if (!DBConnection.GetInstance().Connected) return;
      DBConnection.GetInstance().ExecuteNonQuery("UPDATE `group` SET type=?,label=?,name=?,domain=?,`desc`=? WHERE `id`=?", parameters);
    }

    public static void UpdateCustomSettings(int id, bool customSettings) {
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", customSettings),
        new OdbcParameter("@p2", id)
      };

      if (!DBConnection.GetInstance().Connected) return;
      DBConnection.GetInstance().ExecuteNonQuery("UPDATE `group` SET custom=? WHERE `id`=?", parameters);
    }

    /// <summary>
    /// Id 0 is never queried and yields GroupType.None, as do a missing row and no connection.
    /// </summary>
    public static GroupType GetType(int grpid) {
      GroupType type = GroupType.None;
      OdbcParameter[] parameters = { new OdbcParameter("@p1", grpid) };
      OdbcDataReader result;

      if (!DBConnection.GetInstance().Connected) return type;

      if (grpid != 0) {
        result = DBConnection.GetInstance().ExecuteReader("SELECT type FROM `group` WHERE id=?", parameters);

        if (result != null) {
          if (result.Read()) {
            type = (GroupType)typeList.IndexOf(result.GetString(0));
          }
          result.Close();
        }
      }

      return type;
    }

    /// <summary>
    /// Returns the id of the first row matching the condition, or -1 when there is none. wh is
    /// placed after WHERE, and plist supplies its '?' values in order. When several rows match, the
    /// database decides which row comes first.
    /// </summary>
    public static int FindGroupWhere(string wh, OdbcParameter[] plist) {
      int gid = -1;
      OdbcDataReader result;

      if (!DBConnection.GetInstance().Connected) return gid;

      result = DBConnection.GetInstance().ExecuteReader("SELECT id FROM `group` WHERE " + wh, plist);
      if (result != null) {
        if (result.Read()) {
          gid = result.GetInt32(0);
        }
        result.Close();
      }

      return gid;
    }

    /// <summary>
    /// Reads columns by position 0 through 7, so the table's column order must be id, pid,
    /// platform, type, label, name, domain, desc. A missing row or no connection returns a
    /// UserGroup whose fields keep their defaults.
    /// </summary>
    public static UserGroup Get(int grpid) {
      UserGroup ugrp = new UserGroup();
      OdbcDataReader result;

      OdbcParameter[] parameters = { new OdbcParameter("@p1", grpid) };

      if (!DBConnection.GetInstance().Connected) return ugrp;

      result = DBConnection.GetInstance().ExecuteReader("SELECT * FROM `group` WHERE id=?", parameters);

      if (result != null) {
        if (result.Read()) {
          ugrp.Id = result.GetInt32(0);
          ugrp.ParentId = result.GetInt32(1);
          ugrp.Platform = (ThinClientPlatform)result.GetInt32(2);
          ugrp.Type = (GroupType)typeList.IndexOf(result.GetString(3));
          ugrp.Label = result.GetString(4);
          ugrp.Name = result.GetString(5);
          ugrp.Domain = result.GetString(6);
          ugrp.Description = result.GetString(7);
        }

        result.Close();
      }

      return ugrp;
    }

    /// <summary>
    /// Returns -1 for id 0, for a missing row and when disconnected.
    /// </summary>
    public static int GetParent(int grpid) {
      int parid = -1;
      OdbcDataReader result;

      OdbcParameter[] parameters = { new OdbcParameter("@p1", grpid) };

      if (!DBConnection.GetInstance().Connected) return parid;

      if (grpid != 0) {
        result = DBConnection.GetInstance().ExecuteReader("SELECT pid FROM `group` WHERE id=?", parameters);
        if (result != null) {
          if (result.Read()) {
            parid = result.GetInt32(0);
          }

          result.Close();
        }
      }

      return parid;
    }

    /// <summary>
    /// True when at least one row names grpid as its pid.
    /// </summary>
    public static bool HasChild(int grpid) {
      bool r = false;
      OdbcDataReader result;

      OdbcParameter[] parameters = { new OdbcParameter("@p1", grpid) };

      if (!DBConnection.GetInstance().Connected) return false;

      result = DBConnection.GetInstance().ExecuteReader("SELECT COUNT(*) FROM `group` WHERE `pid`=?", parameters);

      if ((result != null) && result.Read()) {
        if (result.GetInt32(0) > 0)
          r = true;
      }

      if (result != null) {
        result.Close();
      }

      return r;
    }

    /// <summary>
    /// Deletes each child first, recursing depth first through the subtree, and only then deletes
    /// the group itself. This way no row is left pointing at a removed parent.
    /// </summary>
    public static void Delete(int grpid) {
      int i;
      ArrayList list;

      OdbcParameter[] parameters = { new OdbcParameter("@p1", grpid) };

      if (!DBConnection.GetInstance().Connected) return;

      list = GetIdList(grpid);

      for (i = 0; i < list.Count; i++) {
        Delete((int)list[i]);
      }

      DBConnection.GetInstance().ExecuteNonQuery("DELETE FROM `group` WHERE `id`=?", parameters);
    }


    /// <summary>
    /// Returns every matching id in the order the database yields them. The list is empty when
    /// disconnected or when the reader is null.
    /// </summary>
    public static ArrayList GetIdList(string whr) {
      OdbcDataReader result;
      ArrayList r = new ArrayList();

      if (!DBConnection.GetInstance().Connected) return r;

      result = DBConnection.GetInstance().ExecuteReader("SELECT id FROM `group` WHERE " + whr);

      if (result != null) {
        while (result.Read()) {
          r.Add(result.GetInt32(0));
        }

        result.Close();
      }

      return r;
    }

    public static ArrayList GetIdList(int pid) {
      // Builds the condition as text, e.g. pid 7 gives 'pid=7'.
      return GetIdList("pid=" + pid);
    }

    public static ArrayList GetIdList() {
      // The condition '1' matches every row.
      return GetIdList("1");
    }

    /// <summary>
    /// Finds the first group stored with that type's string, for example the TmpRoot group used by
    /// the static constructor.
    /// </summary>
    public static int GetRootId(GroupType type) {
      OdbcParameter[] parameters = { new OdbcParameter("@p1", typeList[(int)type]) };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("type=?", parameters);
    }

    public static int FindRoamingUser(string name) {
      OdbcParameter[] parameters = { new OdbcParameter("@p1", name) };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("name=? AND type='rusr'", parameters);
    }

    /// <summary>
    /// The id argument is matched against the domain column of 'lusr' rows.
    /// </summary>
    public static int FindLocalUser(string id, string name) {
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", id),
        new OdbcParameter("@p2", name)
      };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("domain=? AND name=? AND type='lusr'", parameters);
    }

    public static int FindDomainUser(string domain, string name) {
      OdbcParameter[] parameters = {
        new OdbcParameter("@p1", domain),
        new OdbcParameter("@p2", name)
      };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("domain=? AND name=? AND type='dusr'", parameters);
    }

    /// <summary>
    /// A thin client's id is looked up in the domain column of its 'tc' row; ThinClientExist
    /// applies the same test.
    /// </summary>
    public static int FindThinClient(string id) {
      OdbcParameter[] parameters = { new OdbcParameter("@p1", id) };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("domain=? AND type='tc'", parameters);
    }

    public static int FindTemplate(string name) {
      OdbcParameter[] parameters = { new OdbcParameter("@p1", name) };

      if (!DBConnection.GetInstance().Connected) return -1;

      return FindGroupWhere("name=? AND type='tmp'", parameters);
    }

    /// <summary>
    /// GROUP BY yields each distinct domain of domain-user rows once.
    /// </summary>
    public static ArrayList GetDomainList() {
      OdbcDataReader result;
      ArrayList r = new ArrayList();

      if (!DBConnection.GetInstance().Connected) return r;

      result = DBConnection.GetInstance().ExecuteReader("SELECT domain FROM `group` WHERE type='dusr' GROUP BY domain");

      if (result != null) {
        while (result.Read()) {
          r.Add(result.GetString(0));
        }
        result.Close();
      }

      return r;
    }

    /// <summary>
    /// Counts 'tc' rows with this domain value and returns true for one or more.
    /// </summary>
    public static bool ThinClientExist(string id) {
      int r = 0;
      OdbcDataReader result;

      OdbcParameter[] parameters = { new OdbcParameter("@p1", id) };

      if (!DBConnection.GetInstance().Connected) return false;

      result = DBConnection.GetInstance().ExecuteReader("SELECT COUNT(*) FROM `group` WHERE domain=? AND type='tc'", parameters);

      if (result != null) {
        if (result.Read()) {
          r = result.GetInt32(0);
        }

        result.Close();
      }

      if (r > 0) return true;
      return false;
    }
  }
}
