using System;
using System.Runtime.InteropServices;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Runtime.InteropServices.ComTypes.FILETIME"/>.
	/// </summary>
	public static class FILETIMEExtensions
	{
		/// <summary>
		/// Converts a <see cref="System.Runtime.InteropServices.ComTypes.FILETIME"/> to a <see cref="System.DateTime"/>.
		/// </summary>
		/// <param name="filetime">The file time.</param>
		/// <returns><see cref="System.DateTime"/> represntation of the filetime</returns>
		public static DateTime ToDateTime(this System.Runtime.InteropServices.ComTypes.FILETIME filetime)
		{
			// The low word is cast to uint so a negative int is not sign-extended into the high
			// word. The result has Kind Utc.
			return DateTime.FromFileTimeUtc((((long)filetime.dwHighDateTime) << 32) + (uint)filetime.dwLowDateTime);
		}
	}
}
