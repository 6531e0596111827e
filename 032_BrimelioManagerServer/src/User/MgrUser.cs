/*
 * Wraps DAOUserGroup and the related DAOs for a tree of groups in which each group holds a parent
 * id and 0 marks a top-level group. It maps a session to its group, builds slash-separated paths,
 * checks move rules by group type before reparenting, and looks up sibling names. Several methods
 * walk upward with one DAOUserGroup.Get per level, so their cost grows with tree depth.
 * Thin-client groups get special handling: their display name comes from DAOThinClient, and
 * deleting one also removes its config directory on disk.
 */
using System;
using System.Collections;

using Brimelio.Manager.Common;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.TC;

namespace Brimelio.Manager.Server.User
{
    public class MgrUser {
        public static UserGroup GetGroup(int grpid)
        {
            return DAOUserGroup.Get(grpid);
        }

        public static string GetGroupQName(UserGroup grp) {
            string qname = grp.QName;
            // For thin-client groups the Domain field is used as the key into DAOThinClient, and
            // the name found there replaces QName.
            if ( grp.Type == GroupType.ThinClient ) qname = DAOThinClient.GetName(grp.Domain);
            return qname;
        }

        public static string GetGroupPath(int grpid) {
            string path = "";

            UserGroup ug = DAOUserGroup.Get(grpid);
            path = GetGroupQName(ug);
            // Each parent's name is prepended, so a leaf under "Root" and "Sales" yields
            // "Root/Sales/Leaf".
            while( ug.ParentId !=0 )
            {
                ug = DAOUserGroup.Get(ug.ParentId);
                path = GetGroupQName(ug)+"/"+path;
            }

            return path;
        }

        public static int FindGroupId(string id,string computerName,string activeUserFQName)
        {
            int gid;
            string machine="",user="";
            string[] args = activeUserFQName.Split(new char[]{'\\'});
            if ( args.Length == 2)
            {
                machine = args[0].Trim();
                user = args[1].Trim();

                //Roaming User or Local User
                if ( computerName.CompareTo(machine) == 0) {
                    gid = DAOUserGroup.FindRoamingUser(user);
                    if ( gid != -1 ) return gid;
                    gid = DAOUserGroup.FindLocalUser(id,user);
					if ( gid != -1 ) return gid;
                }
                else {
                    gid = DAOUserGroup.FindDomainUser(machine,user);
                    if ( gid != -1 ) return gid;
                }
            }
            return DAOUserGroup.FindThinClient(id);
        }

        public static int FindTemplateId(string tmpName) {
          return DAOUserGroup.FindTemplate(tmpName);
        }

      public static int InsertGroup(int pid, GroupType type, string label, string name, string domain, string desc)
      {
          return DAOUserGroup.Insert(pid, type, label, name, domain, desc);
      }

	  static public void UpdateGroupInfo(int grpid, GroupType type, string label, string name, string domain, string desc)
		{
            DAOUserGroup.UpdateInfo(grpid,type,label,name,domain,desc);
		}

		/// <summary>
		/// Returns true only when g2 is a strict ancestor of g1. The walk stops at a ParentId of 0,
		/// so g1 == g2 gives false.
		/// </summary>
		static public bool IsChild(int g1, int g2)
		{
			UserGroup cur = DAOUserGroup.Get(g1);
			while(cur.ParentId != 0)
			{
				if (cur.ParentId == g2) return true;
				cur = DAOUserGroup.Get(cur.ParentId);
			}
			return false;
		}
	
        public static bool HasChild(int grpid)
        {
            return DAOUserGroup.HasChild(grpid);
        }

