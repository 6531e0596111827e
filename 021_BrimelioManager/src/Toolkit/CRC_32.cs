/*
 * Computes a reflected, table-driven CRC-32 of a byte array or a file. A static constructor fills
 * a 256-entry lookup table from CRC32_POLYNOMIAL. CalculatePartialCRC folds bytes into a running
 * register. A caller hashing in pieces must preset that register to 0xFFFFFFFF, pass the pieces in
 * order, and XOR the result with 0xFFFFFFFF once, as the two public entry points do.
 */
namespace Brimelio.Manager.Toolkit
{
    public class CRC_32
    {
        #region Constructors
        public CRC_32()
        {
        }
        #endregion

        #region Constants
        public const uint CRC32_POLYNOMIAL = 0x04C11DB7;
        public const int BUFFER_SIZE = 1024;
        #endregion

        #region Members
        private uint[] table = new uint[256];
        #endregion

        #region Methods
        private static uint[] lookupTable;
        /// <summary>
        /// Each entry starts with the bit-reversed index in the top byte and goes through eight
        /// MSB-first polynomial steps. The 32-bit result is then bit-reversed, which gives the
        /// table that the LSB-first update in CalculatePartialCRC needs.
        /// </summary>
        static CRC_32()
        {
            lookupTable = new uint[256];
            lookupTable.Initialize();
            for(uint i = 0; i <= 0xFF; i++)
            {
                lookupTable[i] = (Reflect((byte)i, 8) << 24);
                for(int j = 0; j < 8; j++)
                {
                    lookupTable[i] = (lookupTable[i] << 1) ^ ((lookupTable[i] & (1 << 31)) != 0 ? CRC32_POLYNOMIAL : 0);
                }
                lookupTable[i] = Reflect(lookupTable[i], 32);
            }
        }
        /// <summary>
        /// Reverses the low cChar bits and drops any higher bits; Reflect(0x01, 8) sets bit 7 and
        /// returns 0x80.
        /// </summary>
        private static uint Reflect(uint ulReflect, byte cChar)
        {
            uint result = 0;

            // Reflect the bits.
            for(int nBit = 1; nBit < cChar + 1; nBit++)
            {
                // Is this bit set?
                if((ulReflect & 1) != 0)
                {
                    // Set the bit in the other order.
                    result |= ((uint)1 << (cChar - nBit));
                }
                ulReflect >>= 1;
            }

            return result;
        }
        public static void CalculatePartialCRC(ref uint crc, byte[] data, int count)
        {
            for(int i = 0; i < count; i++)
            {
                crc = (crc >> 8) ^ lookupTable[(crc & 0xFF) ^ data[i]];
            }
        }
        public static uint CalculateCRC(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            CalculatePartialCRC(ref crc, data, data.Length);
            return crc ^ 0xFFFFFFFF;
        }
        public static uint CalculateFileCRC(string filePath)
        {
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[BUFFER_SIZE];
            int bytes_read = 0;
            using (System.IO.FileStream fs = System.IO.File.OpenRead(filePath))
            {
                // fs.Read returns 0 only at the end of the file. Only bytes_read bytes are hashed,
                // because the last read may be short and the buffer still holds older bytes past
                // that point.
                while (0 < (bytes_read = fs.Read(buffer, 0, BUFFER_SIZE)))
                {
                    CalculatePartialCRC(ref crc, buffer, bytes_read);
                }
            }
            return crc ^ 0xFFFFFFFF;
        }
        #endregion
    }
}
