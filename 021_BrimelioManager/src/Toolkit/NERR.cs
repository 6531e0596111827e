/*
 * Names numeric result codes so a returned integer can be compared by name; the enum holds no
 * logic of its own.
 */
namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Win32 error messages.
	/// </summary>

	public enum NERR
	{
		NO_ERROR							= 0,
		/// <summary>
		/// Shares 0 with NO_ERROR, so both names test the same success value.
		/// </summary>
		NERR_Success						= 0,
		ERROR_ACCESS_DENIED					= 5,
		ERROR_BAD_NETPATH					= 53,
		ERROR_NETNAME_DELETED				= 64,
		ERROR_BAD_DEV_TYPE					= 66,
		ERROR_BAD_NET_NAME					= 67,
		ERROR_ALREADY_ASSIGNED				= 85,
		ERROR_INVALID_PASSWORD				= 86,
		ERROR_BUSY							= 170,
		ERROR_BAD_DEVICE					= 1200,
		ERROR_DEVICE_ALREADY_REMEMBERED		= 1202,
		ERROR_NO_NET_OR_BAD_PATH			= 1203,
		ERROR_BAD_PROVIDER					= 1204,
		ERROR_CANNOT_OPEN_PROFILE			= 1205,
		ERROR_BAD_PROFILE					= 1206,
		ERROR_EXTENDED_ERROR				= 1208,
		ERROR_SESSION_CREDENTIAL_CONFLICT	= 1219,
		ERROR_NO_NETWORK					= 1222,
		ERROR_CANCELLED						= 1223,
		ERROR_LOGON_FAILURE					= 1326,
	}
}
