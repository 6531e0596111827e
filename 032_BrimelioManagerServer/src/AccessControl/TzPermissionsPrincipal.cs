using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Toolkit;
using static Brimelio.Manager.Server.Data.DAOAccessControl;

namespace Brimelio.Manager.Server.AccessControl
{
	/// <summary>
	/// Windows principal that also carries the role SIDs found in access-control data, an
	/// administrator flag and a root group. Identity must be a WindowsIdentity.
	/// </summary>
	public class TzPermissionsPrincipal : IPrincipal
	{
		#region Instance properties
		/// <summary>
		/// Stays null if EnsureRoles fails, or if there is no identity and the caller is not
		/// SYSTEM. Roles then returns null, and the checks below treat null as no access.
		/// </summary>
		private HashSet<TzSecurityId> roles = null;

		protected bool isAdministrator = false;

		private static TzSecurityId GetSecurityId(WellKnownSidType type)
        {
			// A null domain SID works only for SIDs that are not domain-relative, like the two
			// built below.
			return new TzSecurityId(new SecurityIdentifier(type, null).Value);
        }
		public static readonly TzSecurityId LocalSystemSid = TzPermissionsPrincipal.GetSecurityId(WellKnownSidType.LocalSystemSid);
		public static readonly TzSecurityId LocalAdminsSid = TzPermissionsPrincipal.GetSecurityId(WellKnownSidType.BuiltinAdministratorsSid);


		/// <summary>
		/// Static, and every constructor replaces it, so all instances read the settings loaded by
		/// the newest principal.
		/// </summary>
		public static AccessControlSettings Settings { get; set; }

		/// <summary>
		/// Contains information about the user that the code is running under.
		/// </summary>
		public WindowsIdentity WindowsIdentity { get; protected set; }

		public IIdentity Identity
		{
			get => this.WindowsIdentity;
			// Any non-Windows identity is stored as null, and the WindowsPrincipal constructor
			// then throws ArgumentNullException.
			protected set => this.WindowsIdentity = value as WindowsIdentity;
		}

		/// <summary>
		/// Encapsulates a Microsoft Windows user.
		/// </summary>
		public WindowsPrincipal WindowsPrincipal { get; protected set; }

		/// <summary>
		/// Encapsulates authorized role-group roles of a Microsoft Windows user.
		/// </summary>
		public List<TzSecurityId> Roles => (this.roles == null) ? null : this.roles.ToList();

		/// <summary>
		/// role-group based authorization access control root group UUID.
		/// </summary>
		public Guid? RootUuid { get; set; }

		/// <summary>
		/// role-group based authorization access control root group UUID as a lower-case string.
		/// </summary>
		public string RootUuidString => !this.RootUuid.HasValue ? null : this.RootUuid.Value.ToString().ToLower();

		
		/// <summary>
		/// role-group based authorization access control root group ID.
		/// </summary>
		public int RootGroupId { get; set; }

		/// <summary>
		/// Gets if query should use user's explicit access restriction or not.
		/// </summary>
		public bool ShouldUseExplicitAccess =>
			(!this.IsMgrAdministrator && (TzPermissionsPrincipal.Settings?.ExplicitAccessOnly ?? false)) ? this.RootUuid.HasValue : false;




		/// <summary>
		/// Gets or sets the role-group ID to check for privileges.
		/// </summary>
		public int GroupId { get; set; }
		#endregion

