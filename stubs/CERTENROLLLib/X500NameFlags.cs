// Stand-in for the part of the Windows CertEnroll COM type library (CERTENROLLLib) that the
// interop declarations in 021 and 041 name and do not hold: the X500NameFlags enum.
namespace CERTENROLLLib
{
    public enum X500NameFlags
    {
        XCN_CERT_NAME_STR_NONE = 0
    }
}
