using System;
using System.Security.Cryptography;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Keyless reversible encoding ("encryption2") of the secrets kept in client configurations
	/// and task options: Base64 of the text encrypted with a fixed-seed <see cref="Crypto"/>.
	/// </summary>
	public static class ObderenStringBlur
	{
		private static readonly Crypto crypto = new Crypto(0x4F4253);

		public static string Encode(string text)
		{
			return Convert.ToBase64String(crypto.EncryptString(text));
		}

		/// <summary>
		/// Empty or undecodable text gives an empty string.
		/// </summary>
		public static string Decode(string encoded)
		{
			try
			{
				return string.IsNullOrEmpty(encoded) ? string.Empty : crypto.DecryptString(Convert.FromBase64String(encoded.Trim()));
			}
			catch (FormatException) { }
			catch (CryptographicException) { }
			catch (ArgumentException) { } // Mono: length not a whole number of blocks
			return string.Empty;
		}
	}
}
