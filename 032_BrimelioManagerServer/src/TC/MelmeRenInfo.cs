/*
 * Formats a thin client as a parenthesised summary for log text, or returns an empty string for
 * null.
 */
using Brimelio.Manager.Common;

namespace Brimelio.Manager.Server.TC
{
    static class MelmeRenInfo
    {
        public static string BaseInfo(this ThinClient tc)
        {
            return tc != null
                ? "(" + (tc.IpEndPoint != null ? $"{tc.IpEndPoint}, " : "") + tc.LastIP + ", " + tc.Id + ", " + tc.Name + ")"
                : "";
        }
    }
}
