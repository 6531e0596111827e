using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Guid"/> and its variants, <see cref="Guid?"/> and <see cref="byte[]"/>.
	/// </summary>
	public static class GuidExtensions
	{
		/// <summary>
		/// Creates a new <see cref="Guid?"/> from a <see cref="byte[]"/>.
		/// </summary>
		/// <param name="uuidBytes">The uuid bytes.</param>
		/// <returns></returns>
		public static Guid? GuidFromUuidBytes(this byte[] uuidBytes)
		{
			if (uuidBytes != null && uuidBytes.Length >= 16)
			{
				var guidBytes = new byte[16];
				Array.Copy(uuidBytes, guidBytes, 16);
				// The Guid byte constructor reads its first three fields little-endian. Reversing
				// them turns big-endian UUID order into Guid order, so bytes 00 11 22 33 become a
				// Guid starting 00112233.
				Array.Reverse(guidBytes, 0, 4);
				Array.Reverse(guidBytes, 4, 2);
				Array.Reverse(guidBytes, 6, 2);
				return new Guid(guidBytes);
			}
			return null;
		}

		/// <summary>
		/// Converts a <see cref="Guid?"/> into an equivalent byte[].
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public static byte[] ToUuidByteArray(this Guid? guid)
		{
			try
			{
				if (guid != null && guid.HasValue)
				{
					var uuidBytes = guid.Value.ToByteArray();
					// The same swap in the other direction; applying it twice gives back the
					// original bytes.
					Array.Reverse(uuidBytes, 0, 4);
					Array.Reverse(uuidBytes, 4, 2);
					Array.Reverse(uuidBytes, 6, 2);
					return uuidBytes;
				}
			}
			catch
			{
				// Do nothing harsh
			}
			return null;
		}

		/// <summary>
		/// Converts a <see cref="Guid"/> into an equivalent byte[].
		/// </summary>
		/// <param name="guid">The guid.</param>
		/// <returns></returns>
		public static byte[] ToUuidByteArray(this Guid guid)
		{
			try
			{
				var uuidBytes = guid.ToByteArray();
				// Same byte swap as the nullable overload.
				Array.Reverse(uuidBytes, 0, 4);
				Array.Reverse(uuidBytes, 4, 2);
				Array.Reverse(uuidBytes, 6, 2);
				return uuidBytes;
			}
			catch
			{
				// Do nothing harsh
			}
			return null;
		}

		/// <summary>
		/// Converts UUID bytes to equivalent guid formatted bytes. (https://www.oracle.com/au/database/technologies/take-performance-advantage-sql-server-binary-collation.html)
		/// </summary>
		/// <param name="uuidBytes">The uuid bytes.</param>
		/// <returns></returns>
		public static byte[] ReverseUuidBytes(this byte[] uuidBytes)
		{
			if (uuidBytes != null && uuidBytes.Length >= 16)
			{
				var guidBytes = new byte[16];
				Array.Copy(uuidBytes, guidBytes, 16);
				// The swap is its own inverse, so this converts in either direction.
				Array.Reverse(guidBytes, 0, 4);
				Array.Reverse(guidBytes, 4, 2);
				Array.Reverse(guidBytes, 6, 2);
				return guidBytes;
			}
			return null;
		}
	}
}
