namespace Brimelio.Manager.Logging
{
	/// <summary>
	/// Syslog severity levels.
	/// </summary>
	public enum Level : int
	{
		/// <summary>
		/// Numbering follows syslog severity, where lower is more severe: Emergency 0 down to Debug
		/// 7, so at least Warning means a value of 4 or less.
		/// </summary>
		Emergency = 0,
		Alert,
		Critical,
		Error,
		Warning,
		Notice,
		Info,
		Debug,
		// The numbered levels other versions name after their severity.
		L4 = Warning,
		L5_Info = Notice,
		L6 = Info,
		// The detail levels other versions give their debug messages.
		All = Debug,
		Custom = Debug,
		DYNAMIC = Debug,
		Debug3 = Debug,
		Detail = Debug,
		ECHO = Debug,
		Emphasis = Debug,
		Event = Debug,
		HIGHEST = Debug,
		High = Debug,
		HighChatter = Debug,
		Higher = Debug,
		II = Debug,
		Noise = Debug,
		Normal = Debug,
		Trace = Debug,
		Trivial = Debug,
		VERBOSE = Debug,
		Verbose = Debug,
		high = Debug,
		verbose = Debug,
		Low = Debug
	}

	/// <summary>
	/// Syslog facilities.
	/// </summary>
	public enum Facility : int
	{
		/// <summary>
		/// Kernel (0).
		/// </summary>
		Kernel = 0,
		/// <summary>
		/// User (1).
		/// </summary>
		User = 1,
		/// <summary>
		/// Mail (2).
		/// </summary>
		Mail = 2,
		/// <summary>
		/// Daemon (3).
		/// </summary>
		Daemon = 3,
		/// <summary>
		/// Auth (4).
		/// </summary>
		Auth = 4,
		/// <summary>
		/// Syslog (5).
		/// </summary>
		Syslog = 5,
		/// <summary>
		/// Lpr (6).
		/// </summary>
		Lpr = 6,
		/// <summary>
		/// News (7).
		/// </summary>
		News = 7,
		/// <summary>
		/// UUCP (8).
		/// </summary>
		UUCP = 8,
		/// <summary>
		/// Cron (9).
		/// </summary>
		Cron = 9,
		/// <summary>
		/// Local0 (10).
		/// </summary>
		Local0 = 10,
		/// <summary>
		/// Local1 (11).
		/// </summary>
		Local1 = 11,
		/// <summary>
		/// Local2 (12).
		/// </summary>
		Local2 = 12,
		/// <summary>
		/// Local3 (13).
		/// </summary>
		Local3 = 13,
		/// <summary>
		/// Local4 (14).
		/// </summary>
		Local4 = 14,
		/// <summary>
		/// Local5 (15).
		/// </summary>
		Local5 = 15,
		/// <summary>
		/// Local6 (16).
		/// </summary>
		Local6 = 16,
		/// <summary>
		/// Local7 (17).
		/// </summary>
		Local7 = 17
	}
}
