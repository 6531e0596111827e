/*
 * Acts as a WCF authorization policy that adds, for each non-system Windows caller, a claim set
 * naming the remote operations that caller may invoke. Evaluate takes the first identity from the
 * evaluation context and turns it into a permissions principal through the store. It then asks the
 * static GetAllowedOpList for operation names, which are cached per user SID in one dictionary
 * shared by every policy instance. RemoveAuthorizedOpCache drops a SID's entry so the next lookup
 * rebuilds it from the data layer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using Brimelio.Manager.Common.Security;
using Brimelio.Manager.Remoting;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Server.Data;

namespace Brimelio.Manager.Server.AccessControl
{
    public class TzServiceAuthPolicy : IAuthorizationPolicy
    {
        #region Member fields
        private Guid id = Guid.NewGuid();

		/// <summary>
		/// Keyed by user SID, this cache lives for the process and is shared by all policy
		/// instances and the internal static caller. An empty cached set is not treated as a hit,
		/// so it is recomputed on the next lookup.
		/// </summary>
		static ConcurrentDictionary<SecurityIdentifier, HashSet<string>> _authOpLists = new ConcurrentDictionary<SecurityIdentifier, HashSet<string>>();
        #endregion

        #region Initialization properties
		public string Id => this.id.ToString();

		public ClaimSet Issuer => ClaimSet.System;
		#endregion

		#region Policy methods
		public bool Evaluate(EvaluationContext evaluationContext, ref object state)
		{
			bool result = false;

			CustomAuthState customState = null;

			var userIdentity = GetClientIdentity(evaluationContext) as WindowsIdentity;
			// Non-Windows identities are rejected outright, while the system account is accepted
			// without any operation claims being added.
			if (userIdentity == null) return false;
			if (userIdentity.IsSystem) return true;

			var userName = userIdentity.Name;

			// WCF passes null state on the first evaluation of a context, so the new state object
			// is handed back through the ref parameter to keep ClaimsAdded across later calls.
			if (state == null)
			{
				customState = new CustomAuthState();
				state = customState;
			}
			else
			{
				customState = (CustomAuthState)state;
			}


			if (!customState.ClaimsAdded)
			{
				IList<Claim> claims = new List<Claim>();

				foreach (ClaimSet cSet in evaluationContext.ClaimSets)
				{
					// The full operation list is added once for every Name claim found; if there
					// are none, an empty claim set is still added and the result is true.
					foreach (Claim c in cSet.FindClaims(ClaimTypes.Name, Rights.PossessProperty))
					{
						foreach(var item in GetAllowedOpList(userIdentity))
                        {
							// The custom claim for this issuer is added into the default claim set.
							claims.Add(new Claim("http://telvenia.com/Brimelio.Manager.Remoting/claims/allowedoperation", item, Rights.PossessProperty));
						}


					}
				}
				evaluationContext.AddClaimSet(this, new DefaultClaimSet(this.Issuer, claims));

				customState.ClaimsAdded = true;

				result = true;
			}
			else
			{
				result = true;
			}


			return result;
		}

		class CustomAuthState
		{
			bool claimsAdded = false;

			public bool ClaimsAdded
			{
				get { return claimsAdded; }
				set { claimsAdded = value; }
			}
		}


		IIdentity GetClientIdentity(EvaluationContext evaluationContext)
		{
			object identities;
			// A missing or empty Identities property throws rather than returning false, and only
			// the first identity is used.
			if (!evaluationContext.Properties.TryGetValue("Identities", out identities))
				throw new Exception("No Identity found");

			IList<IIdentity> identityList = identities as IList<IIdentity>;
			if (identityList == null || identityList.Count <= 0)
				throw new Exception("No Identity found");

			return identityList.FirstOrDefault();
		}

		IEnumerable<string> GetAllowedOpList(IIdentity userIdentity)
		{
			var authUser = TzPermissionsPrincipalStore.Get(userIdentity); //-- convert to TzPermissionsPrincipal object
			return GetAllowedOpList(authUser.WindowsIdentity.User, authUser.WindowsIdentity.IsSystem, authUser.Roles, authUser.RootGroupId, authUser.WindowsIdentity.Name);
		}

		/// <summary>
		/// The operations a caller may invoke, from its SID, role SIDs and root group; also used by
		/// WcfCallerCheck, which has no Windows identity to build a principal from.
		/// </summary>
		internal static IEnumerable<string> GetAllowedOpList(SecurityIdentifier user, bool isSystem, List<TzSecurityId> roles, int rootGroupId, string name)
		{
			var interfaceType = typeof(IRemoteServer);

			var authUserSid = new TzSecurityId(user.Value);

			HashSet<string> authenticatedOps;
			// Only a non-empty cached set is returned; otherwise the branches below decide in
			// order: system, individual privilege set, role groups, then denial.
			if (_authOpLists.TryGetValue(user, out authenticatedOps)
				&& authenticatedOps != null && authenticatedOps.Count > 0)
            {
				return authenticatedOps;
            }
			else if (isSystem)
			{
				_authOpLists[user] = authenticatedOps = new HashSet<string>(interfaceType.GetMethods().Select(m => "http://vendor.example/Brimelio.Manager.Remoting/" + interfaceType.Name + "/" + m.Name));
			}

			//As a Individual User - has own account and privileges (NOTE: explicit access restriction or not does not matter
			else if (DAOAccessControl.PrivilegeSetExists(authUserSid))
			{
				// A privilege set on the user's own SID takes precedence, so role-group privileges
				// are ignored for such a user.
				var privList = DAOAccessControl.GetPrivilegeList(authUserSid, 0, false);
				if (DAOAccessControl.RoleExists(authUserSid))
				{
					// empty privList (-- manually missing the auth exp)? This is mis-configured. allow basic actions here
					if (privList == null) privList = new PrivilegeList(false) { Privilege.NONE };

					// unauthorized person
					else if (!privList.Contains(Privilege.NONE)) privList.Insert(0, Privilege.NONE);
				}
				_authOpLists[user] = authenticatedOps = new HashSet<string>(AccessControlTool.GetAuthorizedActions(privList).Select(a => "http://vendor.example/Brimelio.Manager.Remoting/" + interfaceType.Name + "/" + a.ToString()));
			}

			else if (roles != null && roles.Count > 0)
			{
				// Privileges here come from the caller's root group, merged over all of its role
				// SIDs.
				var privList = DAOAccessControl.GetPrivilegeMaskList(rootGroupId, roles.ToArray());

				if (DAOAccessControl.RoleExists(roles.ToArray()))
				{
					// empty privList (-- manually missing the auth exp)? This is mis-configured. allow basic actions here
					if (privList == null) privList = new PrivilegeList(false) { Privilege.NONE };

					// unauthorized person
					else if (!privList.Contains(Privilege.NONE)) privList.Insert(0, Privilege.NONE);

				}
				// Only a non-empty privilege list is turned into operations and cached.
				if (privList != null && privList.Count > 0)
				{
					_authOpLists[user] = authenticatedOps = new HashSet<string>(AccessControlTool.GetAuthorizedActions(privList).Select(a => "http://vendor.example/Brimelio.Manager.Remoting/" + interfaceType.Name + "/" + a.ToString()));
				}
			}

			else
			{
				// A denied caller gets an empty set, which is not cached, so a later configuration
				// change is picked up on the next call.
				Logging.ServerLog.LogError("Access denied. User \"{0}\" does not have defined access privileges or belong to an authorized user group.", name);
				authenticatedOps = new HashSet<string>();
			}

			return authenticatedOps;
		}
		#endregion
		public static void RemoveAuthorizedOpCache(SecurityIdentifier sid)
        {
			// A null SID is ignored; removing an entry forces the next GetAllowedOpList for that
			// SID to rebuild its list.
			if (sid != null)
				_authOpLists.TryRemove(sid, out _);
        }

	}
}
