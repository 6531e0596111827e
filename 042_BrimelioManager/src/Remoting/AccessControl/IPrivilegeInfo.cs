/*
 * Exposes a privilege's name, display name and description as read-only strings.
 */
namespace Brimelio.Manager.Remoting.AccessControl
{
    public interface IPrivilegeInfo
    {
        string PrivilegeName { get; }

        string PrivilegeDisplayName { get; }

        string PrivilegeDescription { get; }
    }
}