		#region Instance constructors
		/// <summary>
		/// With groupId 0, HasAccess and HasPrivileges fall back to GroupId only when they are
		/// given a value of 0 or less.
		/// </summary>
		public TzPermissionsPrincipal(IIdentity identity, int groupId = 0)
		{
			if (identity == null) throw new ArgumentNullException(nameof(identity));

			Log.LogWarning("New Principal Instance: " + TzPermissionsPrincipalStore.GetCacheKey(identity, groupId));

			// Settings for account or global defaults for all accounts
			TzPermissionsPrincipal.Settings = DAOAccessControl.GetSettings();

			this.Identity = identity;
			this.WindowsPrincipal = new WindowsPrincipal(this.WindowsIdentity);
			this.GroupId = groupId;

			// Roles must be filled before the branches below, which read them to find the root
			// group.
			this.EnsureRoles();

			if (this.WindowsIdentity.IsSystem)
            {
				// do not need to get authorization info. but is still important to note its root group

				this.isAdministrator = true;
				this.RootGroupId = 0;
				this.RootUuid = null;
			}
			else if (this.Roles != null && this.Roles.Count > 0)
			{
				// If no root group info comes back, isAdministrator stays false and RootGroupId
				// stays 0. That is not the -1 given to a user without roles.
				RootGroupInfo rootGroupInfo = Data.DAOAccessControl.GetRootGroupInfo(this.Roles?.ToArray());
				if (rootGroupInfo != null)
                {
					this.isAdministrator = rootGroupInfo.IsMgrAdministrator;
					this.RootGroupId = rootGroupInfo.RootGroupId;
					this.RootUuid = rootGroupInfo.RootGroupUuid;
				}
			}
			else
			{
				// default: set for the unauthroized user.

				this.isAdministrator = false;
				// -1 marks a user with no roles. SYSTEM uses 0.
				this.RootGroupId = -1;
				this.RootUuid = null;
			}
		}
		#endregion

		#region AccessControlSettings
		/// <summary>
		/// Unlike Settings, this reads on each access, never returns null and does not touch the
		/// static value.
		/// </summary>
		public static AccessControlSettings AccessSettings => DAOAccessControl.GetSettings() ?? new AccessControlSettings();
		#endregion