        public static bool CanMoveGroup(int grpid, int npid)
		{
			bool bRc = false;

			// The root groups for the machine and user trees can never be moved.
			if (grpid == DAOUserGroup.GetRootId(GroupType.GT_MACHINE)) return bRc;
			if (grpid == DAOUserGroup.GetRootId(GroupType.GT_USER)) return bRc;

			if (grpid == npid) {
				return bRc;
			}
			// The arguments are reversed on purpose: moving a group under one of its own
			// descendants would create a cycle.
			if (IsChild(npid, grpid)) {
				ServerLog.LogWarning("CanMoveGroup : the dst ("+npid+")  is a child of the grp ("+grpid+")");
				return bRc;
			}

			GroupType gt = DAOUserGroup.GetType(grpid);
			GroupType np_gt = DAOUserGroup.GetType(npid);
			// Allowed targets by type: local users go under thin clients, thin clients and subnets
			// go under subnets or the machine root, and domain, roaming and user-group entries go
			// under user groups or the user root. Every other pairing is refused.
			if ( gt == GroupType.LocalUser ) 
			{
				if (np_gt == GroupType.ThinClient ) bRc = true;
			}else if ( gt == GroupType.ThinClient || gt == GroupType.GT_SUBNET ) 
			{
				if ( np_gt == GroupType.GT_SUBNET || np_gt == GroupType.GT_MACHINE ) bRc = true;
			}else if ( gt == GroupType.DomainUser || gt == GroupType.RoamingUser || gt == GroupType.UG_USER_GROUP) {
				if ( np_gt == GroupType.UG_USER_GROUP || np_gt == GroupType.GT_USER) bRc = true;
			}

			return bRc;
		}

		static public void MoveGroup(int grpid, int npid)
		{
			if( CanMoveGroup(grpid,npid) )DAOUserGroup.ChangeParent(grpid,npid);
		}

        static public void DeleteGroup(int grpid)
		{
            string ct_path = null;

            // The group is read before the row is deleted so that its type and QName are still
            // available for removing the config directory.
            UserGroup grp = DAOUserGroup.Get(grpid); 
			if (grpid == DAOUserGroup.GetRootId(GroupType.GT_MACHINE)) return;
			if (grpid == DAOUserGroup.GetRootId(GroupType.GT_USER)) return ;

			DAOUserGroup.Delete(grpid);
            if( grp != null && grp.Type == GroupType.ThinClient ) {
                ct_path = CMAgentManager.GetConfigPath(grp.QName);
                if( System.IO.Directory.Exists(ct_path) ) {
                    System.IO.Directory.Delete(ct_path,true);
                }
            }
		}

		static public int DuplicateGroup(int grpid, int dstpid)
		{
			return -1;
		}

        static public int ExistingGroup(int pid, GroupType type, string qname) {
            UserGroup grp;
            ArrayList arrGrpIds;
            string tmp;
            // Names are compared case-insensitively among children of pid with the same type. The
            // first match wins, and -1 means none was found.
            string compString = qname.ToLower();

            arrGrpIds = DAOUserGroup.GetIdList("pid='" + pid + "' AND type='" + type+"'");
            for ( int i=0;i<arrGrpIds.Count;i++ ) {
                grp = DAOUserGroup.Get((int)arrGrpIds[i]);
                if( grp != null ) {
                    tmp = grp.QName.ToLower();
                    if ( tmp.Equals( compString ) ) {
                        return grp.Id;
                    }
                }
            }
            return -1;
        }
        
        static public bool DomainUserExists(GroupType type, string domain, string user)
        {
            // Only RoamingUser and DomainUser are checked. Every other type returns false.
            if( (type == GroupType.RoamingUser && DAOUserGroup.FindRoamingUser(user)>0) ||
                (type == GroupType.DomainUser && DAOUserGroup.FindDomainUser(domain, user)>0))
            {
                return true;
            }
           return false;
        }

        

        static public string GetDuplicatedName(int pid, GroupType type, string initialQName) {
            string newName = initialQName;
            int ret = 1;
            int index = 1;
            while( ret > 0 ) {
                // Suffixes are tried from "(1)" upward until ExistingGroup returns no positive id:
                // if "Sales(1)" exists, "Sales" becomes "Sales(2)".
                newName = initialQName+"("+index+")";
                ret = MgrUser.ExistingGroup(pid,type,newName);
                index ++;
            }
            return newName;
        }
        
        static public System.Collections.ArrayList GetGroupIdList(int pid)
        {
            return DAOUserGroup.GetIdList(pid);
        }

        static public System.Collections.ArrayList GetDomainList()
        {
          return DAOUserGroup.GetDomainList();
        }
        
        static public System.Collections.ArrayList GetLocalUserList( string machine )
        {
            return DAOLocalUser.GetUserList(machine);
        }
        
        static public System.Collections.ArrayList GetLocalUserList()
        {
            return DAOLocalUser.GetUserList();
        }
        
        static public int GetParent( int grpid )
        {
            return DAOUserGroup.GetParent( grpid );
        }
        
        static public int GetRootId(GroupType type)
        {
            return DAOUserGroup.GetRootId( type );
        }
    }
}
