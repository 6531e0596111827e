using System;

namespace Brimelio.Manager.Common
{
	/// <summary>
	/// Thin client platform.
	/// </summary>
	[Serializable]

	public enum ThinClientPlatform
	{
		/// <summary>
		/// Zero is UNKNOWN, so a platform that was never set is not taken for a real one.
		/// </summary>
		UNKNOWN					= 0,
		WINNT					= 1,
		LINUX					= 2,
		WINCE					= 3,
		// A user group's platform when none is given, and the WinCE platform CMSyncQueue names.
		NxHC = UNKNOWN,
		WindowsMobile = WINCE,
		NxdRnd = 4
	}
}
