/*
 * COM interop interface for an X.500 distinguished name, declaring only Encode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{
	[CompilerGenerated]
	[Guid("728AB303-217D-11DA-B2A4-000E7BBB2B09")]
	[TypeIdentifier]
	[ComImport]
	public interface IX500DistinguishedName
	{
		/// <summary>
		/// Encodes the name given as text in strName; NameFlags defaults to no flags.
		/// </summary>
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Encode([In][MarshalAs(UnmanagedType.BStr)] string strName, [In] X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE);
	}
}
