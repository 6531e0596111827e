/*
 * Manages the tree of configuration groups kept through DAOConfigGroup: thin clients, templates,
 * users and plain groups, each pointing to a parent, where a ParentId of 0 ends the upward walks
 * done here. Fetching or inserting a group also makes sure a registry root exists for it. Lookups
 * climb parent links to build display paths, test ancestry and choose the group for a client and
 * user. Moving or deleting a thin-client group holds a lock on its id in MgrThinClient for the
 * whole change. Deleting one also removes its configuration directory, with retries while its
 * files are busy.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Logging;

using Brimelio.Manager.Common;
using Brimelio.Manager.Settings;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.TC;
using Brimelio.Manager.Server.DBRegistry;
using System.Threading.Tasks;

namespace Brimelio.Manager.Server.ClientConfig
{
    public class MgrGroupConfig
    {
        /// <summary>
        /// Passes true so the group's registry root is created if missing, unlike the read-only
        /// walks in MgrClientCfg. An unknown id returns null and creates nothing.
        /// </summary>
        public static ConfigGroup GetGroup(int grpid)
        {
            var grp = DAOConfigGroup.Get(grpid);
            if(grp != null)
            {
                MgrRegistry.OpenOrCreateRoot(grp.Id, true);
            }
            return grp;
        }
        /// <summary>
        /// Thin-client groups are named by the thin-client record found from their Domain value
        /// rather than by their QName.
        /// </summary>
        public static string GetGroupQName(ConfigGroup grp)
        {
            string name = grp.QName;
            if (grp.Type == ConfigGroupType.TC)
            {
                name = DAOThinClient.GetName(grp.Domain);
            }
            return name;
        }
        /// <summary>
        /// Builds a slash-separated path from the top down: for B, whose parent A has ParentId 0,
        /// it returns A/B. grpid and every ancestor must exist, since each fetched group is used
        /// directly.
        /// </summary>
        public static String GetGroupPath(int grpid)
        {
            String path = "";

            ConfigGroup iter = DAOConfigGroup.Get(grpid);

            path = GetGroupQName(iter);

            while (iter.ParentId != 0)
            {
                iter = DAOConfigGroup.Get(iter.ParentId);
                path = GetGroupQName(iter) + "/" + path;
                
            }
            return path;
        }
        /// <summary>
        /// Picks the most specific group for a client and its logged-on user, and falls back to the
        /// thin client's own group. activeUserFQName is split at the backslash. On computer PC1,
        /// CORP\ann is looked up as domain user ann of CORP, while PC1\ann or plain ann is tried
        /// first as a roaming user and then as a local user of client id.
        /// </summary>
        public static int FindConfigId(string id, string computerName, string activeUserFQName = "")
        {
            if(!activeUserFQName.IsEmpty())
            {

                var computerAndUser = activeUserFQName.Split('\\');

                String computerfqname = "";
                String computeruser = "";

                if (computerAndUser.Length > 1)
                {
                    computerfqname = computerAndUser[0].Trim();
                    computeruser = computerAndUser[1].Trim();
                }
                else
                {
                    // Without a backslash, the whole string is the user name, taken untrimmed.
                    computeruser = computerAndUser[0];
                }

                // A computer part equal to computerName, ignoring case, marks a local account. A
                // miss on the domain lookup goes straight to the thin-client fallback without
                // trying roaming or local users.
                if (!computerfqname.IsEmpty() && !computerName.EqualsIgnoreCase(computerfqname))
                {
                    /* the user is in a domain */
                    var userId = DAOConfigGroup.FindDomainUser(computerfqname, computeruser);
                    
                    if(userId > 0)
                    {
                        return userId;
                    }
                }
                else
                {
                    /* the user is either in the roaming group, or the local computer and user group */
                    var userId = DAOConfigGroup.FindRoamingUser(computeruser);
                    if(userId > 0)
                    {
                        return userId;
                    }
                    userId = DAOConfigGroup.FindLocalUser(id, computeruser);
                    if(userId > 0)
                    {
                        return userId;
                    }
                }
            }

            return DAOConfigGroup.FindThinClient(id);
        }
        public static int FindTcConfigId(string tcid)
        {
            return DAOConfigGroup.FindThinClient(tcid);
        }
        public static int FindTemplateId(string tmplName)
        {
            return DAOConfigGroup.FindTemplateId(tmplName);
        }
        public static ConfigGroup FindTemplate(string tmplName)
        {
            return DAOConfigGroup.FindTemplate(tmplName);
        }

        /// <summary>
        /// An existing group with the same parent, type and name is reused, in which case label,
        /// domain, desc and platform are not applied. Any positive id, new or reused, gets a
        /// registry root; a non-positive id is returned as is.
        /// </summary>
        public static int InsertGroup(int pid, ClientPlatform platform, ConfigGroupType type, String label, String name, String domain, String desc = "")
        {
            int grpid = DAOConfigGroup.FindExistingGroupId(pid, type, name);
            if (grpid <= 0)
            {
                grpid = DAOConfigGroup.Insert(pid, type, label, name, domain, desc, platform);
            }
            if (0 < grpid)
            {
                MgrRegistry.OpenOrCreateRoot(grpid, true);
            }
            return grpid;
        }

        public static void UpdateGroupInfo(int grpid, ClientPlatform platform, ConfigGroupType type, String label, String name, String domain, String desc = "")
        {
            DAOConfigGroup.UpdateInfo(grpid, type, label, name, domain,
                desc, platform);
        }
        public static void UpdateGroupInfo(ConfigGroup grp)
        {
            DAOConfigGroup.UpdateInfo(grp);
        }

        public static void RenameGroup(int grpid, String newName)
        {
            DAOConfigGroup.SetName(grpid, newName);
        }
        public static void RenameGroup(ConfigGroup grp, string newName)
        {
            DAOConfigGroup.SetName(grp.Id, newName);
        }

        /// <summary>
        /// True only when ofGrpId is the direct parent. A group with ParentId 0 is never a child,
        /// not even of 0.
        /// </summary>
        public static bool IsChild(int grpid, int ofGrpId)
        {
            ConfigGroup iter = DAOConfigGroup.Get(grpid);
            return ((0 != iter.ParentId) &&
                    (iter.ParentId == ofGrpId));
        }
        /// <summary>
        /// Climbs from g1's parent upward and returns true when it meets g2. With C under B under
        /// A, IsDescendant(C, A) is true and IsDescendant(A, C) is false.
        /// </summary>
        public static bool IsDescendant(int g1, int g2)
        {
            ConfigGroup iter = DAOConfigGroup.Get(g1);

            while (iter.ParentId != 0)
            {
                if (iter.ParentId == g2) return true;
                iter = DAOConfigGroup.Get(iter.ParentId);
            }
            return false;
        }
        public static bool HasChild(int grpid)
        {
            return DAOConfigGroup.HasChild(grpid);
        }
        /// <summary>
        /// The three root groups never move. Otherwise a move is refused onto the group itself,
        /// onto its current parent where nothing would change, or into one of its own descendants,
        /// which would create a cycle. The type table then allows three cases: local users under
        /// thin clients; thin clients and plain groups under plain groups, the thin-client root or
        /// templates; and user, roaming and directory-based groups under directory-based groups or
        /// the AD root. Every other pair returns false.
        /// </summary>
        public static bool CanMoveGroup(int grpid, int npid)
        {
            bool bMovable = false;

            if ((grpid == DAOConfigGroup.GetRootId(ConfigGroupType.TCRoot)) ||
                (grpid == DAOConfigGroup.GetRootId(ConfigGroupType.AD)) ||
                (grpid == DAOConfigGroup.GetRootId(ConfigGroupType.SA)))
            {
                /* Base type groups are not movable */
                return false;
            }
            /* Can the group be moved to the destination group? */
            if (grpid != npid && !IsChild(grpid, npid)
                && !IsDescendant(npid, grpid))
            {
                ConfigGroupType gType = DAOConfigGroup.GetType(grpid);
                ConfigGroupType nType = DAOConfigGroup.GetType(npid);

                // A local user moves only under a thin client (this code named it Domain, which is
                // the console's name for a domain group).
                if (gType == ConfigGroupType.LocalUser)
                {
                    if (nType == ConfigGroupType.TC)
                    {
                        bMovable = true;
                    }
                }
                else if (gType == ConfigGroupType.TC || gType == ConfigGroupType.Group)
                {
                    if (nType == ConfigGroupType.Group ||
                        nType == ConfigGroupType.TCRoot ||
                        nType == ConfigGroupType.Template)
                    {
                        bMovable = true;
                    }
                }
                else if (gType == ConfigGroupType.User ||
                         gType == ConfigGroupType.Roaming ||
                         gType == ConfigGroupType.ActiveDirectoryBased)
                {
                    if (nType == ConfigGroupType.ActiveDirectoryBased ||
                        nType == ConfigGroupType.AD)
                    {
                        bMovable = true;
                    }
                }
            }
            return bMovable;
        }

        /// <summary>
        /// Returns after a warning when CanMoveGroup refuses. For a thin client, the id is locked
        /// and its configured-client entry is deleted before the parent changes. The unlock runs in
        /// finally, even if ChangeParent throws.
        /// </summary>
        public static void MoveGroup(int grpid, int npid)
        {
            if (!CanMoveGroup(grpid, npid))
            {
                ServerLog.LogWarning("The destination group ({0}) is either a child or parent of the selected group ({1}).", npid, grpid);
                return;
            }
            ConfigGroup grp = GetGroup(grpid);
            if (null != grp)
            {
                string id = "";
                if (ConfigGroupType.TC == grp.Type)
                {

                    id = grp.Name;
                }

                try
                {
                    if (ConfigGroupType.TC == grp.Type)
                    {
                        MgrThinClient.Instance.LockId(id, "");
                        MgrThinClient.Instance.DeleteConfiguredClient(grp.Name);
                    }
                    DAOConfigGroup.ChangeParent(grpid, npid);
                }
                finally
                {
                    if (ConfigGroupType.TC == grp.Type)
                    {
                        MgrThinClient.Instance.UnlockId(id, "");
                    }
                }
            }
        }
        
        /// <summary>
        /// Makes one recursive delete attempt right away. The retry task is started only when that
        /// attempt fails with the in-use code, and Wait blocks the caller, so this call can take
        /// about a minute. Inside the task, the not-empty code is also retried, while any other
        /// error or a successful delete ends the loop.
        /// </summary>
        public static void DeleteConfigDirectory(String cfgDirPath)
        {
            if (!cfgDirPath.IsEmpty())
            {
                var cfgDir = new DirectoryInfo(cfgDirPath);
                var t = new Task(() =>
                { 
                    // Refresh reloads the cached Exists value before each attempt, so a directory
                    // removed in the meantime is not deleted again.
                    for(int i = 0; cfgDir.Exists && i < 60; i++)
                    {
                        try
                        {
                            cfgDir.Refresh();
                            if (cfgDir.Exists)
                            {
                                cfgDir.Delete(true);
                            }
                        }
                        catch (IOException ex)
                        {

                            var hr = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
                            if (hr.Equals(-2147024864) || // because its in use by another process
                                hr.Equals(-2147024751)) // because the directory isn't empty
                            {
                                // pause and try again in one second, for up to a minute
                                System.Threading.Thread.Sleep(1000);
                                continue;
                            }
                            ServerLog.LogException(Level.Error, ex, true);
                        }
                        catch (Exception ex)
                        {
                            ServerLog.LogException(Level.Error, ex, true);
                        }
                        // Reached after a successful delete or after an error that is not retried.
                        break;
                    }                    
                }
                );
                

                if (cfgDir.Exists)
                {
                    try 
                    {
                        cfgDir.Delete(true);
                        
                    }
                    catch (IOException ex)
                    {
                        ServerLog.LogException(Level.Error, ex, true);
                        // The failure is logged before any retry. Other I/O errors, including the
                        // not-empty code, are not retried on this path.
                        if (System.Runtime.InteropServices.Marshal.GetHRForException(ex).Equals(-2147024864)) // because its in use by another process
                        {
                            // thread should try to delete in 1 second and repeat for a minute, if
                            // its still in use after a minute then its lost and has to do 
                            // a server shutdown/start to recover the files
                            t.Start();
                            t.Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        ServerLog.LogException(Level.Error, ex, true);
                    }
                }
            }
        }

        /// <summary>
        /// The thin-client and AD roots are never deleted. For a thin client, while its id is
        /// locked, the configured-client entry, the group row, its registry root and then its
        /// configuration directory are removed in that order. The unlock runs in finally, even when
        /// a step throws.
        /// </summary>
        public static void DeleteGroup(int grpid)
        {
            ConfigGroup grp = DAOConfigGroup.Get(grpid);
            if (grpid == DAOConfigGroup.GetRootId(ConfigGroupType.TCRoot))
            {
                return;
            }
            if (grpid == DAOConfigGroup.GetRootId(ConfigGroupType.AD))
            {
                return;
            }

            if (null != (grp = DAOConfigGroup.Get(grpid)))
            {
                string id = "";
                if (ConfigGroupType.TC == grp.Type)
                {
                    id = grp.Name;
                }

                try
                {
                    if (ConfigGroupType.TC == grp.Type)
                    {
                        MgrThinClient.Instance.LockId(id, "");
                        MgrThinClient.Instance.DeleteConfiguredClient(grp.Name);
                    }

                    DAOConfigGroup.Delete(grpid);
                    DAORegKeys.DeleteRoot(grpid);

                    if (ConfigGroupType.TC == grp.Type)
                    {
                        // The directory path is looked up by the client name, and
                        // DeleteConfigDirectory returns at once for an empty path.
                        var cfgDir = CMAgentManager.GetConfigPath(grp.Name, true);

                        DeleteConfigDirectory(cfgDir);

                    }
                }
                finally
                {
                    if (ConfigGroupType.TC == grp.Type)
                    {
                        MgrThinClient.Instance.UnlockId(id, "");
                    }
                }
            }
        }
        public static int DuplicateGroup(int grpid, int dstpid)
        {
            return -1;
        }
        public static int FindExistingGroup(int pid, ConfigGroupType type, String qname)
        {
            return DAOConfigGroup.FindExistingGroupId(pid, type, qname);
        }

        /// <summary>
        /// Only RoamingUser and DomainUser are checked. domain is ignored for roaming users, and
        /// any other type gives false.
        /// </summary>
        public static bool DomainUserExists(ConfigGroupType type, String domain, String user)
        {
            if (ConfigGroupType.RoamingUser == type)
            {
                if (DAOConfigGroup.FindRoamingUser(user) > 0)
                {
                    return true;
                }
            }
            else if (ConfigGroupType.DomainUser == type)
            {
                if (DAOConfigGroup.FindDomainUser(domain, user) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the first free counter in parentheses under the same parent and type: with
        /// Lab(1) taken and Lab(2) free, it returns Lab(2). The bare initialQName is never
        /// returned, even when no group uses it.
        /// </summary>
        public static String GetDuplicatedName(int pid, ConfigGroupType type, String initialQName)
        {
            String qname = initialQName;
            int exist = 1;
            int count = 1;

            while (0 < exist)
            {
                qname = initialQName + "(" + count.ToString() + ")";
                exist = FindExistingGroup(pid, type, qname);
                count++;
            }
            return qname;
        }
        public static List<int> GetGroupIdList(int pid)
        {
            return DAOConfigGroup.GetIdList(pid);
        }
        public static List<ConfigGroup> GetConfigGroupList(int pid)
        {
            return DAOConfigGroup.GetList(pid);
        }
        public static List<String> GetDomainList()
        {
            return DAOConfigGroup.GetDomainList();
        }
        public static List<String> GetLocalUserList(String machine)
        {
            return DAOLocalUser.GetUserList(machine);
        }
        public static List<String> GetLocalUserList()
        {
            return DAOLocalUser.GetUserList();
        }
        public static int GetParent(int grpid)
        {
            return DAOConfigGroup.GetParent(grpid);
        }
        public static int GetRootId(ConfigGroupType type)
        {
            return DAOConfigGroup.GetRootId(type);
        }
    }
}
