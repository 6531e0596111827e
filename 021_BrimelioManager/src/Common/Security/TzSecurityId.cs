/*
 * Wraps a Windows SecurityIdentifier so a SID can be built from its string form or from binary
 * bytes at an offset, and read back as UID text or as a new byte array. TryParse turns a failed
 * construction into a false result.
 */
using System.Security;
using System.Security.Principal;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common.Security
{
    public class TzSecurityId
    {
        SecurityIdentifier securityId;

        public string UID { get { return securityId.Value; } }

        public TzSecurityId(string uid)
        {
            securityId = new SecurityIdentifier(uid);
        }

        public static bool TryParse(string sidString, out TzSecurityId sid)
        {
            // When sidString is empty or the SecurityIdentifier constructor throws, sid is left
            // null and the result is false.
            if (!sidString.IsEmpty())
            {
                try
                {
                    sid = new TzSecurityId(sidString);
                    return null != sid;
                }
                catch { }
            }
            sid = null;
            return false;
        }

        public TzSecurityId(byte[] uidBytes, int offset)
        {
            securityId = new SecurityIdentifier(uidBytes, offset);
        }

        public byte[] GetBytes()
        {
            byte[] data = new byte[securityId.BinaryLength];
            securityId.GetBinaryForm(data, 0);

            return data;
        }
    }
}
