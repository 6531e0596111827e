// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (see ContextType.cs):
// the kinds of identity value that FindByIdentity accepts.
namespace System.DirectoryServices.AccountManagement
{
    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1,
        UserPrincipalName = 2,
        DistinguishedName = 3,
        Sid = 4,
        Guid = 5,
    }
}
