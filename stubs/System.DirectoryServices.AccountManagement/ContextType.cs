// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement, which Mono does not ship.
// Users and groups of this machine, kept in a local account store (LocalAccountStore.cs); no domain
// directory can be reached, so a domain context throws PrincipalServerDownException.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }
}
