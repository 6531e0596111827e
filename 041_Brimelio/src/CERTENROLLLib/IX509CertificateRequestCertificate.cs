/*
 * COM interop view of the certificate-enrollment request that produces a certificate, extending
 * the PKCS#10 request interface. Members redeclared with new carry their DispIds; in a ComImport
 * interface they must stay in COM vtable order. TypeIdentifier lets the runtime treat this
 * definition as equivalent to others with the same GUID. The properties cover the subject, issuer,
 * validity period, extensions, hash algorithm and serial number.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{
	[CompilerGenerated]
	[Guid("728AB343-217D-11DA-B2A4-000E7BBB2B09")]
	[TypeIdentifier]
	[ComImport]
	public interface IX509CertificateRequestCertificate : IX509CertificateRequestPkcs10
	{
		/// <summary>
		/// Builds the encoded request from the property values set so far.
		/// </summary>
		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		new void Encode();

		[DispId(1610743828)]
		new CObjectId HashAlgorithm
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610743828)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610743828)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}

		/// <summary>
		/// Sets up the request from an existing private key in the given enrollment context;
		/// strTemplateName names a certificate template.
		/// </summary>
		[DispId(1610809345)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		new void InitializeFromPrivateKey([In] X509CertificateEnrollmentContext Context, [In][MarshalAs(UnmanagedType.Interface)] IX509PrivateKey pPrivateKey, [In][MarshalAs(UnmanagedType.BStr)] string strTemplateName);

		[DispId(1610809357)]
		new CX500DistinguishedName Subject
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610809357)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610809357)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}

		/// <summary>
		/// Only a getter is declared, so the extensions collection cannot be replaced through this
		/// interface.
		/// </summary>
		[DispId(1610809366)]
		new CX509Extensions X509Extensions
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610809366)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(1610874881)]
		new CX500DistinguishedName Issuer
		{
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610874881)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			[DispId(1610874881)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}

		/// <summary>
		/// COM DATE values are marshaled as DateTime; together with NotAfter this sets the validity
		/// period.
		/// </summary>
		[DispId(1610874883)]
		new DateTime NotBefore
		{
			[DispId(1610874883)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[DispId(1610874883)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}

		[DispId(1610874885)]
		new DateTime NotAfter
		{
			[DispId(1610874885)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[DispId(1610874885)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}

		/// <summary>
		/// Indexed property that COM sees as SerialNumber; the Encoding argument picks the string
		/// form, base64 by default.
		/// </summary>
		[IndexerName("SerialNumber")]
		[DispId(1610874887)]
		new string this[[In] EncodingType Encoding = EncodingType.XCN_CRYPT_STRING_BASE64]
		{
			[return: MarshalAs(UnmanagedType.BStr)]
			[DispId(1610874887)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			[DispId(1610874887)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			set;
		}
	}
}
