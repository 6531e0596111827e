/*
 * Computes a file's SHA-256 digest as a lowercase hex string and checks a file against an expected
 * digest; the hex text comes from a branchless extension method on byte arrays.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Brimelio.Manager.Data.Backup
{
    public static class HashUtil
    {
        public static string ComputeSha256Hash( string filePath )
        {
            using( FileStream fsin = File.OpenRead( filePath ) )
            {
                using( SHA256 sha256 = SHA256.Create() )
                {
                    var shaBytes = sha256.ComputeHash( fsin );
                    return shaBytes.ToHexString();
                }
            }
        }

        /// <summary>
        /// Compares without regard to case, so an expected digest in upper-case hex still matches
        /// the lowercase output of ComputeSha256Hash.
        /// </summary>
        public static bool VerifySha256Hash( string filePath, string expectedHash )
            => string.Equals( ComputeSha256Hash( filePath ), expectedHash, StringComparison.OrdinalIgnoreCase );

        public static string ToHexString( this byte[] bytes )
        {
            char[] res = new char[ bytes.Length * 2 ];

            unchecked
            {
                for( int i = 0; i < bytes.Length; ++i )
                {
                    int b = bytes[ i ] >> 4;
                    // For a nibble b below 10, (b - 10) >> 31 is -1, so -7 is added and the char
                    // becomes 0x30 + b ('0'..'9'); otherwise it is 0x37 + b ('A'..'F'). Byte 0x3C
                    // gives '3' and 'C', lowered at the end to "3c".
                    res[ i * 2 ] = (char)( 0x37 + b + ( ( ( b - 10 ) >> 31 ) & -7 ) );
                    b = bytes[ i ] & 0xF;
                    res[ i * 2 + 1 ] = (char)( 0x37 + b + ( ( ( b - 10 ) >> 31 ) & -7 ) );
                }
            }
            return new string( res ).ToLowerInvariant();
        }
    }
}
