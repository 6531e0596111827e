/*
 * Keeps one TzPermissionsPrincipal per caller and group in a process-wide concurrent dictionary,
 * keyed by a SID-or-name string, and creates each entry on its first request. Current works out
 * the caller from the WCF operation context, then the service security context, then the process
 * identity. CurrentSids and CurrentSidStrings project that principal's SIDs. Entries stay cached
 * until Remove or Clear is called, so a principal whose permissions change keeps its old instance
 * until it is evicted.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Security.Principal;
using Brimelio.Manager.Common.Security;
using System.Linq;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.AccessControl
{
    public static class TzPermissionsPrincipalStore
    {
        private static readonly ConcurrentDictionary<String, TzPermissionsPrincipal> _cache =
                             new ConcurrentDictionary<String, TzPermissionsPrincipal>();

        public static Int32 Count { get { return _cache.Count; } }

        // call to get or create instance of TzPermissionsPrincipal for principal
        public static TzPermissionsPrincipal Get(IIdentity identity, Int32 groupId = 0)
        {
            if (identity == null)
                throw new ArgumentNullException("identity");

            String key = GetCacheKey(identity, groupId);

            // Under contention GetOrAdd may run the factory more than once, but only one instance
            // is stored and every caller for that key gets it back.
            return _cache.GetOrAdd(key, _ => new TzPermissionsPrincipal(identity, groupId));
        }

        // call to clear all permissions cache
        public static void Clear()
        {
            ServerLog.LogWarning("Clearing the cache...");
            _cache.Clear();
        }

        // call to remove one permissions cache
        public static Boolean Remove(IIdentity identity, Int32 groupId = 0)
        {
            // A null identity throws ArgumentNullException from GetCacheKey before anything is
            // logged or removed.
            String key = GetCacheKey(identity, groupId);

            ServerLog.LogWarning("Removing " + key);

            TzPermissionsPrincipal removed;
            return _cache.TryRemove(key, out removed);
        }

        // call to get cache key identity and groupId
        public static String GetCacheKey(IIdentity identity, Int32 groupId = 0)
        {
            if (identity == null)
                throw new ArgumentNullException("identity");

            // Windows identities are keyed by SID and other identities by Name, each followed by
            // the group. For example, a non-Windows identity named "user1" with group 3 gives
            // "user1|3". SYSTEM is keyed by LocalSystemSid's UID instead.
            WindowsIdentity winId = identity as WindowsIdentity;

            // SYSTEM by its well-known SID: Mono's WindowsIdentity has no User.
            if (winId != null)
                return String.Format("{0}|{1}", winId.IsSystem ? TzPermissionsPrincipal.LocalSystemSid.UID : winId.User.Value, groupId);

            return String.Format("{0}|{1}", identity.Name, groupId);
        }

        public static TzPermissionsPrincipal Current
        {
            get
            {
                // An UnauthorizedAccessException passes the catch filter and reaches the caller.
                // Any other exception is swallowed, and the process identity is used instead.
                try
                {
                    // A sessionful call without a WindowsIdentity in the operation context is denied
                    // rather than given the process identity.
                    if (OperationContext.Current != null && OperationContext.Current.SessionId != null)
                    {
                        WindowsIdentity callerIdentity = OperationContext.Current.ServiceSecurityContext?.WindowsIdentity;
                        if (callerIdentity == null)
                            throw new UnauthorizedAccessException("No Windows identity in the operation context.");
                        // Get is called with the default group 0, so Current always resolves the
                        // group-0 principal.
                        return Get(callerIdentity);
                    }
                    else if (ServiceSecurityContext.Current != null && ServiceSecurityContext.Current.WindowsIdentity != null)
                    {
                        return Get(ServiceSecurityContext.Current.WindowsIdentity);
                    }
                }
                catch (Exception ex) when (!(ex is UnauthorizedAccessException))
                {
                }

                // Reached when neither context yields an identity, or when a non-authorization
                // exception was swallowed.
                return Get(WindowsIdentity.GetCurrent());
            }
        }

        public static TzSecurityId[] CurrentSids
        {
            get
            {
                // Each read resolves Current again, so the result follows whichever context is
                // active at the time of the call.
                TzPermissionsPrincipal principal = TzPermissionsPrincipalStore.Current;

                if (principal != null)
                {
                    // SYSTEM is reported only by its single well-known SID, whatever Roles holds.
                    if (principal.IsSystem)
                        return new[] { TzPermissionsPrincipal.LocalSystemSid };

                    if (principal.Roles != null)
                        return principal.Roles.Where(r => r != null).ToArray();
                }

                // Null, not an empty array, means there is no principal or no Roles.
                return null;
            }
        }

        public static String[] CurrentSidStrings
        {
            get
            {
                // CurrentSids is read twice here, so Current is resolved twice; both reads
                // normally reach the same cache entry.
                return (CurrentSids == null) ? null : CurrentSids.Select(s => s.UID).ToArray();
            }
        }
    }
}
