/*
 * Wraps System.DirectoryServices.AccountManagement to find, create, delete and modify local users
 * and groups, to add local or domain users to local groups, and to resolve principals by name or
 * SID. The helpers are static and share no state, and each lookup builds its own PrincipalContext,
 * so calls can be made in any order. Contexts are bound to the machine's local account store, or
 * to a named domain for domain lookups. Most methods catch exceptions, log them through Log, and
 * report failure as false or null instead of throwing. Several methods reuse GetLocalUser and
 * GetLocalGroup for their lookups, and account or membership changes take effect only when Save or
 * Delete runs on the principal.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Provides helpers for working with local user/group accounts.
    /// </summary>
    /// <remarks>See https://docs.microsoft.com/en-us/dotnet/api/system.directoryservices.accountmanagement?view=netframework-4.7.2 for more details</remarks>
    public class LocalAccountHelper
    {
        /// <summary>
        /// The class holds no fields and its helpers are static, so an instance carries no state
        /// and is not needed to call them.
        /// </summary>
        public LocalAccountHelper()
        {

        }

        ~LocalAccountHelper()
        {
        }

        /// <summary>
        /// Gets a local system user using its username.
        /// </summary>
        public static UserPrincipal GetLocalUser(string username)
        {
            try
            {
                // FindByIdentity returns null when no local account matches, so callers receive
                // null both for a missing user and, through the catch below, for a failed lookup.
                return UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), username);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to find local user '{0}'.", username);
            }
            // Only reached after an exception, because the try returns directly in the normal
            // case.
            return null;
        }

        /// <summary>
        /// Reports whether or not a local user account exists
        /// </summary>
        public static bool LocalUserExists(string username)
        {
            // Unlike GetLocalUser, this has no try/catch, so an exception from the lookup reaches
            // the caller instead of being logged and turned into false.
            using (UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), username))
                return user != null;
        }

        /// <summary>
        /// Returns true only when the named group exists on the machine and the named local user is
        /// a member according to IsMemberOf. Every other outcome returns false: a missing group, a
        /// missing user, an empty group name or an exception. The group and user lookups both run
        /// against the machine store.
        /// </summary>
        public static bool GroupContainsUser(string groupName, string username)
        {
            try
            {
                PrincipalContext machine = new PrincipalContext(ContextType.Machine);

                // A query-by-example filter with Name set to "*" matches every named user in the
                // machine store, so the search lists all local user accounts.
                PrincipalSearcher users = new PrincipalSearcher(new UserPrincipal(machine) { Name = "*" });
                PrincipalSearchResult<Principal> allLocalUsers = users.FindAll();

                // When IsEmpty reports no group name, the method only logs the enumeration and
                // falls through to return false, because no membership can be checked.
                if (groupName.IsEmpty())
                {
                    Log.LogMessage("Successfully enumerated all local users.");
                }
                else
                {
                    GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, groupName);
                    if (group != null)
                    {
                        // The user is looked up in the group's own Context, which here is the
                        // machine context created above, so only local accounts are found.
                        UserPrincipal userPrincipal = UserPrincipal.FindByIdentity(group.Context, username);

                        var groupUsers = group.Members.Where(m => allLocalUsers.Contains(m));
                        if (groupUsers != null)
                            Log.LogMessage("Successfully enumerated all the members of the '{0}' group.", group.Name);
                        else
                            Log.LogWarning("The '{0}' group does not seem to have any local user members.", group.Name);

                        // The result comes from IsMemberOf alone, so a user that does not exist
                        // (null) gives false rather than an exception.
                        return userPrincipal != null && userPrincipal.IsMemberOf(group);
                    }
                    else
                        Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                }
            }
            catch (Exception ex)
            {
                // The catch chooses its message by whether a group name was given, so a failure is
                // logged as either a group-member or a whole-machine enumeration failure.
                if (!groupName.IsEmpty())
                    Log.LogException(ex, true, "Failed to enumerate local user members of the '{0}' group.", groupName);
                else
                    Log.LogException(ex, true, "Failed to enumerate all local users.");
            }
            return false;
        }

        /// <summary>
        /// Returns every local user when the group name is omitted or empty. Otherwise it returns
        /// the members of that local group that are also local users. Null means the group was not
        /// found or an exception was caught, while an existing group with no local users gives an
        /// empty list.
        /// </summary>
        public static List<Principal> EnumerateLocalUsers(string groupName = null)
        {
            try
            {
                PrincipalContext machine = new PrincipalContext(ContextType.Machine);

                PrincipalSearcher users = new PrincipalSearcher(new UserPrincipal(machine) { Name = "*" });
                PrincipalSearchResult<Principal> allLocalUsers = users.FindAll();

                // Without a group name, the whole local user search result is copied into a list,
                // and that is the return value.
                if (groupName.IsEmpty())
                {
                    Log.LogMessage("Successfully enumerated all local users.");
                    return allLocalUsers.ToList();
                }
                else
                {
                    // Looking the group up by the same machine context keeps the group and the
                    // user search in one store.
                    GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, groupName);
                    if (group != null)
                    {
                        // Members can include domain accounts and groups; keeping only members
                        // found in allLocalUsers leaves local users. For example, a group holding
                        // local user "alice", a domain account and a local group yields a
                        // one-element list with "alice".
                        var groupUsers = group.Members.Where(m => allLocalUsers.Contains(m));
                        if (groupUsers != null)
                        {
                            Log.LogMessage("Successfully enumerated all the members of the '{0}' group.", group.Name);
                            // Where is deferred, so the member enumeration and the Contains checks
                            // against the user search actually run in this ToList call, still
                            // inside the try.
                            return groupUsers.ToList();
                        }
                        else
                            Log.LogWarning("The '{0}' group does not seem to have any local user members.", group.Name);
                    }
                    else
                        Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                }
            }
            catch (Exception ex)
            {
                if(!groupName.IsEmpty())
                    Log.LogException(ex, true, "Failed to enumerate local user members of the '{0}' group.", groupName);
                else
                    Log.LogException(ex, true, "Failed to enumerate all local users.");
            }
            // Null is returned for a missing group as well as for a caught exception; the log
            // entry is the only way to tell them apart.
            return null;
        }

        /// <summary>
        /// Creates a local user on the machine and adds it to the built-in Users group.
        /// </summary>
        public static bool CreateLocalUser(string username, string password, string description = null)
        {
            try
            {
                // The context is disposed at the end of the block, after both the user save and
                // the group update have used it.
                using (PrincipalContext machine = new PrincipalContext(ContextType.Machine))
                {
                    // The four-argument constructor sets the account name and password and creates
                    // the account enabled; nothing is written to the store until Save.
                    using (UserPrincipal user = new UserPrincipal(machine, username, password, true))
                    {
                        if (user != null)
                        {
                            // The description is applied only when IsEmpty reports a non-empty
                            // value, so the account otherwise keeps no description.
                            if (!description.IsEmpty())
                                user.Description = description;

                            // Save runs before the group step. If adding to Users then throws, the
                            // catch returns false even though the account already exists on the
                            // machine.
                            user.Save();
                            Log.LogMessage("Successfully created the user '{0}'.", user.Name);

                            // The built-in group is found by the name "Users". If it is not found,
                            // the method only logs a warning and still returns true, because the
                            // account itself was created.
                            using (GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, "Users"))
                            {
                                if (group != null)
                                {
                                    // Adding the member changes only the in-memory collection; the
                                    // group's Save on the next line writes the new membership.
                                    group.Members.Add(user);
                                    group.Save();
                                    Log.LogMessage("Successfully added the user '{0}' to the 'Users' group.", user.Name);
                                }
                                else
                                    Log.LogWarning("The 'Users' group does not seem to exist on the local machine.");
                            }
                            // True means the account was saved, whether or not it ended up in the
                            // Users group.
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to add the user '{0}'.", username);
            }
            return false;
        }

        /// <summary>
        /// Deletes a local user from the machine.
        /// </summary>
        public static bool DeleteLocalUser(string username)
        {
            try
            {
                // GetLocalUser catches its own lookup errors and returns null, so a failed lookup
                // ends in the "does not seem to exist" warning here, after GetLocalUser has
                // already logged the exception.
                using (UserPrincipal user = GetLocalUser(username))
                {
                    if (user != null)
                    {
                        // Delete removes the account from the store immediately; no Save is needed
                        // afterwards.
                        user.Delete();
                        Log.LogMessage("Successfully deleted the user '{0}'.", username);
                        return true;
                    }
                    else
                        Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to delete the user '{0}'.", username);
            }
            return false;
        }

        /// <summary>
        /// Sets a local user's password
        /// </summary>
        public static bool SetUserPassword(string username, string password)
        {
            try
            {
                using (UserPrincipal user = GetLocalUser(username))
                {
                    if (user != null)
                    {
                        // SetPassword is followed by Save so the change is committed through the
                        // same principal object. A password rejected by the machine's password
                        // rules surfaces as an exception and is logged in the catch as false.
                        user.SetPassword(password);
                        user.Save();
                        Log.LogMessage("Successfully set the password for the user '{0}'.", user.Name);
                        return true;
                    }
                    else
                        Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to set the password for the user '{0}'.", username);
            }
            return false;
        }

        /// <summary>
        /// Adds an existing local user to an existing local group. It returns false with a warning
        /// when either is missing, and false from the catch when Add or Save throws, for example
        /// because the user is already a member.
        /// </summary>
        public static bool AddUserToGroup(string username, string groupName)
        {
            try
            {
                using (PrincipalContext machine = new PrincipalContext(ContextType.Machine))
                {
                    // The user comes from GetLocalUser, which uses its own machine context, while
                    // the group is found through the context created above. Both are bound to the
                    // same local store.
                    using (UserPrincipal user = GetLocalUser(username))
                    {
                        if (user != null)
                        {
                            using (GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, groupName))
                            {
                                if (group != null)
                                {
                                    // The member is added only in memory until group.Save writes
                                    // it to the store.
                                    group.Members.Add(user);
                                    group.Save();
                                    Log.LogMessage("Successfully added user '{0}' to the '{1}' group.", user.Name, group.Name);
                                    return true;
                                }
                                else
                                    Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                            }
                        }
                        else
                            Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to add the user '{0}' to the '{1}' group.", username, groupName);
            }
            return false;
        }

        /// <summary>
        /// Takes an already-resolved principal, so the member can come from any context, local or
        /// domain, and only the group is looked up here. A null principal is rejected with a
        /// warning before any context is created.
        /// </summary>
        public static bool AddUserPrincipalToGroup(UserPrincipal user, string groupName)
        {
            try
            {
                if (user != null)
                {
                    using (PrincipalContext machine = new PrincipalContext(ContextType.Machine))
                    {
                        using (GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, groupName))
                        {
                            if (group != null)
                            {
                                group.Members.Add(user);
                                group.Save();
                                // The log names the member as context name, backslash, account
                                // name, so a domain member shows its domain and a local member
                                // shows the machine context name.
                                Log.LogMessage("Successfully added user '{0}\\{1}' to the '{2}' group.", user.Context.Name, user.Name, group.Name);
                                return true;
                            }
                            else
                                Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                        }
                    }
                }
                else
                    Log.LogWarning("The specified user principal is invalid.");
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to add the user to the '{0}' group.", groupName);
            }
            return false;
        }

        /// <summary>
        /// Adds a domain account, found by its SAM account name in the named domain, to a local
        /// group. The local group is resolved first, so a missing group returns false before the
        /// domain is contacted.
        /// </summary>
        public static bool AddDomainUserToGroup(string domainName, string username, string groupName)
        {
            try
            {
                using (PrincipalContext machine = new PrincipalContext(ContextType.Machine))
                {
                    using (GroupPrincipal group = GroupPrincipal.FindByIdentity(machine, groupName))
                    {
                        if (group != null)
                        {
                            // Constructing a domain context for a domain that cannot be reached
                            // throws, and that lands in the catch below as false.
                            using (PrincipalContext domain = new PrincipalContext(ContextType.Domain, domainName))
                            {
                                if (domain != null)
                                {
                                    // IdentityType.SamAccountName restricts the match to the
                                    // pre-Windows 2000 logon name, so a display name or UPN passed
                                    // as username will not be found.
                                    using (UserPrincipal user = UserPrincipal.FindByIdentity(domain, IdentityType.SamAccountName, username))
                                    {
                                        if (user != null)
                                        {
                                            group.Members.Add(user);
                                            group.Save();
                                            Log.LogMessage("Successfully added user '{0}\\{1}' to the '{2}' group.", user.Context.Name, user.Name, group.Name);
                                            return true;
                                        }
                                        else
                                            Log.LogWarning("The user '{0}' does not seem to exist on the domain '{1}'.", username, domainName);
                                    }
                                }
                                else
                                    Log.LogWarning("Unable to access the domain '{0}'.", domainName);
                            }
                        }
                        else
                            Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to add the user '{0}\\{1}' to the '{2}' group.", domainName, username, groupName);
            }
            return false;
        }

        /// <summary>
        /// Only local users can be removed this way, because the user is resolved through
        /// GetLocalUser; RemoveGroupMember handles members of any kind by name.
        /// </summary>
        public static bool RemoveUserFromGroup(string username, string groupName)
        {
            try
            {
                using (UserPrincipal user = GetLocalUser(username))
                {
                    if (user != null)
                    {
                        using (GroupPrincipal group = GetLocalGroup(groupName))
                        {
                            if (group != null)
                            {
                                // The result of Remove is not checked, so a true return means the
                                // group was saved, not that the user had been a member before.
                                group.Members.Remove(user);
                                group.Save();
                                Log.LogMessage("Successfully removed user '{0}' from the '{1}' group.", user.Name, group.Name);
                                return true;
                            }
                            else
                                Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                        }
                    }
                    else
                        Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to remove user '{0}' from the '{1}' group.", username, groupName);
            }
            return false;
        }

        /// <summary>
        /// Removes the first member, of any kind (user, group, local or domain), whose Name matches
        /// memberName according to EqualsIgnoreCase. It returns false with a warning when the group
        /// is missing or no member matches.
        /// </summary>
        public static bool RemoveGroupMember(string memberName, string groupName)
        {
            try
            {
                using (GroupPrincipal group = GetLocalGroup(groupName))
                {
                    if (group != null)
                    {
                        // Cast<Principal> enumerates the group's direct members, and
                        // FirstOrDefault stops at the first match, so only one member is removed
                        // even if several share the name.
                        var groupMember = group.Members.Cast<Principal>().FirstOrDefault(p => p.Name.EqualsIgnoreCase(memberName));
                        if (groupMember != null)
                        {
                            group.Members.Remove(groupMember);
                            group.Save();
                            Log.LogMessage("Successfully removed user '{0}' from the '{1}' group.", memberName, group.Name);
                            return true;
                        }
                        else
                            Log.LogWarning("'{0}' does not seem to be a member of the '{1}' group.", memberName, group.Name);
                    }
                    else
                        Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to remove '{0}' from the '{1}' group.", memberName, groupName);
            }
            return false;
        }

        /// <summary>
        /// Lists every local group using the same Name = "*" query-by-example search as the user
        /// enumeration. It returns null only after an exception.
        /// </summary>
        public static List<Principal> EnumerateLocalGroups()
        {
            try
            {
                PrincipalSearcher groups = new PrincipalSearcher(new GroupPrincipal(new PrincipalContext(ContextType.Machine)) { Name = "*" });
                PrincipalSearchResult<Principal> allLocalGroups = groups.FindAll();

                if (allLocalGroups != null)
                {
                    Log.LogMessage("Successfully enumerated all local groups.");
                    // ToList runs the search and copies the groups, so the caller gets a list that
                    // is fully enumerated inside the try.
                    return allLocalGroups.ToList();
                }
                else
                    Log.LogError("Failed to find any local groups.");
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate local groups.");
            }
            return null;
        }

        /// <summary>
        /// Returns false for a missing group and for a lookup failure as well as for an empty
        /// group, so false alone does not show that the group exists.
        /// </summary>
        public static bool GroupHasMembers(string groupName)
        {
            try
            {
                // Members holds only direct members, so a group that contains an empty nested
                // group still counts as having members.
                GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), groupName);
                if (group != null)
                    return group.Members.Count > 0;
                else
                    Log.LogError("Failed to find local group \"{0}\".", groupName);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate group members.");
            }
            return false;
        }

        /// <summary>
        /// Returns the group's direct members of every kind, including groups and domain accounts,
        /// without expanding nested groups. Null means the group was not found or an exception was
        /// caught.
        /// </summary>
        public static List<Principal> EnumerateGroupMembers(string groupName)
        {
            try
            {
                GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), groupName);
                if (group != null)
                    return group.Members.Cast<Principal>().ToList();
                else
                    Log.LogError("Failed to find local group \"{0}\".", groupName);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate group members.");
            }
            return null;
        }

        /// <summary>
        /// Same as EnumerateGroupMembers, but the group is found by SID string through
        /// IdentityType.Sid rather than by name.
        /// </summary>
        public static List<Principal> EnumerateGroupMembersBySid(string sidString)
        {
            try
            {
                GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sidString);
                if (group != null)
                    return group.Members.Cast<Principal>().ToList();
                else
                    Log.LogError("Failed to find local group \"{0}\".", sidString);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to enumerate group members.");
            }
            return null;
        }

        /// <summary>
        /// The string overload of FindByIdentity accepts any identity form the library recognises,
        /// such as a name or a SID string. Null is returned both when nothing matches and after a
        /// logged exception.
        /// </summary>
        public static GroupPrincipal GetLocalGroup(string name)
        {
            try
            {
                return GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), name);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to find local group '{0}'.", name);
            }
            return null;
        }

        /// <summary>
        /// Looks the group up by SID, passing the identifier's string form from Value to an
        /// IdentityType.Sid search.
        /// </summary>
        public static GroupPrincipal GetLocalGroup(SecurityIdentifier groupSid)
        {
            try
            {
                return GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, groupSid.Value);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to find local group with SID '{0}'.", groupSid.Value);
            }
            return null;
        }

        /// <summary>
        /// Unlike LocalUserExists, this goes through GetLocalGroup, so a lookup exception is logged
        /// and reported as false instead of propagating.
        /// </summary>
        public static bool LocalGroupExists(string name)
        {
            using (GroupPrincipal group = GetLocalGroup(name))
                return group != null;
        }

        /// <summary>
        /// Creates a local group only when none with that name exists. An existing group gives
        /// false with a warning, while a new group gives true after Save.
        /// </summary>
        public static bool CreateLocalGroup(string name, string description = null)
        {
            // Declared outside the try so the finally block can dispose whichever principal was
            // assigned: the existing group that was found, or the newly created one.
            GroupPrincipal group = null;
            try
            {
                using (PrincipalContext target = new PrincipalContext(ContextType.Machine))
                {
                    group = GroupPrincipal.FindByIdentity(target, name);
                    if (group == null)
                    {
                        // The new group is built on the same context the existence check used, so
                        // check and creation target one store.
                        group = new GroupPrincipal(target, name);

                        if (!description.IsEmpty())
                            group.Description = description;

                        group.Save();
                        Log.LogMessage("Successfully created local group '{0}'.", group.Name);
                        return true;
                    }
                    else
                        Log.LogWarning("Local group '{0}' already exists.", group.Name);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to create local group '{0}'.", name);
            }
            finally
            {
                // The finally runs after the return true above as well, so the created group
                // object is disposed on success too.
                if (group != null)
                    group.Dispose();
            }
            return false;
        }

        public static bool DeleteLocalGroup(string name)
        {
            try
            {
                // The group is looked up and deleted in one step; Delete removes it from the store
                // without a separate Save.
                using (GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), name))
                {
                    if (group != null)
                    {
                        group.Delete();
                        Log.LogMessage("Successfully deleted local group '{0}'.", name);
                        return true;
                    }
                    else
                        Log.LogError("The '{0}' group does not seem to exist on the local machine.", name);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to delete local group '{0}'.", name);
            }
            return false;
        }

        /// <summary>
        /// Nests the local group found by the name "Administrators" into the target local group. It
        /// returns true only when the membership was newly added; an existing membership gives
        /// false with a warning.
        /// </summary>
        public static bool AddBuiltinAdminsToLocalGroup(string targetGroupName)
        {
            try
            {
                using (PrincipalContext machine = new PrincipalContext(ContextType.Machine))
                {
                    // The target group is resolved first, so a missing target fails with an error
                    // before the Administrators group is looked up.
                    using (GroupPrincipal targetGroup = GroupPrincipal.FindByIdentity(machine, targetGroupName))
                    {
                        if (targetGroup != null)
                        {
                            using (GroupPrincipal builtInAdmins = GroupPrincipal.FindByIdentity(machine, "Administrators"))
                            {
                                if (builtInAdmins != null)
                                {
                                    // The Contains check avoids adding a member twice, which would
                                    // otherwise reach the catch as an exception.
                                    if (!targetGroup.Members.Contains(builtInAdmins))
                                    {
                                        targetGroup.Members.Add(builtInAdmins);
                                        targetGroup.Save();
                                        Log.LogMessage("Successfully added built-in '{0}' as member of '{1}'.", builtInAdmins.Name, targetGroup.Name);
                                        return true;
                                    }
                                    else
                                        Log.LogWarning("Built-in '{0}' is already a member of '{1}'.", builtInAdmins.Name, targetGroup.Name);
                                }
                                else
                                    Log.LogWarning("Unable to locate the built-in 'Administrators' group on the local machine.");
                            }
                        }
                        else
                            Log.LogError("The '{0}' group does not seem to exist on the local machine.", targetGroupName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to add built-in 'Administrators' as member of '{0}'.", targetGroupName);
            }
            return false;
        }

        /// <summary>
        /// Resolves a principal by the SID value in sid.UID. The domain argument picks the store:
        /// the machine store when IsEmpty reports it empty, otherwise the named domain. isGroup
        /// picks a group or a user search. The result is typed as Principal and is null when
        /// nothing matches or an exception was caught.
        /// </summary>
        public static Principal GetPrincipal(TzSecurityId sid, string domain = "", bool isGroup = false)
        {
            try
            {
                if (domain.IsEmpty())
                {
                    if (isGroup)
                    {
                        // With isGroup set, only groups are searched, so a user SID passed here
                        // gives null rather than a user.
                        GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sid.UID);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sid.UID);
                        if (user != null)
                            return user;
                    }
                }
                else
                {
                    if (isGroup)
                    {
                        // Constructing a domain context for the named domain can throw when the
                        // domain cannot be reached; that ends in the catch and a null result.
                        GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sid.UID);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sid.UID);
                        if (user != null)
                            return user;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to locate local groups.");
            }
            return null;
        }

        /// <summary>
        /// Same lookup as the TzSecurityId overload, but it takes the SID as a string. Domain has
        /// no default here, so callers must pass it explicitly, even for a machine lookup. For
        /// example, ("some SID", "", true) searches the machine store for a group with that SID.
        /// </summary>
        public static Principal GetPrincipal(string sidString, string domain, bool isGroup = false)
        {
            try
            {
                if (domain.IsEmpty())
                {
                    if (isGroup)
                    {
                        GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sidString);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sidString);
                        if (user != null)
                            return user;
                    }
                }
                else
                {
                    if (isGroup)
                    {
                        GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sidString);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sidString);
                        if (user != null)
                            return user;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true, "Failed to locate local groups.");
            }
            // Reached when the lookup found nothing or after a logged exception, so null covers
            // both cases.
            return null;
        }
    }
}
