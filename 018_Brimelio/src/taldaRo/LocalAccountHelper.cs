using System;
using System.Linq;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using Brimelio.Manager.Logging;

namespace taldaRo
{
    /// <summary>
    /// Static helpers for local and domain accounts. Each public method catches every exception,
    /// logs it and reports failure as false or null instead of throwing, so callers must check the
    /// return value.
    /// </summary>
    public class LocalAccountHelper
    {

        /// <summary>
        /// Removes a member from the specified group.
        /// </summary>
        /// <param name="memberName">The name of the member to remove.</param>
        /// <param name="groupName">The name of the group.</param>
        /// <returns>A Boolean value indicating if the method succeeded or not.</returns>
        public static Boolean RemoveGroupMember(string memberName, string groupName)
        {
            // Declared outside the try so the finally block can dispose the group whether the
            // lookup, the removal or the save throws.
            GroupPrincipal group = null;

            try
            {
                // Get the group and the member in question
                group = LocalAccountHelper.GetLocalGroup(groupName);
                if (group != null)
                {
                    // Members are matched by Name, not SAM account name or SID, ignoring case. The
                    // first match wins, so if two members share a display name, only the first is
                    // removed.
                    Principal member = group.Members.Cast<Principal>().FirstOrDefault(p => p.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase));
                    if (member != null)
                    {
                        // Remove the user and save back the group
                        group.Members.Remove(member);
                        // Removing from Members only changes the in-memory collection. The store
                        // is not changed until Save runs, and a failure here goes to the catch and
                        // returns false.
                        group.Save();
                        Log.LogMessage("Successfully removed user '{0}' from the '{1}' group.", memberName, group.Name);
                        return true;
                    }
                    else
                    {
                        // The user is not a member or couldn't be found
                        Log.LogWarning("'{0}' does not seem to be a member of the '{1}' group.", memberName, group.Name);
                    }
                }
                else
                {
                    Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to remove '{0}' from the '{1}' group.", memberName, groupName);
            }
            finally
            {
                if (group != null)
                    group.Dispose();
            }

            // Reached when the group or member is missing or an exception was logged. False does
            // not say which of these happened.
            return false;
        }

        /// <summary>
        /// Enumerates all local groups on the machine.
        /// </summary>
        /// <returns>A list of all local groups on the machine.</returns>
        public static List<Principal> EnumerateLocalGroups()
        {
            // Returns null, never an empty list, both on failure and when the searcher gives back
            // no result object.
            try
            {
                // Start by finding all local groups
                var context = new PrincipalContext(ContextType.Machine);
                // The query-by-example principal with Name "*" matches every group on the machine.
                // The context is not disposed here, because the returned principals still belong
                // to it.
                PrincipalSearcher searcher = new PrincipalSearcher(new GroupPrincipal(context) { Name = "*" });
                PrincipalSearchResult<Principal> results = searcher.FindAll();
                if (results != null)
                {
                    Log.LogMessage("Successfully enumerated all local groups.");
                    // ToList materialises the results before returning, so callers can enumerate
                    // the list after the searcher goes out of scope.
                    return results.ToList();
                }
                else
                    Log.LogError("Failed to find any local groups.");
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to enumerate local groups.");
            }

            return null;
        }
        /// <summary>
        /// Enumerates all the members of the specified group.
        /// </summary>
        /// <returns>A list of all members of the specified group.</returns>
        public static List<Principal> EnumerateGroupMembers(string groupName)
        {
            // Unlike GetLocalGroup, this looks the group up by identity in its own machine
            // context. A missing group and a thrown exception both end in null.
            try
            {
                // Start by finding the local group
                var context = new PrincipalContext(ContextType.Machine);
                GroupPrincipal group = GroupPrincipal.FindByIdentity(context, groupName);
                if (group != null)
                {
                    Log.LogMessage("Successfully enumerated all local groups.");
                    // Members can include principals from other stores, such as domain users.
                    // Every member is returned, not only local users.
                    return group.Members.Cast<Principal>().ToList();
                }
                else
                    Log.LogError("Failed to find any local groups.");
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to enumerate group members.");
            }

            return null;
        }

