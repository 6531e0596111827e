using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// MD5 digests as lowercase hex text (as md5sum prints them).
	/// </summary>
	public static class MD5Helper
	{
		/// <summary>
		/// The MD5 of the file's content.
		/// </summary>
		public static string CalcMD5Checksum(string filePath)
		{
			using (MD5 md5 = MD5.Create())
			using (FileStream stream = File.OpenRead(filePath))
			{
				return ToHex(md5.ComputeHash(stream));
			}
		}

		/// <summary>
		/// The MD5 of the UTF-8 bytes of the text; null gives null.
		/// </summary>
		public static string CalcMD5Hash(string value)
		{
			if (value == null)
				return null;

			using (MD5 md5 = MD5.Create())
			{
				return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(value)));
			}
		}

		private static string ToHex(byte[] hash)
		{
			return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
		}
	}
}
