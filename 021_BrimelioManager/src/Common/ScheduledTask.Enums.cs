using System;

namespace Brimelio.Manager.Common
{
	/// <summary>
	/// Scheduled task types.
	/// </summary>
	[Serializable]

	public enum ScheduledTaskExec
	{
		/// <summary>
		/// Zero means no action, which is also the default value of an unset field of this type.
		/// </summary>
		None					= 0,
		Wake					= 1,
		Logoff					= 2,
		Reboot					= 3,
		Shutdown				= 4,
		UpdateXtcAgent			= 5,
		UpdateFirmware			= 6,
	}

	/// <summary>
	/// Scheduled task schedule types.
	/// </summary>
	[Serializable]

	public enum ScheduledTaskType
	{
		/// <summary>
		/// Once is zero, so a schedule type that was never set reads as a one-time task.
		/// </summary>
		Once					= 0,
		Interval				= 1,
		Daily					= 2,
		Weekly					= 3,
		Advanced				= 4,
	}

	/// <summary>
	/// Scheduled task execution status.
	/// </summary>
	[Serializable]

	public enum ScheduledTaskStatus
	{
		/// <summary>
		/// A new task holds the zero value Pending until a status is set.
		/// </summary>
		Pending					= 0,
		InProgress				= 1,
		Succeeded				= 2,
		Failed					= 3,
	}
}
