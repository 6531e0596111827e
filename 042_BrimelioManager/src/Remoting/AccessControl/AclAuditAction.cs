/*
 * Audit action codes with explicit values 0 to 3, so stored numbers stay fixed. UNKNOWN is the
 * default.
 */
namespace Brimelio.Manager.Remoting.AccessControl
{
	public enum AclAuditAction
	{
		UNKNOWN = 0,
		INSERT = 1,
		DELETE = 2,
		UPDATE = 3
	}
}
