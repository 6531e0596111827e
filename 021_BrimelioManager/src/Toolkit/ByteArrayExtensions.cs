using System;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Extension forms of the hex conversions in <see cref="ByteBuffer"/> (two uppercase hex
	/// characters per byte).
	/// </summary>
	public static class ByteArrayExtensions
	{
		public static string ByteArrayToHexString(this byte[] buffer)
		{
			return ByteBuffer.ByteArrayToHexString(buffer);
		}

		public static byte[] HexStringToByteArray(this string hexString)
		{
			return ByteBuffer.HexStringToByteArray(hexString);
		}
	}
}
