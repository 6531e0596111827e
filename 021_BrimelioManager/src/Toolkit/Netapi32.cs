/*
 * Wraps Netapi32 calls that read or change a machine's domain or workgroup membership, validate
 * names and query workstation information, together with the enums and struct those calls take.
 * Each call returns its status code directly; callers match that code against NERR_Success or
 * NetError. NetGetJoinInformation and NetWkstaGetInfo return API-allocated buffers through an out
 * IntPtr. The caller reads each buffer and must then release it with NetApiBufferFree.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Values are Win32 and network error codes. Each Description holds the message text, which can
    /// be read by reflection through DescriptionAttribute.
    /// </summary>
    [Serializable]
	public enum NetError: uint
	{
		/// <summary>
		/// NoError and Success share the value 0, so ToString on a zero value may give either name.
		/// </summary>
		NoError = 0,
		Success = 0,
		[Description("Access is denied.")]
		AccessDenied = 5,
		[Description("The handle is invalid. The handle specified by the hEnum parameter is not valid.")]
		InvalidHandle = 6,
		[Description("Not enough storage is available to process this command.")]
		NotEnoughMemory = 8,
		[Description("The network path was not found.")]
		BadNetPath = 53,
		[Description("The specified network name is no longer available.")]
		NetNameDeleted = 64,
		[Description("The network resource type is not correct.")]
		BadDeviceType = 66,
		[Description("The network name cannot be found.")]
		BadNetName = 67,
		[Description("The local device name is already in use.")]
		AlreadyAssigned = 85,
		[Description("The specified network password is not correct.")]
		InvalidPassword = 86,
		[Description("Either the dwScope or the dwType parameter is invalid, or there is an invalid combination of parameters.")]
		InvalidParameter = 87,
		[Description("The requested resource is in use.")]
		Busy = 170,
		[Description("Cannot create a file when that file already exists.")]
		AlreadyExists = 183,
		[Description("More data is available.")]
		MoreData = 234,
		[Description("No more data is available.")]
		NoMoreItems = 259,
		[Description("A remote network resource name supplied in the NETRESOURCE structure resolved to an invalid network address.")]
		InvalidAddress = 487,
		[Description("The specified device name is invalid.")]
		BadDevice = 1200,
		[Description("The device is not currently connected but it is a remembered connection.")]
		ConnectionUnavailable = 1201,
		[Description("The local device name has a remembered connection to another network resource.")]
		DeviceAlreadyRemembered = 1202,
		[Description("The network path was either typed incorrectly, does not exist, or the network provider is not currently available. Please try retyping the path or contact your network administrator.")]
		NoNetOrBadPath = 1203,
		[Description("The specified network provider name is invalid.")]
		BadProvider = 1204,
		[Description("Unable to open the network connection profile.")]
		CannotOpenProfile = 1205,
		[Description("The network connection profile is corrupted.")]
		BadProfile = 1206,
		[Description("Cannot enumerate a noncontainer.")]
		NotContainer = 1207,
		[Description("An extended error has occurred.")]
		ExtendedError = 1208,
		[Description("Multiple connections to a server or shared resource by the same user, using more than one user name, are not allowed. Disconnect all previous connections to the server or shared resource and try again.")]
		SessionCredentialConflict = 1219,
		[Description("The network is not present or not started.")]
		NoNetwork = 1222,
		[Description("The operation was canceled by the user.")]
		Cancelled = 1223,
		[Description("The account is not authorized to log in from this station.")]
		LoginWorkstationRestriction = 1240,
		[Description("Logon failure: unknown user name or bad password.")]
		LogonFailure = 1326,
		[Description("Logon Failure: The target account name is incorrect.")]
		WrongTargetName = 1396,
		[Description("This network connection does not exist.")]
		NotConnected = 2250,
		[Description("This network connection has files open or requests pending.")]
		OpenFiles = 2401,
		[Description("Active connections still exist.")]
		ActiveConnections = 2402,
		[Description("The device is in use by an active process and cannot be disconnected.")]
		DeviceInUse = 2404,
	}

	public static class Netapi32
	{
		/// <summary>
		/// The Net* calls report success as this return value; any other value is an error code.
		/// </summary>
		public const int NERR_Success = 0;

		/// <summary>
		/// Frees buffers that calls such as NetGetJoinInformation and NetWkstaGetInfo return
		/// through an out IntPtr. Read the data first, because the pointer is invalid afterwards.
		/// </summary>
		[DllImport("Netapi32.dll", SetLastError = true)]
		public static extern int NetApiBufferFree(IntPtr Buffer);

		/// <summary>
		/// A null lpServer targets the local machine. lpNameBuffer receives a Unicode name, read
		/// with Marshal.PtrToStringUni. BufferType says whether that name is a workgroup or a
		/// domain, or that the machine is unjoined.
		/// </summary>
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetGetJoinInformation(
			string lpServer,
			out IntPtr lpNameBuffer,
			out NETSETUP_JOIN_STATUS BufferType);

		/// <summary>
		/// Options combine as flags. For example, NETSETUP_JOIN_DOMAIN | NETSETUP_ACCT_CREATE is
		/// 0x3, which joins the domain and creates the computer account.
		/// </summary>
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetJoinDomain(
			string lpServer,
			string lpDomain,
			string lpAccountOU,
			string lpAccount,
			string lpPassword,
			JoinOptions fJoinOptions);

		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetRenameMachineInDomain(
			string lpServer,
			string lpNewMachineName,
			string lpAccount,
			string lpPassword,
			JoinOptions fRenameOptions);

		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetUnjoinDomain(
			string lpServer,
			string lpAccount,
			string lpPassword,
			JoinOptions fUnjoinOptions);

		/// <summary>
		/// NameType chooses what kind of name lpName is checked as, e.g. NetSetupMachine for a
		/// computer name or NetSetupDomain for a domain.
		/// </summary>
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetValidateName(
			string lpServer,
			string lpName,
			string lpAccount,
			string lpPassword,
			NETSETUP_NAME_TYPE NameType);

		/// <summary>
		/// level selects which struct is written to bufptr. Level 100 matches WKSTA_INFO_100, which
		/// is read with Marshal.PtrToStructure and then freed with NetApiBufferFree.
		/// </summary>
		[DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int NetWkstaGetInfo(string servername, int level, out IntPtr bufptr);

		/// <summary>
		/// Field order and CharSet.Unicode must match the native level-100 layout, because the
		/// strings arrive as wide-character pointers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WKSTA_INFO_100
		{
			public Int32 platform_id;
			public String computer_name;
			public String lan_group;
			public Int32 ver_major;
			public Int32 ver_minor;
		}


        /// <summary>
        /// These are bit flags combined with |; NONE (0) requests no options.
        /// </summary>
        [Serializable, Flags]
		public enum JoinOptions
		{
			NONE = 0,
			NETSETUP_JOIN_DOMAIN = 0x00000001,
			NETSETUP_ACCT_CREATE = 0x00000002,
			NETSETUP_ACCT_DELETE = 0x00000004,
			NETSETUP_WIN9X_UPGRADE = 0x00000010,
			NETSETUP_DOMAIN_JOIN_IF_JOINED = 0x00000020,
			NETSETUP_JOIN_UNSECURE = 0x00000040,
			NETSETUP_MACHINE_PWD_PASSED = 0x00000080,
			NETSETUP_DEFER_SPN_SET = 0x00000100,
			NETSETUP_JOIN_DC_ACCOUNT = 0x00000200,
			NETSETUP_JOIN_WITH_NEW_NAME = 0x00000400
		}
        [Serializable]
		public enum NETSETUP_JOIN_STATUS
		{
			/// <summary>
			/// Members after the first take consecutive values, so NetSetupDomainName is 3. The
			/// order must stay fixed to match the native codes.
			/// </summary>
			NetSetupUnknownStatus = 0,
			NetSetupUnjoined,
			NetSetupWorkgroupName,
			NetSetupDomainName
		}
        [Serializable]
		public enum NETSETUP_NAME_TYPE
		{
			/// <summary>
			/// These are also numbered 0 to 5 in declaration order, so NetSetupDnsMachine is 5.
			/// </summary>
			NetSetupUnknown = 0,
			NetSetupMachine,
			NetSetupWorkgroup,
			NetSetupDomain,
			NetSetupNonExistentDomain,
			NetSetupDnsMachine
		}

	}
}
