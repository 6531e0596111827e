/*
 * Byte codes where each pair of names shares a value, so ToString may print either alias.
 */
using System;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public enum ProductType : byte
    {
        NT_Workstation = 0x00000001,
        WinNT = 0x00000001,
        NT_DomainController = 0x00000002,
        LanmanNT = 0x00000002,
        NT_Server = 0x00000003,
        ServerNT = 0x00000003,
    }
}
