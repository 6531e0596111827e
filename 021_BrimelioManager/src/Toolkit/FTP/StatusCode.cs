using System.ComponentModel;

namespace Brimelio.Manager.Toolkit.FTP
{
	/// <summary>
	/// FTP reply codes (RFC 959); Undefined stands for a reply that has not been parsed.
	/// </summary>
	public enum StatusCode
	{
		Undefined = 0,
		[Description("Restart marker reply")] RestartMarker = 110,
		[Description("Service ready in a few minutes")] ServiceReadyInMinutes = 120,
		[Description("Data connection already open; transfer starting")] DataAlreadyOpen = 125,
		[Description("File status okay; about to open data connection")] OpeningData = 150,
		[Description("Command okay")] OK = 200,
		[Description("Command not implemented, superfluous at this site")] CommandSuperfluous = 202,
		[Description("System status, or system help reply")] SystemStatus = 211,
		[Description("Directory status")] DirectoryStatus = 212,
		[Description("File status")] FileStatus = 213,
		[Description("Help message")] HelpMessage = 214,
		[Description("System type")] SystemType = 215,
		[Description("Service ready for new user")] ServiceReady = 220,
		[Description("Service closing control connection")] ClosingControl = 221,
		[Description("Data connection open; no transfer in progress")] DataOpen = 225,
		[Description("Closing data connection; requested file action successful")] ClosingData = 226,
		[Description("Entering passive mode")] EnteringPassive = 227,
		[Description("User logged in, proceed")] LoggedInProceed = 230,
		[Description("Requested file action okay, completed")] FileActionOK = 250,
		[Description("Pathname created")] PathnameCreated = 257,
		[Description("User name okay, need password")] SendPassword = 331,
		[Description("Need account for login")] NeedLoginAccount = 332,
		[Description("Requested file action pending further information")] FileCommandPending = 350,
		[Description("Service not available, closing control connection")] ServiceNotAvailable = 421,
		[Description("Can't open data connection")] CantOpenData = 425,
		[Description("Connection closed; transfer aborted")] ConnectionClosed = 426,
		[Description("Requested file action not taken; file unavailable")] ActionNotTakenFileUnavailableOrBusy = 450,
		[Description("Requested action aborted: local error in processing")] ActionAbortedLocalProcessingError = 451,
		[Description("Requested action not taken; insufficient storage space")] ActionNotTakenInsufficientSpace = 452,
		[Description("Syntax error, command unrecognized")] CommandSyntaxError = 500,
		[Description("Syntax error in parameters or arguments")] ArgumentSyntaxError = 501,
		[Description("Command not implemented")] CommandNotImplemented = 502,
		[Description("Bad sequence of commands")] BadCommandSequence = 503,
		[Description("Not logged in")] NotLoggedIn = 530,
		[Description("Need account for storing files")] AccountNeeded = 532,
		[Description("Requested action not taken; file unavailable")] ActionNotTakenFileUnavailable = 550,
		[Description("Requested action aborted: page type unknown")] ActionAbortedUnknownPageType = 551,
		[Description("Requested file action aborted; exceeded storage allocation")] FileActionAborted = 552,
		[Description("Requested action not taken; file name not allowed")] ActionNotTakenFilenameNotAllowed = 553
	}
}
