/*
 * Managed enums that give names to Win32 numbers: system error codes with readable Description
 * texts, bit flags for network connections and connection dialogs, file access-right bits, and the
 * search and info-level selectors of FindFirstFileEx. Each member's meaning lies in its number, so
 * members sharing a number are aliases, and flag members combine with bitwise OR.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Backed by uint, so a signed error value such as the int from Marshal.GetLastWin32Error needs
	/// an explicit cast before it compares with these members.
	/// </summary>
	[Serializable]
	public enum ErrorCode : uint
	{
		/// <summary>
		/// NoError and Success share the value 0, so converting 0 to a name may give either one;
		/// neither carries a Description, so code reading that attribute finds none for the zero
		/// value.
		/// </summary>
		NoError = 0,
		Success = 0,

		[Description("Incorrect function.")]
		InvalidFunction = 1,

		[Description("The system cannot find the file specified.")]
		FileNotFound = 2,

		[Description("The system cannot find the path specified.")]
		PathNotFound = 3,

		[Description("The system cannot open the file.")]
		TooManyOpenFiles = 4,

		[Description("Access is denied.")]
		AccessDenied = 5,

		/// <summary>
		/// The hEnum wording ties this text to network enumeration, but the same value 6 stands for
		/// any invalid handle.
		/// </summary>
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

		/// <summary>
		/// Like the other Description texts, this one comes from the network connection calls, so
		/// it mentions their dwScope and dwType parameters even when another call raised code 87.
		/// </summary>
		[Description("Either the dwScope or the dwType parameter is invalid, or there is an invalid combination of parameters.")]
		InvalidParameter = 87,

		[Description("The data area passed to a system call is too small.")]
		InsufficientBuffer = 122,

		[Description("The requested resource is in use.")]
		Busy = 170,

		[Description("Cannot create a file when that file already exists.")]
		AlreadyExists = 183,
		
		/// <summary>
		/// MoreData (234) usually signals that a call should be repeated with a larger buffer or
		/// another round, not that the call failed.
		/// </summary>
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

	/// <summary>
	/// Each member is one distinct bit from 0x1 to 0x2000, so a combined value such as Temporary |
	/// Interactive (0x4 | 0x8 = 0xC) keeps every chosen option recoverable with HasFlag.
	/// </summary>
	[Flags]
	public enum ConnectFlag : uint
	{
		UpdateProfile	= 0x00000001,
		UpdateRecent	= 0x00000002,
		Temporary		= 0x00000004,
		Interactive		= 0x00000008,
		Prompt			= 0x00000010,
		NeedDrive		= 0x00000020,
		RefCount		= 0x00000040,
		Redirect		= 0x00000080,
		LocalDrive		= 0x00000100,
		CurrentMedia	= 0x00000200,
		Deferred		= 0x00000400,
		CommandLine		= 0x00000800,
		CmdSaveCred		= 0x00001000,
		CredReset		= 0x00002000,
	}

	/// <summary>
	/// The bits match the CONNDLG values of the Win32 connection dialog; ForcePersist and
	/// ForceNotPersist are separate bits, so nothing here stops both being set at once.
	/// </summary>
	[Flags]
	[Serializable]
	public enum ConnDlgFlag : uint
	{
		ReadonlyPath		= 0x00000001,
		ConnectionPoint		= 0x00000002,
		UseMRU				= 0x00000004,
		HidePersistBox		= 0x00000008,
		ForcePersist		= 0x00000010,
		ForceNotPersist		= 0x00000020,
	}

	/// <summary>
	/// Pairs such as FileReadData and FileListDirectory share one bit: the first name applies to
	/// files, the second to directories, and the same bit is granted either way.
	/// </summary>
	[Serializable]
	[Flags]
	public enum AccessMask : uint
	{
		FileReadData				= 0x00000001,
		FileListDirectory			= 0x00000001,

		FileWriteData				= 0x00000002,
		FileAddFile					= 0x00000002,

		FileAppendData				= 0x00000004,
		FileAddSubdirectory			= 0x00000004,
		
		FileReadEa					= 0x00000008,
		FileWriteEa					= 0x00000010,

		FileExecute					= 0x00000020,
		FileTraverse				= 0x00000020,

		FileDeleteChild				= 0x00000040,
		FileReadAttributes			= 0x00000080,
		/// <summary>
		/// Bits 0x1 through 0x100 are the file-specific rights; the bits from 0x10000 up are the
		/// standard rights shared by all securable objects.
		/// </summary>
		FileWriteAttibutes			= 0x00000100,

		Delete						= 0x00010000,
		ReadControl					= 0x00020000,
		WriteDac					= 0x00040000,
		WriteOwner					= 0x00080000,
		Synchronize					= 0x00100000,

		/// <summary>
		/// FullControl is the union of every bit above: 0xF0000 (Delete, ReadControl, WriteDac,
		/// WriteOwner) plus Synchronize 0x100000 plus the file bits 0x1FF gives 0x1F01FF.
		/// </summary>
		FullControl					= 0x1F01FF
	}

    #region File Finder Enums - enums for use with FileFinder

    /// <summary>
    /// Functions that searches a directory for a file whose name and attributes match those specified.
    /// May be altered in future releases of Win32.
    /// Reserve values FindExSearchMaxSearchOp for system use.
    /// </summary>
    public enum FINDEX_SEARCH_OPS
    {
        FindExSearchNameMatch = 0,
        /// <summary>
        /// Members without explicit values count up from the previous one, so LimitToDirectories is
        /// 1, LimitToDevices 2 and MaxSearchOp 3.
        /// </summary>
        FindExSearchLimitToDirectories,
        FindExSearchLimitToDevices,
        FindExSearchMaxSearchOp
    }

    /// <summary>
    /// FindFirstFileEx information flags
    /// </summary>
    public enum FINDEX_INFO_LEVELS
    {
        FindExInfoStandard = 0,
        /// <summary>
        /// In Win32 the basic level skips the short 8.3 name, which makes large searches faster;
        /// MaxInfoLevel follows with the implicit value 2.
        /// </summary>
        FindExInfoBasic = 1,
        FindExInfoMaxInfoLevel
    }

    #endregion
}
