using System;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Win32
{
    /// <summary>
    /// Runs the tool as the signed-in domain account from construction until Dispose. Off Windows
    /// there is no logon token to run as (no LogonUser), so the tool keeps the current user.
    /// </summary>
    public class Impersonation : WinImpersonation
    {
        public Impersonation(string domain, string username, string password)
            : base(username, domain, password)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Impersonate();
        }
    }
}
