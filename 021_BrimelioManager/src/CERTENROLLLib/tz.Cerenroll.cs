/*
 * Declares a COM interface that encodes a distinguished-name string under a set of name flags, and
 * an algorithm flags enum with two values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{
    [Guid("728AB303-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    [ComImport]
    public interface IX500DistinguishedName
    {
        /// <summary>
        /// Holds the vtable slot ahead of Encode so that Encode is called through the right COM
        /// entry; removing or reordering it would shift Encode.
        /// </summary>
        void _VtblGap1_1();

        [DispId(1610743809), MethodImpl(MethodImplOptions.InternalCall)]
        void Encode([In, MarshalAs(UnmanagedType.BStr)] string strName, [In] X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE);
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.AlgorithmFlags")]
    public enum AlgorithmFlags
    {
        AlgorithmFlagsNone,
        AlgorithmFlagsWrap = 1
    }
}
