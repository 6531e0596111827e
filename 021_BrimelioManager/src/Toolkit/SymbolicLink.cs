using System;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Creates symbolic links to directories.
	/// </summary>
	public static class SymbolicLink
	{
		private const int SYMBOLIC_LINK_FLAG_DIRECTORY = 0x1;

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

		[DllImport("libc", SetLastError = true)]
		private static extern int symlink(string target, string linkPath);

		/// <summary>
		/// Makes linkPath a link to the directory targetPath; false when the link can't be made
		/// (for example when linkPath already exists or the right to create links is missing).
		/// </summary>
		public static bool CreateDirectoryLink(string linkPath, string targetPath)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return CreateSymbolicLink(linkPath, targetPath, SYMBOLIC_LINK_FLAG_DIRECTORY);

			// Mono on Unix: the same link made through the C library.
			return symlink(targetPath, linkPath) == 0;
		}
	}
}
