namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Win32 system error codes, as returned by API calls and held in
	/// Win32Exception.NativeErrorCode.
	/// </summary>
	public static class ErrorManager
	{
		public const int ERROR_FILE_NOT_FOUND = 2;
		public const int ERROR_ALREADY_EXISTS = 183;
	}
}