		#region IsInRole
		/// <summary>
		/// Determines whether the current principal belongs to the specified windows user role.
		/// </summary>
		/// <param name="role">The windows user role name for which to check membership.</param>
		/// <returns>true if the current principal is a member of the specified windows user role; false if the current principal is not a member of the specified role.</returns>
		public bool IsInRole(string role)
		{
			if (this.WindowsIdentity != null)
			{
				// SYSTEM passes every role check, whatever the name.
				if (this.WindowsIdentity.IsSystem)
				{
					return true;
				}
				else
				{
					return this.WindowsPrincipal.IsInRole(role);
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the current principal belongs to the specified windows user role.
		/// </summary>
		/// <param name="roleSid">The SID of the role in which to check the principal's membership.</param>
		/// <returns>true if the current principal is a member of the specified windows user role; false if the current principal is not a member of the specified role.</returns>
		public bool IsInRole(SecurityIdentifier roleSid)
		{
			if (this.WindowsIdentity != null)
			{
				if (this.WindowsIdentity.IsSystem)
				{
					return true;
				}
				else
				{
					return this.WindowsPrincipal.IsInRole(roleSid);
				}
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region Access control utility methods
		/// <summary>
		/// Gets a value indicating whether the current user is the system user.
		/// </summary>
		public bool IsSystem => (this.WindowsIdentity != null && this.WindowsIdentity.IsSystem);

		/// <summary>
		/// Gets a value indicating whether the current user is a MGR administrator.
		/// </summary>
		public bool IsMgrAdministrator => (this.IsSystem || this.isAdministrator);


		/// <summary>
		/// Gets a value indicating whether the current user is the system user. This is static property.
		/// </summary>
		public static bool CurrentIsSystem
        {
			get
            {
				// Outside a service call, or if reading the context throws, the process identity
				// decides instead.
				try
                {
					if (ServiceSecurityContext.Current != null)
					{
						return (ServiceSecurityContext.Current != null && ServiceSecurityContext.Current.WindowsIdentity != null) ? ServiceSecurityContext.Current.WindowsIdentity.IsSystem : false;
					}
				}
				catch
				{
					;
				}

				// From a windows service
				WindowsIdentity wid = WindowsIdentity.GetCurrent();
				if (wid == null) return false;
				return (wid.IsSystem);
			}
        }


		/// <summary>
		/// ensures roles is initialized
		/// </summary>
		protected virtual void EnsureRoles(int groupId = 0)
        {
			try
            {
				if (this.WindowsIdentity != null)
				{
					if (this.WindowsIdentity.IsSystem)
					{
						// SYSTEM gets a fixed SID set without any database lookup.
						this.roles = new HashSet<TzSecurityId>() { LocalSystemSid, LocalAdminsSid };
					}
					else
					{
						// Singular User SID
						var userSid = new TzSecurityId(WindowsIdentity.User.Value);

						// The user's own SID counts only if it is registered as a role.
						if (DAOAccessControl.RoleExists(userSid))
						{
							this.roles = new HashSet<TzSecurityId>() { userSid };
						}

						// Group SIDs: the groups the current user belongs to
						var groupSids = this.WindowsIdentity.Groups != null
							? this.WindowsIdentity.Groups.Select(i => new TzSecurityId(i.Value))
							: Enumerable.Empty<TzSecurityId>();

						if (groupSids != null)
						{
							List<TzSecurityId> roleSids = DAOAccessControl.GetAuthorizedRoleGroupSids(groupSids.ToArray());

							if (roles != null && roleSids != null)
							{
								roles.AddRange(roleSids);
							}
							else if (roleSids != null)
							{
								roles = new HashSet<TzSecurityId>(roleSids);
							}

						}

						//default

						roles = roles ?? new HashSet<TzSecurityId>();

						// The local administrators SID is added only when the token holds that
						// group.
						if (WindowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator) || WindowsPrincipal.IsInRole(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null)))
						{
							roles.Add(LocalAdminsSid);
						}

						// A failed local group lookup is logged and swallowed, so the roles
						// gathered so far are kept.
						try
						{
							if (WindowsPrincipal.IsInRole("telveNia Manager Administrators"))
							{
								// machine/local account admins
								using (var roleGroup = LocalAccountHelper.GetLocalGroup("telveNia Manager Administrators"))
								{
									if (roleGroup != null)
									{
										roles.Add(new TzSecurityId(roleGroup.Sid.Value));
									}
								}
							}
						}
						catch (Exception ex)
						{
							Brimelio.Manager.Logging.ServerLog.LogException(ex, false);
						}
					}


				}
				else
				{
					// No identity: roles are set only when the current caller is SYSTEM. Otherwise
					// they stay null.
					if (CurrentIsSystem)
					{
						this.roles = new HashSet<TzSecurityId>() { LocalSystemSid, LocalAdminsSid };
					}
				}
			}
			catch (Exception ex)
            {
				// Any failure leaves roles as filled up to that point, possibly null. The
				// constructor still continues.
				ServerLog.LogException(ex, true);
			}

		}



		/// <summary>
		/// get authorized UI elements for the given privileges.
		/// </summary>
		/// <returns>authorized UI elements.</returns>
		public static IEnumerable<UiElementName> GetAuthorizedUiElements(PrivilegeList privList)
        {
			// A null or empty list yields no elements, without calling AccessControlTool.
			if (privList != null && privList.Count > 0) 
				return AccessControlTool.GetAuthorizedUiElements(privList);
			else 
				return new List<UiElementName>() { };

		}

		public static IEnumerable<string> GetAuthorizedUiElementNames(PrivilegeList privList)
        {
			return GetAuthorizedUiElements(privList).Select(e => e.ToString());
		}

		/// <summary>
		/// get authorized UI elements of the current user for the given group.
		/// </summary>
		/// <returns>authorized UI elements.</returns>
		public IEnumerable<UiElementName> GetAuthorizedUiElements(int groupId = 0)
        {
			// SYSTEM sees every UiElementName value.
			if (this.WindowsIdentity.IsSystem) return Enum.GetValues(typeof(UiElementName)).Cast<UiElementName>();

			else if (this.Roles != null)
            {
				// groupId is passed through as given. A value of 0 is not replaced by GroupId
				// here, unlike in HasAccess.
				PrivilegeList authPrivList = DAOAccessControl.GetPrivilegeMaskList(groupId, this.Roles.ToArray());
				return AccessControlTool.GetAuthorizedUiElements(authPrivList);
			}

			// Reached only when Roles is null.
			ServerLog.LogError("Access denied. User \"{0}\" does not belong to an authorized user group.", WindowsIdentity.Name);
			return new List<UiElementName>() { };
		}

		/// <summary>
		/// get authorized UI element names of the current user for the given group.
		/// </summary>
		/// <returns>authorized UI element names.</returns>
		public IEnumerable<string> GetAuthorizedUiElementNames(int groupId = 0) => GetAuthorizedUiElements(groupId).Select(e => e.ToString());
        #endregion

        #region GetUnauthorizedUiElements
        public static IEnumerable<UiElementName> GetUnauthorizedUiElements(PrivilegeList privList)
        {
			if (privList != null && privList.Count > 0) 
			{
				var authUiElements = AccessControlTool.GetAuthorizedUiElements(privList);
				// The complement of the authorized set, taken over all UiElementName values.
				return from el in Enum.GetValues(typeof(UiElementName)).Cast<UiElementName>()
					 where !authUiElements.Contains(el)
					 select el; 
			}
			else 
				return Enum.GetValues(typeof(UiElementName)).Cast<UiElementName>(); 
		}

		public static IEnumerable<string> GetUnauthorizedUiElementNames(PrivilegeList privList) => GetUnauthorizedUiElements(privList).Select(e => e.ToString());

		public IEnumerable<UiElementName> GetUnauthorizedUiElements(int groupId = 0)
		{
			// SYSTEM has nothing unauthorized.
			if (this.WindowsIdentity.IsSystem) return new UiElementName[] { };

			else if (this.Roles != null)
			{
				return GetUnauthorizedUiElements(DAOAccessControl.GetPrivilegeMaskList(groupId, this.Roles.ToArray()));
			}

			ServerLog.LogError("Access denied. User \"{0}\" does not belong to an authorized user group.", WindowsIdentity.Name);
			// With no roles, every element is unauthorized.
			return Enum.GetValues(typeof(UiElementName)).Cast<UiElementName>();
		}

		public IEnumerable<string> GetUnauthorizedUiElementNames(int groupId = 0) => GetUnauthorizedUiElements(groupId).Select(e => e.ToString());
		#endregion

		#region HasGroupAccess



		/// <summary>
		/// Check MGR group membership and group admin or not. 
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		public bool HasAccess(int groupId)
		{
			if (this.WindowsIdentity.IsSystem) return true;

			// 0 or a negative value means the group given at construction.
			if (groupId <= 0) groupId = this.GroupId;

			return (this.Roles != null && DAOAccessControl.HasAccess(groupId, this.Roles.ToArray()));
		}
		#endregion

		#region HasPrivileges
		/// <summary>
		/// Check if current user (specified group) has given privileges. 
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="privileges"></param>
		/// <returns></returns>
		public bool HasPrivileges(int groupId, params Privilege[] privileges)
		{
			if (this.WindowsIdentity.IsSystem) return true;

			// 0 or a negative value means the group given at construction.
			if (groupId <= 0) groupId = this.GroupId;

			{
				//As a individual user


				var userSid = new TzSecurityId(WindowsIdentity.User.Value);

				// When the user has their own privilege set in this group, only that set is
				// checked. Role group privileges are not consulted, and a null list returns false.
				if (DAOAccessControl.RoleExists(userSid) && DAOAccessControl.PrivilegeSetExists(groupId, userSid))
				{
					PrivilegeList privList = DAOAccessControl.GetPrivilegeMaskList(groupId, userSid);

					if (privList != null)
					{
						return privList.ContainsAll(privileges);
					}
				}

				//As a member of an authorized role group
				else if (this.Roles != null && privileges != null && privileges.Length != 0)
				{
					// Reached only with a non-empty privileges array, so an empty request from a
					// role-group member returns false.
					PrivilegeList privList = DAOAccessControl.GetPrivilegeMaskList(groupId, this.Roles.ToArray());

					if (privList != null)
					{
						return privList.ContainsAll(privileges);
					}
				}
			}

			return false;
		}
		#endregion

		public override string ToString()
        {
				// For example "{name, sid}". With no identity it gives "{, }".
				return $"{{{this.WindowsIdentity?.Name ?? ""}, {this.WindowsIdentity?.User?.Value ?? ""}}}";
        }

		#region Session retrivers

		private static ConcurrentDictionary<string, TzPermissionsPrincipal> _sessionMap = new ConcurrentDictionary<string, TzPermissionsPrincipal>();

		#endregion
	}
}
