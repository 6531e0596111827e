// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement (see ContextType.cs):
// the base type that MgrLib's PrivilegeSet holds in a field.
namespace System.DirectoryServices.AccountManagement
{
    public abstract class Principal
    {
    }
}
