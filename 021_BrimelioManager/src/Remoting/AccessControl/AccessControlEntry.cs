using Brimelio.Manager.Toolkit;
namespace Brimelio.Manager.Remoting.AccessControl
{
    public enum AclAuditObjectType
    {
        /// <summary>
        /// None carries no EnumTag, so it has no lookup key.
        /// </summary>
        None = 0,
        [EnumTag("access_roles")]
        Role = 1,
        [EnumTag("access_privileges")]
        Privileges = 2,
        // The names the audit log reader gives the privileges table and anything else.
        Privilege = Privileges,
        Unknown = None
    }
    public enum AclAuditAction
    {
        UNKNOWN = 0,
        INSERT = 1,
        DELETE = 2,
        UPDATE = 3,
    }

}
