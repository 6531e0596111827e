using System;
using System.IO;

namespace Brimelio.Manager.Console
{
    /// <summary>
    /// Reads a module's PE header: whether it is a .NET assembly, and whether a native DLL is
    /// built for 64 bit.
    /// </summary>
    internal static class AssemblyHelper
    {
        /// <summary>True when the PE file has a CLI header (data directory 14).</summary>
        public static bool IsManagedAssembly(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                long optionalHeader = SeekPeHeader(reader) + 24;
                reader.BaseStream.Position = optionalHeader;
                bool pe32Plus = reader.ReadUInt16() == 0x20b;
                reader.BaseStream.Position = optionalHeader + (pe32Plus ? 112 : 96) + 14 * 8;
                return reader.ReadUInt32() != 0;
            }
        }

        /// <summary>True for x64 and IA64 machines, false for x86, null for anything else.</summary>
        public static bool? IsUnmanagedDll64Bit(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.BaseStream.Position = SeekPeHeader(reader) + 4;
                switch (reader.ReadUInt16())
                {
                    case 0x8664: case 0x200: return true;
                    case 0x14c: return false;
                    default: return null;
                }
            }
        }

        private static long SeekPeHeader(BinaryReader reader)
        {
            reader.BaseStream.Position = 0x3c;
            long pe = reader.ReadInt32();
            reader.BaseStream.Position = pe;
            if (reader.ReadUInt32() != 0x00004550)
                throw new BadImageFormatException("Not a PE file.", ((FileStream)reader.BaseStream).Name);
            return pe;
        }
    }
}
