// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (see ContextType.cs):
// the context (this machine; no domain is reachable from here), users, groups, member lists and
// query-by-example searches over this machine's account store (LocalAccountStore.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public class PrincipalContext : IDisposable
    {
        public ContextType ContextType { get; }
        public string Name { get; }

        public PrincipalContext(ContextType contextType) : this(contextType, null) { }

        public PrincipalContext(ContextType contextType, string name)
        {
            ContextType = contextType;
            Name = name;
            // No directory server can be reached from this machine.
            if (contextType != ContextType.Machine)
                throw new PrincipalServerDownException($"The server could not be contacted: {name}");
        }

        internal void CheckMachine()
        {
            if (ContextType != ContextType.Machine) throw new PrincipalServerDownException("The server could not be contacted.");
        }

        /// <summary>True only for an existing local user whose stored password hash matches.</summary>
        public bool ValidateCredentials(string userName, string password)
        {
            return LocalAccountStore.CheckPassword(LocalAccountStore.Find(IdentityType.SamAccountName, userName, false), password);
        }

        public void Dispose() { }
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class AuthenticablePrincipal : Principal
    {
        internal string newPassword;
        internal override bool IsGroup => false;

        protected AuthenticablePrincipal(PrincipalContext context) { Context = context; }

        public void SetPassword(string newPassword)
        {
            this.newPassword = newPassword ?? "";
            if (sid != null)
                LocalAccountStore.Update(list => { var a = list.First(x => x.Sid == sid); a.Secret = LocalAccountStore.HashPassword(this.newPassword); });
        }

        internal override string SaveSecret(string stored) => newPassword != null ? LocalAccountStore.HashPassword(newPassword) : stored;
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        public UserPrincipal(PrincipalContext context) : base(context) { }

        public UserPrincipal(PrincipalContext context, string samAccountName, string password, bool enabled) : base(context)
        {
            Name = samAccountName;
            newPassword = password;
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
            => FindByIdentity(context, IdentityType.Name, identityValue);

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            context.CheckMachine();
            return (UserPrincipal)From(context, LocalAccountStore.Find(identityType, identityValue, false));
        }
    }

    public class GroupPrincipal : Principal
    {
        private PrincipalCollection members;
        internal override bool IsGroup => true;

        public GroupPrincipal(PrincipalContext context) { Context = context; }

        public GroupPrincipal(PrincipalContext context, string samAccountName) : this(context) { Name = samAccountName; }

        public PrincipalCollection Members => members ?? (members = new PrincipalCollection(Context,
            secret.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)));

        internal override string SaveSecret(string stored) => members == null ? stored : string.Join(",", members.Sids);

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
            => FindByIdentity(context, IdentityType.Name, identityValue);

        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            context.CheckMachine();
            return (GroupPrincipal)From(context, LocalAccountStore.Find(identityType, identityValue, true));
        }
    }

    public class PrincipalCollection : ICollection<Principal>
    {
        private readonly PrincipalContext context;
        internal readonly List<string> Sids;

        internal PrincipalCollection(PrincipalContext context, IEnumerable<string> sids)
        {
            this.context = context;
            Sids = sids.ToList();
        }

        public int Count => Sids.Count;
        public bool IsReadOnly => false;

        public void Add(Principal principal)
        {
            if (Sids.Contains(principal.sid)) throw new PrincipalExistsException($"'{principal.Name}' is already a member.");
            Sids.Add(principal.sid);
        }

        public bool Remove(Principal principal) => Sids.Remove(principal.sid);
        public bool Contains(Principal principal) => principal != null && Sids.Contains(principal.sid);
        public void Add(UserPrincipal user) => Add((Principal)user);
        public void Add(GroupPrincipal group) => Add((Principal)group);
        public bool Remove(UserPrincipal user) => Remove((Principal)user);
        public bool Remove(GroupPrincipal group) => Remove((Principal)group);
        public bool Contains(UserPrincipal user) => Contains((Principal)user);
        public bool Contains(GroupPrincipal group) => Contains((Principal)group);
        public void Clear() => Sids.Clear();
        public void CopyTo(Principal[] array, int index)
        {
            // Not ToList(): List's constructor copies an ICollection through this CopyTo.
            foreach (var principal in this)
                array[index++] = principal;
        }

        public IEnumerator<Principal> GetEnumerator()
        {
            var all = LocalAccountStore.Load();
            return Sids.Select(s => Principal.From(context, all.FirstOrDefault(a => a.Sid == s))).Where(p => p != null).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PrincipalSearcher : IDisposable
    {
        private readonly Principal filter;

        public PrincipalSearcher(Principal queryFilter) { filter = queryFilter; }

        /// <summary>Accounts of the filter's kind whose name matches its Name ("*" as wildcard).</summary>
        public PrincipalSearchResult<Principal> FindAll()
        {
            filter.Context.CheckMachine();
            string pattern = "^" + Text.RegularExpressions.Regex.Escape(filter.Name ?? "*").Replace("\\*", ".*") + "$";
            return new PrincipalSearchResult<Principal>(LocalAccountStore.Load()
                .Where(a => a.IsGroup == (filter is GroupPrincipal) && Text.RegularExpressions.Regex.IsMatch(a.Name, pattern, Text.RegularExpressions.RegexOptions.IgnoreCase))
                .Select(a => Principal.From(filter.Context, a)).ToList());
        }

        public void Dispose() { }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> items;
        internal PrincipalSearchResult(List<T> items) { this.items = items; }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }
}
