using System;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Version"/>.
	/// </summary>
	/// <seealso href="http://msdn.microsoft.com/en-us/library/windows/desktop/ms724832(v=vs.85).aspx"/>
	public static class VersionExtensions
	{
		/// <summary>
		/// Determines whether the specified verison is a version of Windows 7.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the certain OS -- Windows 7</returns>
		public static bool IsWin7(this Version version)
		{
			// 6.1 is the Windows 7 version number.
			return version != null && version.Major == 6 && version.Minor == 1;
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 7 or a newer build.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the OS is Windows 7 or newer.</returns>
		public static bool IsWin7OrLater(this Version version)
		{
			// Any major version above 6 also counts, so 10.0 passes.
			return version != null && (version.Major > 6 || (version.Major == 6 && version.Minor >= 1));
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 8.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the certain OS -- Windows 8</returns>
		public static bool IsWin8(this Version version)
		{
			// 6.2 is the Windows 8 version number.
			return version != null && version.Major == 6 && version.Minor == 2;
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 8 or a newer build.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the OS is Windows 8 or newer.</returns>
		public static bool IsWin8OrLater(this Version version)
		{
			return version != null && (version.Major > 6 || (version.Major == 6 && version.Minor >= 2));
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 10.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the certain OS -- Windows 10 (builds before Windows 11).</returns>
		public static bool IsWin10(this Version version)
		{
			// Windows 10 and 11 both report 10.0, so they are told apart by build number, with
			// 21996 as the dividing build here.
			return version != null && version.Major == 10 && version.Minor == 0 && version.Build < 21996;
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 10 or a newer build.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the OS is Windows 10 or newer.</returns>
		public static bool IsWin10OrLater(this Version version)
		{
			// Any major version of 10 or more qualifies.
			return version != null && version.Major >= 10 && version.Minor >= 0;
		}

		/// <summary>
		/// Determines whether the specified verison is a version of Windows 11.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <returns>indicating whether the certain OS -- Windows 11.</returns>
		public static bool IsWin11(this Version version)
		{
			// Build 21996 and above with version 10.0 counts as Windows 11.
			return version != null && version.Major == 10 && version.Minor == 0 && version.Build >= 21996;
		}

		/// <summary>
		/// Determines whether the specified version is specifically Windows 11 Enterprise LTSC 2024.
		/// </summary>
		/// <param name="version">The version.</param>
		public static bool IsWin11Ltsc2024(this Version version)
		{
			// Only the exact build number is compared; the edition is not checked here.
			return version != null && version.Major == 10 && version.Minor == 0 && version.Build == 26100;
		}
	}
}
