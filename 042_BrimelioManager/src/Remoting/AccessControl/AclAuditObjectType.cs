/*
 * ACL audit object kinds. Role and Privileges carry EnumTag strings, while None, which is 0, has
 * none.
 */
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Remoting.AccessControl
{
	public enum AclAuditObjectType
	{
		None = 0,
		[EnumTag("access_roles")]
		Role = 1,
		[EnumTag("access_privileges")]
		Privileges = 2
	}
}
