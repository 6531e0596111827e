/*
 * Mirrors the Windows extended version-information structure field by field for interop. Field
 * order and types, the Unicode charset and the 128-character inline string must stay as declared.
 */
using System.Runtime.InteropServices;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct OSVERSIONINFOEX
	{
		public int dwOSVersionInfoSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public int dwPlatformId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string szCSDVersion;
		public short wServicePackMajor;
		public short wServicePackMinor;
		public short wSuiteMask;
		public byte wProductType;
		public byte wReserved;
	}
}
