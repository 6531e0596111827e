// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement, which Mono does not ship.
// Only the types that MgrLib holds in fields (AccessRole, PrivilegeSet), so that MgrLib's types load under Mono
// (ASP.NET MVC scans every type of the site's assemblies); the directory look-ups are not stood in for.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }
}
