namespace Brimelio.Manager.Logger
{
	/// <summary>
	/// Syslog severity levels.
	/// </summary>

	public enum SyslogLevel
	{
		/// <summary>
		/// Emergency system is unusable message (same priority as Crit).
		/// </summary>

		Emergency = 0,
		/// <summary>
		/// Request immediate correction message.
		/// </summary>

		Alert = 1,
		/// <summary>
		/// Critical conditions message (same priority as Emerg).
		/// </summary>

		Critical = 2,
		/// <summary>
		/// Error message.
		/// </summary>

		Error = 3,
		/// <summary>
		/// Warning message.
		/// </summary>

		Warning = 4,
		/// <summary>
		/// Normal but significant condition message.
		/// </summary>

		Notice = 5,
		/// <summary>
		/// Informational message.
		/// </summary>

		Information = 6,
		/// <summary>
		/// Debug message.
		/// </summary>

		Debug = 7,
	}

	/// <summary>
	/// Syslog facility code.
	/// </summary>

	public enum SyslogFacility
	{
		/// <summary>
		/// Kernel messages.
		/// </summary>

		Kernel = 0,
		/// <summary>
		/// User level messages.
		/// </summary>

		User = 1,
		/// <summary>
		/// Mail system messages.
		/// </summary>

		Mail = 2,
		/// <summary>
		/// System daemons messages.
		/// </summary>

		Daemon = 3,
		/// <summary>
		/// Security/authorization messages.
		/// </summary>

		Auth = 4,
		/// <summary>
		/// Internal syslogd use.
		/// </summary>

		Syslog = 5,
		/// <summary>
		/// Line printer subsystem messages.
		/// </summary>

		Lpr = 6,
		/// <summary>
		/// Netnews subsystem messages.
		/// </summary>

		News = 7,
		/// <summary>
		/// UUCP subsystem messages.
		/// </summary>

		UUCP = 8,
		/// <summary>
		/// Cron daemon messages.
		/// </summary>

		Cron = 9,
		/// <summary>
		/// Local use 0.
		/// </summary>

		Local0 = 10,
		/// <summary>
		/// Local use 1.
		/// </summary>

		Local1 = 11,
		/// <summary>
		/// Local use 2.
		/// </summary>

		Local2 = 12,
		/// <summary>
		/// Local use 3.
		/// </summary>

		Local3 = 13,
		/// <summary>
		/// Local use 4.
		/// </summary>

		Local4 = 14,
		/// <summary>
		/// Local use 5.
		/// </summary>

		Local5 = 15,
		/// <summary>
		/// Local use 6.
		/// </summary>

		Local6 = 16,
		/// <summary>
		/// Local use 7.
		/// </summary>

		Local7 = 17,
	}

}
