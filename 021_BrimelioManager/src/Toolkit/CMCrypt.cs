using Brimelio.Manager.Toolkit;

namespace CManager
{
    /// <summary>
    /// The connection manager's encryption of the passwords that console plug-ins keep in a
    /// client's registry; the same text form as NxcCrypto.
    /// </summary>
    public static class CMCrypt
    {
        public static string Encrypt(string plaintext)
        {
            return NxcCrypto.Encrypt(plaintext);
        }

        public static string Decrypt(string encrypted)
        {
            return NxcCrypto.Decrypt(encrypted);
        }
    }
}
