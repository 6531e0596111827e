/*
 * Authorizes WCF calls and seeds the access control database with roles and privileges for three
 * local groups. CheckAccessCore admits an authenticated LocalSystem caller outright. Any other
 * caller is admitted only when a system-issued claim set holds an allowed-operation claim whose
 * resource equals the message's Action header. Initialize is called separately and makes sure the
 * built-in Administrators group and two product groups exist as roles with privilege rows. Missing
 * privilege sets get defaults; existing sets for the two administrator groups only have
 * ChangeBrimelioManagerSettings written. Initialize reports success as a Boolean and logs failures
 * instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.Linq;
using System.ServiceModel;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.AccessControl
{
    public class TzServiceAuthManager : ServiceAuthorizationManager
    {
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            // Only a matching allowed-operation claim turns this true.
            Boolean authorized = false;

            // check for LocalSystem identity to allow BITS service impersonation
            if (operationContext.ServiceSecurityContext.WindowsIdentity != null && 
                operationContext.ServiceSecurityContext.WindowsIdentity.IsAuthenticated &&
                operationContext.ServiceSecurityContext.WindowsIdentity.IsSystem)
            {
                return true;
            }

            // the operation being invoked
            String operation = operationContext.RequestContext.RequestMessage.Headers.Action;

            // Claim sets are checked in order, and the first claim whose resource equals the
            // request's Action returns true at once. If no claim in any set matches, the call is
            // denied.
            foreach (ClaimSet cs in operationContext.ServiceSecurityContext.AuthorizationContext.ClaimSets)
            {
                // iterate over custom claims sets with our own unique ClaimSet.System
                if (cs.Issuer == ClaimSet.System)
                {
                    // enumerate the claims that contain allowed operations
                    foreach (Claim claim in cs.FindClaims("http://telvenia.com/Brimelio.Manager.Remoting/claims/allowedoperation", Rights.PossessProperty))
                    {
                        // The comparison is exact and case-sensitive, on the claim resource's
                        // ToString text against the Action header string.
                        if (operation == claim.Resource.ToString())
                        {
                            return authorized = true;
                        }
                    }

                    foreach (Claim c in cs)
                    {
                        String s = c.Resource.ToString();
                    }
                }
                else if (cs.Issuer == ClaimSet.Windows)
                {
                    // iterate over windows claims that support selected windows groups
                    foreach (Claim c in cs)
                    {
                        String s = c.Resource.ToString();
                    }
                }
            }

            return authorized;
        }

        /// <summary>
        /// Acts only on a non-null SID that already has a privilege set. It writes just the
        /// ADMIN_PRIVILEGE_UPDATES entries under group 0, so an existing installation gains
        /// ChangeBrimelioManagerSettings without its set being rebuilt from defaults.
        /// </summary>
        private static void EnsureAdminPrivileges(TzSecurityId sid, string roleName)
        {
            if (sid == null || !DAOAccessControl.PrivilegeSetExists(sid))
            {
                return;
            }

            DAOAccessControl.InsertOrUpdatePrivileges(sid, 0, ADMIN_PRIVILEGE_UPDATES);
            // The log lists the privilege names written, for example
            // "ChangeBrimelioManagerSettings".
            ServerLog.LogDebug("Ensured Administrator privileges for {0}: {1}", roleName, String.Join(", ", ADMIN_PRIVILEGE_UPDATES.Select(p => p.Key)));
        }

        /// <summary>
        /// Pairs every Privilege value with true, except AdministerTokens and GlobalSuperUser,
        /// which are stored as false. Because Select is deferred, the pairs are rebuilt on each
        /// ToArray call, and new enum values are granted automatically.
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<Privilege, Boolean>> DEFAULT_ADMIN_PRIVILEGES =
            EnumHelper.GetValues<Privilege>().Cast<Privilege>().Select(p =>
                new KeyValuePair<Privilege, Boolean>(p, p != Privilege.AdministerTokens && p != Privilege.GlobalSuperUser));

        /// <summary>
        /// Privileges forced on for administrator groups whose privilege set already exists. An
        /// entry added here is written on the next Initialize for both administrator groups.
        /// </summary>
        private static readonly KeyValuePair<Privilege, Boolean>[] ADMIN_PRIVILEGE_UPDATES =
        {
            new KeyValuePair<Privilege, Boolean>(Privilege.ChangeBrimelioManagerSettings, true)
        };

        /// <summary>
        /// The groups are processed in order: Administrators, then the administrators product
        /// group, then technicians. Any exception skips the remaining groups, is logged, and makes
        /// the method return false. The completion message is logged in every case.
        /// </summary>
        public static Boolean Initialize()
        {
            try
            {
                ServerLog.LogDebug("Initializing authorization manager...");

                // The built-in Administrators group is found by the SID from AccessControlTool,
                // not by name. The group object is disposed after use.
                using (var administratorsGroup = LocalAccountHelper.GetLocalGroup(AccessControlTool.LocalAdminGroupSid.UID))
                {
                    // If the lookup returns null, this group is skipped without error and the next
                    // group is still processed.
                    if (administratorsGroup != null)
                    {
                        // This SID keys both the role row and the privilege rows.
                        var administratorsSid = new TzSecurityId(administratorsGroup.Sid.Value);

                        // Role and privileges are checked separately. A role that already exists
                        // without privileges still gets its defaults, and a privilege set without
                        // a role still gets its role.
                        if (!DAOAccessControl.RoleExists(administratorsSid))
                        {
                            // add the Administrators group to the access control database
                            ServerLog.LogWarning("Adding group role for {0}...", administratorsGroup.Name);

                            DAOAccessControl.InsertOrUpdateRole(new AccessRole(administratorsGroup));
                        }
                        if (!DAOAccessControl.PrivilegeSetExists(administratorsSid))
                        {
                            // set default privileges for Administrators group
                            ServerLog.LogWarning("Adding default privileges for {0}...", administratorsGroup.Name);

                            // Group 0 is used for every privilege write in Initialize; ToArray
                            // materializes the lazy default pairs.
                            DAOAccessControl.InsertOrUpdatePrivileges(
                                administratorsSid,
                                0,
                                DEFAULT_ADMIN_PRIVILEGES.ToArray());
                        }
                        else
                        {
                            // An existing set is not reset to defaults; only
                            // ADMIN_PRIVILEGE_UPDATES is written.
                            EnsureAdminPrivileges(administratorsSid, administratorsGroup.Name);
                        }
                    }
                }

                // The product group is created locally if it is absent, then read back and handled
                // the same way as Administrators, except that it is looked up by name.
                if (!LocalAccountHelper.LocalGroupExists("telveNia Manager Administrators"))
                {
                    LocalAccountHelper.CreateLocalGroup("telveNia Manager Administrators", "telveNia Manager administrative users group");
                }
                // The null check skips the group if the lookup still returns nothing.
                using (var mgrUsersGroup = LocalAccountHelper.GetLocalGroup("telveNia Manager Administrators"))
                {
                    if (mgrUsersGroup != null)
                    {
                        var mgrUsersSid = new TzSecurityId(mgrUsersGroup.Sid.Value);

                        if (!DAOAccessControl.RoleExists(mgrUsersSid))
                        {
                            // add the telveNia Manager Administrators group to the access control database
                            ServerLog.LogWarning("Adding group role for {0}...", "telveNia Manager Administrators");

                            DAOAccessControl.InsertOrUpdateRole(new AccessRole(mgrUsersGroup));
                        }
                        if (!DAOAccessControl.PrivilegeSetExists(mgrUsersSid))
                        {
                            // set default privileges for Administrators group
                            ServerLog.LogWarning("Adding default privileges for {0}...", "telveNia Manager Administrators");

                            DAOAccessControl.InsertOrUpdatePrivileges(
                                mgrUsersSid,
                                0,
                                DEFAULT_ADMIN_PRIVILEGES.ToArray());
                        }
                        else
                        {
                            EnsureAdminPrivileges(mgrUsersSid, "telveNia Manager Administrators");
                        }
                    }
                }

                // The technicians group is created if absent, just like the administrators product
                // group.
                if (!LocalAccountHelper.LocalGroupExists("telveNia Manager Technicians"))
                {
                    LocalAccountHelper.CreateLocalGroup("telveNia Manager Technicians", "telveNia Manager technician users group");
                }
                using (var mgrTechniciansGroup = LocalAccountHelper.GetLocalGroup("telveNia Manager Technicians"))
                {
                    if (mgrTechniciansGroup != null)
                    {
                        var mgrTechniciansSid = new TzSecurityId(mgrTechniciansGroup.Sid.Value);

                        if (!DAOAccessControl.RoleExists(mgrTechniciansSid))
                        {
                            // add the telveNia Manager Technicians group to the access control database
                            ServerLog.LogWarning("Adding group role for {0}...", "telveNia Manager Technicians");

                            DAOAccessControl.InsertOrUpdateRole(new AccessRole(mgrTechniciansGroup));
                        }
                        // Unlike the administrator groups, an existing technician set has no else
                        // branch. Technicians therefore get ChangeBrimelioManagerSettings only
                        // when their set is first created.
                        if (!DAOAccessControl.PrivilegeSetExists(mgrTechniciansSid))
                        {
                            // set default privileges for Technicians group
                            ServerLog.LogWarning("Adding default privileges for {0}...", "telveNia Manager Technicians");

                            // An explicit list rather than one derived from the enum, so a new
                            // Privilege value is left out of the technicians' set unless it is
                            // added here. Each privilege is named once: its other names (PoweroffTerminal
                            // beside RestartTerminal, and the like) would write its column twice.
                            DAOAccessControl.InsertOrUpdatePrivileges(mgrTechniciansSid, 0,
                                new[]
                                    {
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessRemoteComputers, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ViewRecoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateRecoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditRecoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateRecoveryImage, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ViewManagerReports, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AddDiscoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateSmartGroups, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.OpenRemoteConsole, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.SynchronizeTerminal, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.RestartTerminal, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditAppliedPolicy, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ViewAppliedPolicy, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateAppliedPolicy, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.RemoveAppliedPolicy, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AddNewImage, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditImage, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteTask, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteAppliedPolicy, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteImage, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateRecoveryMedia, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditRecoveryMedia, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteRecoveryMedia, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateScanList, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteComputer, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateTerminalScanList, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditTerminalScanList, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ChangeBrimelioManagerSettings, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteTerminalScanList, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessDrive, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessApplications, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessControlPanel, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessPreferences, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessTaskbar, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AccessDesktop, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateTerminalTask, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.CreateRecoveryFTPServer, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditRecoveryFTPServer, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteRecoveryFTPServer, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AttachGroupMembers, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AttachImage, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AttachPolicy, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AttachRecoveryTask, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AttachTerminalTask, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.PolicyEditorSuperUser, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ViewRecoveryMedia, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DisplayAuthentication, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.RecoveryTaskSuperUser, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AddTerminalRecoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.EditTerminalRecoveryTask, true),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.DeleteTerminalRecoveryTask, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ManageDaylightSaving, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.BITSbypass, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.ManageNetworkPrinters, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.AdministerTokens, false),
                                        new KeyValuePair<Privilege, Boolean>(Privilege.GlobalSuperUser, false)
                                    });
                        }
                    }

                }

                // Reached only when all three groups were processed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged rather than rethrown, so the caller sees only the false
                // result.
                ServerLog.LogException(ex);
                return false;
            }
            finally
            {
                ServerLog.LogDebug("Initializing authorization manager complete.");
            }
        }
    }
}
