/*
 * Kinds of certificate alternative name as a COM enum; values run from 0 (unknown) to 11 in
 * declaration order, so reordering changes the numbers passed to COM.
 */
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{
	[TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.AlternativeNameType")]
	public enum AlternativeNameType
	{
		XCN_CERT_ALT_NAME_UNKNOWN,
		XCN_CERT_ALT_NAME_OTHER_NAME,
		XCN_CERT_ALT_NAME_RFC822_NAME,
		XCN_CERT_ALT_NAME_DNS_NAME,
		XCN_CERT_ALT_NAME_X400_ADDRESS,
		XCN_CERT_ALT_NAME_DIRECTORY_NAME,
		XCN_CERT_ALT_NAME_EDI_PARTY_NAME,
		XCN_CERT_ALT_NAME_URL,
		XCN_CERT_ALT_NAME_IP_ADDRESS,
		XCN_CERT_ALT_NAME_REGISTERED_ID,
		XCN_CERT_ALT_NAME_GUID,
		XCN_CERT_ALT_NAME_USER_PRINCIPLE_NAME
	}
}
