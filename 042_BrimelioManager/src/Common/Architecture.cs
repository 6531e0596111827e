/*
 * Short-backed architecture codes; INTEL and x86 share 0, and AMD64 and x64 share 9, so either
 * alias may print for those values.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum Architecture : short
    {
        INTEL = 0, x86 = 0,
        MIPS = 1,
        ALPHA = 2,
        PPC = 3,
        SHX = 4,
        ARM = 5,
        IA64 = 6,
        ALPHA64 = 7,
        MSIL = 8,
        AMD64 = 9, x64 = 9,
        IA32_ON_WIN64 = 10
    }
}
