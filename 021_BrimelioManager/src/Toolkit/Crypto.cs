using System;
using System.Security.Cryptography;
using System.Text;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Symmetric encryption of stored secrets (AES) with a key and IV derived from a numeric seed,
    /// so that every holder of the same seed reads what another wrote.
    /// </summary>
    public class Crypto
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        public Crypto(long seed)
        {
            using (SHA256 sha = SHA256.Create())
            {
                key = sha.ComputeHash(BitConverter.GetBytes(seed));
                iv = new byte[16];
                Array.Copy(sha.ComputeHash(key), iv, iv.Length);
            }
        }

        public byte[] EncryptString(string plaintext)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
            {
                byte[] data = Encoding.UTF8.GetBytes(plaintext ?? string.Empty);
                return encryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public string DecryptString(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
                return string.Empty;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(buffer, 0, buffer.Length));
            }
        }
    }

    /// <summary>
    /// Encrypts the passwords that the NXC plug-ins and the web console keep in a client's
    /// registry, as Base64 text.
    /// </summary>
    public static class NxcCrypto
    {
        private static readonly Crypto crypto = new Crypto(0x4E5843);

        public static string Encrypt(string plaintext)
        {
            return Convert.ToBase64String(crypto.EncryptString(plaintext));
        }

        /// <summary>
        /// Empty or unreadable text gives an empty string.
        /// </summary>
        public static string Decrypt(string encrypted)
        {
            try
            {
                return string.IsNullOrEmpty(encrypted) ? string.Empty : crypto.DecryptString(Convert.FromBase64String(encrypted));
            }
            catch (FormatException) { }
            catch (CryptographicException) { }
            catch (ArgumentException) { }
            return string.Empty;
        }
    }

    /// <summary>
    /// Keyed encoding of the secrets that Linux clients keep in their configuration: the text's
    /// UTF-8 bytes combined with the key's bytes, written as lower-case hex.
    /// </summary>
    public static class ObderenCrypto
    {
        public static string Encode(string key, string text)
        {
            byte[] data = Apply(key, Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder hex = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                hex.Append(b.ToString("x2"));
            return hex.ToString();
        }

        /// <summary>
        /// Text that is not hex gives an empty string.
        /// </summary>
        public static string Decode(string key, string encoded)
        {
            if (string.IsNullOrEmpty(encoded) || encoded.Length % 2 != 0)
                return string.Empty;
            byte[] data = new byte[encoded.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                if (!byte.TryParse(encoded.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out data[i]))
                    return string.Empty;
            }
            return Encoding.UTF8.GetString(Apply(key, data));
        }

        private static byte[] Apply(string key, byte[] data)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? " " : key);
            for (int i = 0; i < data.Length; i++)
                data[i] ^= keyBytes[i % keyBytes.Length];
            return data;
        }
    }
}