        /// <summary>
        /// Retrieves the group principal object for the specified group.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns>The GroupPrincipal object of the group, or null if it could not be found.</returns>
        public static GroupPrincipal GetLocalGroup(string name)
        {
            // Callers own the returned principal and must dispose it. RemoveGroupMember,
            // LocalGroupExists and RemoveUserFromGroup do so.
            try
            {
                // FindByIdentity returns null when no group matches. A lookup that throws also
                // yields null after logging, so null alone does not mean "does not exist".
                return GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), name);
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to find local group '{0}'.", name);
            }

            return null;
        }

        /// <summary>
        /// Determines if the specified group exists.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns>A Boolean value indicating if the group exists in the local active store.</returns>
        public static Boolean LocalGroupExists(string name)
        {
            // A lookup error is logged inside GetLocalGroup and reported here as "does not exist".
            using (GroupPrincipal group = LocalAccountHelper.GetLocalGroup(name))
                return (group != null);
        }

        /// <summary>
        /// Creates a new local group.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns>A Boolean value indicating if the local group was created successfully.</returns>
        public static bool CreateLocalGroup(string name, string description = null)
        {
            // Declared outside the try so the finally block can dispose the found or new group on
            // every path.
            GroupPrincipal group = null;

            try
            {
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    // Create the local group if it doesn't exist
                    group = GroupPrincipal.FindByIdentity(context, name);
                    if (group == null)
                    {
                        group = new GroupPrincipal(context, name);
                        // An empty description is skipped rather than written, so the group is
                        // saved with no description set.
                        if (!String.IsNullOrEmpty(description))
                            group.Description = description;

                        // The group exists in the local store only once Save succeeds. If Save
                        // throws, the catch logs the error and false is returned.
                        group.Save();
                        Log.LogMessage("Successfully created local group '{0}'.", group.Name);
                        return true;
                    }

                    Log.LogWarning("Local group '{0}' already exists.", group.Name);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to create local group '{0}'.", name);
            }
            finally
            {
                if (group != null)
                    group.Dispose();
            }

            return false;
        }

        /// <summary>
        /// Deletes the specified local group.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns>A Boolean value indicating if the group was deleted successfully.</returns>
        public static bool DeleteLocalGroup(string name)
        {
            try
            {
                // The name passed in is used for the log message after Delete. A missing group is
                // logged as an error and returns false.
                using (GroupPrincipal group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), name))
                {
                    if (group != null)
                    {
                        group.Delete();
                        Log.LogMessage("Successfully deleted local group '{0}'.", name);
                        return true;
                    }
                    Log.LogError("The '{0}' group does not seem to exist on the local machine.", name);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to delete local group '{0}'.", name);
            }

            return false;
        }

        /// <summary>
        /// Tries to add the 'Windows built-in' Administrators group to the specified local group.
        /// </summary>
        /// <param name="targetGroupName">The name of the group the 'Administrators group should be added to.</param>
        /// <returns>A Boolean value indicating if the call was successful or not.</returns>
        public static bool AddBuiltinAdminsToLocalGroup(string targetGroupName)
        {
            try
            {
                // One machine context is shared by both lookups, so the built-in group and the
                // target group come from the same store.
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    // Find the target group
                    using (GroupPrincipal targetGroup = GroupPrincipal.FindByIdentity(context, targetGroupName))
                    {
                        if (targetGroup != null)
                        {
                            // Find the built-in admins group
                            using (GroupPrincipal builtinAdmins = GroupPrincipal.FindByIdentity(context, "Administrators"))
                            {
                                if (builtinAdmins != null)
                                {
                                    // Membership is checked first, so adding an existing member
                                    // gives a warning and false rather than an exception from
                                    // Save.
                                    if (!targetGroup.Members.Contains(builtinAdmins))
                                    {
                                        targetGroup.Members.Add(builtinAdmins);
                                        targetGroup.Save();
                                        Log.LogMessage("Successfully added built-in '{0}' as member of '{1}'.", builtinAdmins.Name, targetGroup.Name);
                                        return true;
                                    }
                                    else
                                        Log.LogWarning("Built-in '{0}' is already a member of '{1}'.", builtinAdmins.Name, targetGroup.Name);
                                }
                                else
                                    Log.LogWarning("Unable to locate the built-in 'Administrators' group on the local machine.");
                            }
                        }
                        else
                        {
                            Log.LogError("The '{0}' group does not seem to exist on the local machine.", targetGroupName);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to add built-in 'Administrators' as member of '{0}'.", targetGroupName);
            }

            return false;
        }

        /// <summary>
        /// Determines if a local user with the specified name exists.
        /// </summary>
        /// <param name="username">The name of the user.</param>
        /// <returns>A Boolean value indicating if the user exists on the local machine or not.</returns>
        public static Boolean LocalUserExists(string username)
        {
            // Unlike GetLocalUser, there is no try/catch here, so lookup exceptions reach the
            // caller.
            using (UserPrincipal user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), username))
                return (user != null);
        }

        /// <summary>
        /// Retrieves the user principal of the specified user.
        /// </summary>
        /// <param name="uName">The name of the user to retrieve.</param>
        /// <returns>A UserPrincipal object.</returns>
        public static UserPrincipal GetLocalUser(string uName, string uPass = "")
        {
            // The uPass argument is never read, and the lookup is by name only. The caller owns
            // and must dispose the result.
            try
            {
                return UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), uName);
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to find local user '{0}'.", uName);
            }

            return null;
        }
        /// <summary>
        /// Retrieves the user principal of the specified domain user.
        /// </summary>
        /// <param name="uName">The name of the domain user to retrieve.</param>
        /// <returns>A UserPrincipal object.</returns>
        public static UserPrincipal GetDomainUser(string dName, string uName)
        {
            // The domain context is not disposed here, because the returned user still depends on
            // it.
            try
            {
                var c = new PrincipalContext(ContextType.Domain, dName);
                var user = UserPrincipal.FindByIdentity(c, uName);
                return user;
            }
            catch (System.Exception e)
            {
                // The log text says "local user" even though this lookup is against the domain.
                Log.LogException(e, true, "Failed to find local user '{0}'.", uName);
            }

            return null;
        }

        /// <summary>
        /// Retrieves the user principal of the user of the specified principal context.
        /// </summary>
        /// <param name="pc">The principal context whose user should be retrieved.</param>
        /// <returns>A UserPrincipal object.</returns>
        public static UserPrincipal GetUserPrincipal(PrincipalContext pc)
        {
            try
            {
                // The user is looked up by the context's own UserName, so a context built without
                // explicit credentials may have no name to search for.
                return UserPrincipal.FindByIdentity(pc, pc.UserName);
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to find local user for the principle context.");
            }

            return null;
        }
        /// <summary>
        /// Gets the Security identifier of the specified domain.
        /// </summary>
        /// <param name="domain">The name of the domain.</param>
        /// <returns>Returns a SecurityIdentifier object.</returns>
        public SecurityIdentifier GetDomainSecurityIdentifier(string domain)
        {
            // This is an instance method, unlike the rest of the class. No exceptions are caught,
            // so bind or cast failures reach the caller.
            var  connectionPrefix = "LDAP://" + domain;
            var entry = new System.DirectoryServices.DirectoryEntry(connectionPrefix);
            byte[] sid = (byte[])entry.Properties["objectSid"].Value;
            // The SID bytes are parsed from offset 0, which is the start of the binary form.
            SecurityIdentifier sidObj = new SecurityIdentifier(sid, OffsetBinaryFormStartingIndex);
            return sidObj;
        }
        /// <summary>
        /// Enumerates all the local users on the machine or the local members of
        /// the specified group.
        /// </summary>
        /// <param name="groupName">The group to enumerate (if the user doesn't want all users).</param>
        /// <returns>A list of all local users in the specified scope.</returns>
        public static List<Principal> EnumerateLocalUsers(string groupName = null)
        {
            // With no group name, every local user is returned. Otherwise only group members that
            // are also local users are returned.
            try
            {
                // Start by finding all local users
                var context = new PrincipalContext(ContextType.Machine);
                // All local users are fetched first so that group members can be filtered against
                // this set.
                PrincipalSearcher searcher = new PrincipalSearcher(new UserPrincipal(context) { Name = "*" });
                PrincipalSearchResult<Principal> allLocalUsers = searcher.FindAll();
                if (String.IsNullOrEmpty(groupName))
                {
                    Log.LogMessage("Successfully enumerated all local users.");
                    return allLocalUsers.ToList();
                }
                else
                {
                    // Enumerate local group members, if that's what we were asked to do
                    var group = GroupPrincipal.FindByIdentity(context, groupName);
                    if (group != null)
                    {
                        // Contains compares principals against the search results, which drops
                        // domain members from the list.
                        var groupMembers = group.Members.Where(m => allLocalUsers.Contains(m));
                        // Where never returns null, so this check always passes. A group with no
                        // local members gives an empty list.
                        if (groupMembers != null)
                        {
                            Log.LogMessage("Successfully enumerated all the members of the '{0}' group.", group.Name);
                            return groupMembers.ToList();
                        }
                        else
                            Log.LogWarning("The '{0}' group does not seem to have any local user members.", group.Name);
                    }
                    else
                    {
                        Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (!String.IsNullOrEmpty(groupName))
                    Log.LogException(e, true, "Failed to enumerate local user members of the '{0}' group.", groupName);
                else
                    Log.LogException(e, true, "Failed to enumerate all local users.");
            }

            return null;
        }
        /// <summary>
        /// Determines if a local user exists in the specified group.
        /// </summary>
        /// <param name="groupName">The name of the group.</param>
        /// <param name="username">The username to search for.</param>
        /// <returns>A Boolean value indicating if the user is a member of the group.</returns>
        public static Boolean GroupContainsUser(string groupName, string username)
        {
            // Returns true only when the named user is a local member of the group. An empty group
            // name always returns false.
            try
            {
                // Start by finding all local users
                var context = new PrincipalContext(ContextType.Machine);
                PrincipalSearcher searcher = new PrincipalSearcher(new UserPrincipal(context) { Name = "*" });
                PrincipalSearchResult<Principal> allLocalUsers = searcher.FindAll();

                // Enumerate local group members, if that's what we were asked to do
                if (String.IsNullOrEmpty(groupName))
                {
                    Log.LogMessage("Successfully enumerated all local users.");
                }
                else
                {
                    var group = GroupPrincipal.FindByIdentity(context, groupName);
                    if (group != null)
                    {
                        // The user is looked up in the group's own context, which is the machine
                        // context, so a user of the same name on a domain is not matched.
                        var user = UserPrincipal.FindByIdentity(group.Context, username);
                        var groupMembers = group.Members.Where(m => allLocalUsers.Contains(m));
                        if (groupMembers != null)
                        {
                            Log.LogMessage("Successfully enumerated all the members of the '{0}' group.", group.Name);
                            if (user != null && groupMembers.Contains(user))
                                return true;
                        }
                        else
                            Log.LogWarning("The '{0}' group does not seem to have any local user members.", group.Name);
                    }
                    else
                    {
                        Log.LogWarning("The '{0}' group does not seem to exist on the local machine.", groupName);
                    }
                }
            }
            catch (System.Exception e)
            {
                if (!String.IsNullOrEmpty(groupName))
                    Log.LogException(e, true, "Failed to enumerate local user members of the '{0}' group.", groupName);
                else
                    Log.LogException(e, true, "Failed to enumerate all local users.");
            }

            return false;
        }


        /// <summary>
        /// Creates a local user with the specified username and password.
        /// </summary>
        /// <param name="username">The name of the new user.</param>
        /// <param name="password">The new user's password.</param>
        /// <param name="description">The user's description (informational only.</param>
        /// <returns>A Boolean value indicating if the local user was created successfully.</returns>
        public static bool CreateLocalUser(String username, String password, string description = null)
        {

            // The user is created enabled (true) with the given password. Password policy failures
            // surface from Save as exceptions.
            try
            {
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    using (UserPrincipal user = new UserPrincipal(context, username, password, true))
                    {
                        // A constructor never yields null, so this branch always runs.
                        if (user != null)
                        {
                            if (!String.IsNullOrEmpty(description))
                                user.Description = description;

                            // The user must be saved before being added to a group, because an
                            // unsaved principal cannot be a member.
                            user.Save();
                            Log.LogMessage("Successfully created the user '{0}'.", user.Name);

                            // After the user is saved, a failure while adding it to "Users" goes
                            // to the catch and returns false, even though the user already exists.
                            using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, "Users"))
                            {
                                if (group != null)
                                {
                                    // Add the user to the 'Users' group 
                                    group.Members.Add(user);
                                    group.Save();
                                    Log.LogMessage("Successfully added the user '{0}' to the 'Users' group.", user.Name);
                                }
                                else
                                    Log.LogWarning("The 'Users' group does not seem to exist on the local machine.");
                            }

                            // Return True (assuming we at least created the user - add to group didn't throw)
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to add the user '{0}'.", username);
            }

            return false;
        }

        /// <summary>
        /// Deletes the specified local user.
        /// </summary>
        /// <param name="username">The name of the user to delete.</param>
        /// <returns>A Boolean value indicating if the user was deleted successfully.</returns>
        public static Boolean DeleteLocalUser(String username)
        {
            try
            {
                // Lookup errors are swallowed in GetLocalUser and show up here as a missing user.
                using (UserPrincipal user = LocalAccountHelper.GetLocalUser(username))
                {
                    if (user != null)
                    {
                        user.Delete();
                        Log.LogMessage("Successfully deleted the user '{0}'.", username);
                        return true;
                    }
                    else
                        Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to delete the user '{0}'.", username);
            }

            return false;
        }

        /// <summary>
        /// Sets the specified user's password.
        /// </summary>
        /// <param name="username">The name of the user whose password should be set.</param>
        /// <param name="password">The user's new password.</param>
        /// <returns>A Boolean value indicating if the password was set successfully.</returns>
        public static Boolean SetUserPassword(String username, String password)
        {
            try
            {
                using (UserPrincipal user = LocalAccountHelper.GetLocalUser(username))
                {
                    if (user != null)
                    {
                        // The new password is set first and persisted by Save. Policy rejections
                        // throw and are logged.
                        user.SetPassword(password);
                        user.Save();
                        Log.LogMessage("Successfully set the password for the user '{0}'.", user.Name);
                        return true;
                    }
                    else
                        Log.LogWarning("The user '{0}' does not seem to exist on the local machine.", username);
                }
            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to set the password for the user '{0}'.", username);
            }

            return false;
        }

        /// <summary>
        /// Adds the specified user to the specified Windows local machine group.
        /// </summary>
        /// <param name="username">The name of the user to add to the specified group.</param>
        /// <param name="groupName">The name of the group to which the user will be added.</param>
        /// <returns>A Boolean value indicating if the user was successfully added to the specified group.</returns>
        public static Boolean AddUserToGroup(string username, String groupName)
        {
            try
            {
                // The user comes from GetLocalUser's own context, while the group comes from this
                // one. Both are machine contexts.
                using (var context = new PrincipalContext(ContextType.Machine))
                {
                    using (UserPrincipal user = LocalAccountHelper.GetLocalUser(username))
                    {
                        if (user != null)
                        {
                            using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, groupName))
                            {
                                if (group != null)
                                {
                                    // Add the user to the group and save
                                    group.Members.Add(user);
                                    // Adding a user who is already a member throws on Add or Save,
                                    // so this path returns false after logging.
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
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to add the user '{0}' to the '{1}' group.", username, groupName);
            }

            return false;
        }

        /// <summary>
        /// Adds the specified user to the specified Windows local machine group.
        /// </summary>
        /// <param name="user">The user principal to add to the specified group.</param>
        /// <param name="groupName">The name of the group to which the user will be added.</param>
        /// <returns>A Boolean value indicating if the user was successfully added to the specified group.</returns>
        public static Boolean AddUserPrincipalToGroup(UserPrincipal user, String groupName)
        {
            try
            {
                // The caller keeps ownership of user. It is not disposed here, and it may come
                // from a domain context.
                if (user != null)
                {
                    using (var context = new PrincipalContext(ContextType.Machine))
                    {
                        using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, groupName))
                        {
                            if (group != null)
                            {
                                // Add the user to the group and save
                                group.Members.Add(user);
                                group.Save();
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
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to add the user to the '{0}' group.", groupName);
            }

            return false;
        }

        /// <summary>
        /// Add's the specified domain user to the specified local Windows group.
        /// </summary>
        /// <param name="domainName">The name of the domain containing the user.</param>
        /// <param name="username">The name of the domain user to add to the group.</param>
        /// <param name="groupName">The name of the group that the user will be added to.</param>
        /// <returns>A Boolean value indicating if the user was successfully added to the specified group.</returns>
        public static Boolean AddDomainUserToGroup(string domainName, string username, String groupName)
        {
            try
            {
                using (var localContext = new PrincipalContext(ContextType.Machine))
                {
                    using (GroupPrincipal group = GroupPrincipal.FindByIdentity(localContext, groupName))
                    {
                        if (group != null)
                        {
                            using (var domainContext = new PrincipalContext(ContextType.Domain, domainName))
                            {
                                // A constructed context is never null, so an unreachable domain
                                // appears as an exception rather than this warning.
                                if (domainContext != null)
                                {
                                    // Here the domain user is matched by SAM account name only,
                                    // unlike the local lookups, which use FindByIdentity without
                                    // an identity type.
                                    using (UserPrincipal user = UserPrincipal.FindByIdentity(domainContext, IdentityType.SamAccountName, username))
                                    {
                                        if (user != null)
                                        {
                                            // Add the user to the group and save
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
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to add the user '{0}\\{1}' to the '{2}' group.", domainName, username, groupName);
            }

            return false;
        }

        /// <summary>
        /// Removes the specified user from the specified Windows local machine group.
        /// </summary>
        /// <param name="username">The name of the user to remove from the specified group.</param>
        /// <param name="groupName">The name of the group from which the user will be removed.</param>
        /// <returns>A Boolean value indicating if the user was successfully removed from the specified group.</returns>
        public static Boolean RemoveUserFromGroup(string username, String groupName)
        {
            try
            {
                using (UserPrincipal user = LocalAccountHelper.GetLocalUser(username))
                {
                    if (user != null)
                    {
                        using (GroupPrincipal group = LocalAccountHelper.GetLocalGroup(groupName))
                        {
                            if (group != null)
                            {
                                // Remove the user from the group and save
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
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to remove user '{0}' from the '{1}' group.", username, groupName);
            }

            return false;
        }

        /// <summary>
        /// Gets a SecurityPrincipal that matches the given SID and group argument.
        /// </summary>
        /// <param name="sid">SecurityIdentifier Object.</param>
        /// <param name="domain">The domain of the object.</param>
        /// <param name="isGroup">A bool indicating whether or not the SID represents a group</param>
        public static Principal GetPrincipal(System.Security.Principal.SecurityIdentifier sid, string domain = "", bool isGroup = false)
        {
            try
            {
                // Look up the principal by its SID
                if (!String.IsNullOrWhiteSpace(domain))
                {
                    if (isGroup)
                    {
                        // The domain contexts created inline are never disposed, because the
                        // returned principal keeps using them.
                        var group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sid.Value);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        var user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sid.Value);
                        if (user != null)
                            return user;
                    }
                }
                else
                {
                    if (isGroup)
                    {
                        var group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sid.Value);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        var user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sid.Value);
                        if (user != null)
                            return user;
                    }
                }

            }
            catch (System.Exception e)
            {
                // The same message is logged for both users and groups, and for domain and local
                // lookups alike.
                Log.LogException(e, true, "Failed to locate local groups.");
            }

            return null;
        }

        /// <summary>
        /// Gets a SecurityPrincipal that matches the given SID and group argument.
        /// </summary>
        /// <param name="sidString">SecurityIdentifier.Value.</param>
        /// <param name="domain">The domain of the object.</param>
        /// <param name="isGroup">A bool indicating whether or not the SID represents a group</param>
        public static Principal GetPrincipal(string sidString, string domain, bool isGroup = false)
        {
            try
            {
                // Look up the principal by its SID
                if (!String.IsNullOrWhiteSpace(domain))
                {
                    if (isGroup)
                    {
                        var group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sidString);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        var user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, domain), IdentityType.Sid, sidString);
                        if (user != null)
                            return user;
                    }
                }
                else
                {
                    if (isGroup)
                    {
                        var group = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sidString);
                        if (group != null)
                            return group;
                    }
                    else
                    {
                        var user = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), IdentityType.Sid, sidString);
                        if (user != null)
                            return user;
                    }
                }

            }
            catch (System.Exception e)
            {
                Log.LogException(e, true, "Failed to locate local groups.");
            }

            return null;
        }

        public LocalAccountHelper()
        {
        }

        /// <summary>
        /// The finalizer is empty. It does no cleanup, and all disposal happens inside the methods.
        /// </summary>
        ~LocalAccountHelper()
        {
        }

        private const int OffsetBinaryFormStartingIndex = 0;
    }
}
