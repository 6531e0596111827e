// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (see ContextType.cs):
// the base type of users and groups, read from and saved to this machine's account store
// (LocalAccountStore.cs).
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    public abstract class Principal : IDisposable
    {
        internal string sid;
        internal string secret = "";

        public PrincipalContext Context { get; internal set; }
        public ContextType ContextType => Context?.ContextType ?? ContextType.Machine;
        public string Name { get; set; }
        public string SamAccountName { get => Name; set => Name = value; }
        public string Description { get; set; }
        public string UserPrincipalName => Name;
        public SecurityIdentifier Sid => sid == null ? null : new SecurityIdentifier(sid);
        /// <summary>Machine accounts have no directory object, so no GUID (as on Windows).</summary>
        public Guid? Guid => null;

        internal abstract bool IsGroup { get; }

        internal static Principal From(PrincipalContext context, LocalAccount a)
        {
            if (a == null) return null;
            Principal p = a.IsGroup ? (Principal)new GroupPrincipal(context) : new UserPrincipal(context);
            p.Name = a.Name;
            p.sid = a.Sid;
            p.secret = a.Secret;
            p.Description = a.Description;
            return p;
        }

        /// <summary>The groups of this machine that hold this principal as a member.</summary>
        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>(LocalAccountStore.Load()
                .Where(a => a.IsGroup && sid != null && a.MemberSids.Contains(sid)).Select(a => From(Context, a)).ToList());
        }

        /// <summary>Whether the group of this machine named by identityValue holds this principal.</summary>
        public bool IsMemberOf(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return GetGroups().Any(g => identityType == IdentityType.Sid
                ? string.Equals(g.sid, identityValue, StringComparison.OrdinalIgnoreCase)
                : string.Equals(g.Name, identityValue, StringComparison.OrdinalIgnoreCase));
        }

        public virtual void Save()
        {
            Context.CheckMachine();
            LocalAccountStore.Update(list =>
            {
                var a = sid == null ? null : list.FirstOrDefault(x => x.Sid == sid);
                if (a == null)
                {
                    if (list.Any(x => x.Name.Equals(Name, StringComparison.OrdinalIgnoreCase)))
                        throw new PrincipalExistsException($"The account '{Name}' already exists.");
                    a = new LocalAccount { IsGroup = IsGroup, Sid = sid = LocalAccountStore.NewSid(list) };
                    list.Add(a);
                }
                a.Name = Name;
                a.Description = Description ?? "";
                a.Secret = SaveSecret(a.Secret);
            });
        }

        internal virtual string SaveSecret(string stored) => secret;

        public void Delete()
        {
            Context.CheckMachine();
            LocalAccountStore.Update(list =>
            {
                list.RemoveAll(x => x.Sid == sid);
                foreach (var g in list.Where(x => x.IsGroup)) g.MemberSids = g.MemberSids.Where(m => m != sid).ToList();
            });
        }

        public override bool Equals(object obj) => obj is Principal p && p.sid != null && p.sid == sid;
        public override int GetHashCode() => sid?.GetHashCode() ?? 0;
        public override string ToString() => Name;
        public void Dispose() { }
    }

    public class PrincipalExistsException : Exception
    {
        public PrincipalExistsException(string message) : base(message) { }
    }
}
