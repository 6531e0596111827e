/*
 * Bit flags combined with bitwise OR, e.g. Enterprise | Terminal gives 0x12; the ushort base keeps
 * WHServer at 0x8000 positive.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable][Flags]
    public enum ProductSuite : ushort
    {
        SmallBusiness = 0x00000001,
        Enterprise = 0x00000002,
        BackOffice = 0x00000004,
        Terminal = 0x00000010,
        SmallBusinessRestricted = 0x00000020,
        EmbeddedNT = 0x00000040,
        DataCenter = 0x00000080,
        SingleUserTS = 0x00000100,
        Personal = 0x00000200,
        Blade = 0x00000400,
        /// <summary>
        /// Values skip 0x0800 and 0x1000 between Blade and StorageServer.
        /// </summary>
        StorageServer = 0x00002000,
        ComputeServer = 0x00004000,
        WHServer = 0x00008000,
    }
}
