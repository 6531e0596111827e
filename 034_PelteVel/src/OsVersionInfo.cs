namespace PelteVel;

/// <summary>
/// Plain data holder for the remote operating system description; every field starts zeroed or null
/// until filled.
/// </summary>
public class OsVersionInfo
{
	public uint dwOSVersionInfoSize;

	public uint dwMajorVersion;

	public uint dwMinorVersion;

	public uint dwBuildNumber;

	public uint dwPlatformId;

	public string szCSDVersion;

	public ushort wServicePackMajor;

	public ushort wServicePackMinor;

	public ushort wSuiteMask;

	public byte wProductType;

	public ushort wProcessorArchitecture;

	public bool bIsWow64;
}
